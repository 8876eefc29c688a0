/*
 * Carries an opacity change for one element of one panel. The constructor copies only the panel
 * id, the element id and the element's current opacity, so the reaction keeps no reference to
 * either object. Execute finds both in Panels.Instance, writes the opacity and saves the panel. It
 * broadcasts itself to every connection only when the save returns true, and it does nothing when
 * the panel or element is missing.
 */
using System;
using System.Linq;
using Utilities.Communication;
using Calsavex.NIS.Common;



namespace Calsavex.NIS.Common
{
  [Serializable]
  public class ChangeElementOpacityReaction : CommandReaction
  {
    public long PanelId { get; set; }
    public long ElementId { get; set; }
    public Double Opacity { get; set; }

    public ChangeElementOpacityReaction()
      : base()
    { }

    public ChangeElementOpacityReaction(Panel p, VisualElement v)
      : base()
    {
      PanelId = p.Id;
      ElementId = v.Id;
      Opacity = v.Opacity;
    }

    public override void Execute(object source)
    {
      var p = Panels.Instance.LPanels.Where(x => x.Id == PanelId).FirstOrDefault();

      if (p != null)
      {
        var v = p.LVisulaElements.Where(x => x.Id == ElementId).FirstOrDefault();
        if (v != null)
        {
          v.Opacity = Opacity;
          if (Panels.Instance.SavePanel(p))
          {
            Kernel.Instance.Connections.SendToAll(MessageType.ChangeElementOpacityReaction, this);
          }
        }
      }
    }

    public override String Desc
    {
      get
      {
        String desc = Translation.dictionary.Instance["Change:"] + " " + Translation.dictionary.Instance["Opacity"] + ": ";

        // Desc reads from the client-side UserPanels cache, not the Panels list that Execute
        // changes.
        Panel panel = Calsavex.NIS.Common.ClientSide.UserPanels.Instance.GetUpdatedPanel(PanelId);
        if (panel != null)
        {
          desc += panel.Name + "; ";

          if (panel.LVisulaElements != null)
          {
            var p = panel.LVisulaElements.Where(x => x.Id == ElementId).FirstOrDefault();
            if (p != null)
            {
              desc += p.TranslatedTypeName + "; ";
            }
          }
        }
        // Double.ToString uses the current culture, so 0.5 may appear as "0,5"; the value is
        // appended even when no names were found.
        desc += Opacity.ToString();

        return desc;
      }
    }
  }
}
