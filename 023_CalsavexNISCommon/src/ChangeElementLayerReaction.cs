/*
 * Carries a layer change for one element of one panel. The constructor copies only the panel id,
 * the element id and the element's current layer, so the reaction keeps no reference to either
 * object. Execute finds both in Panels.Instance, writes the layer and saves the panel. It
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
  public class ChangeElementLayerReaction : CommandReaction
  {
    public long PanelId { get; set; }
    public long ElementId { get; set; }
    public SByte LayerNb { get; set; }

    public ChangeElementLayerReaction()
      : base()
    { }

    public ChangeElementLayerReaction(Panel p, VisualElement v)
      : base()
    {
      PanelId = p.Id;
      ElementId = v.Id;
      LayerNb = v.LayerNb;
    }

    public override void Execute(object source)
    {
      var p = Panels.Instance.LPanels.Where(x => x.Id == PanelId).FirstOrDefault();

      if (p != null)
      {
        var v = p.LVisulaElements.Where(x => x.Id == ElementId).FirstOrDefault();
        if (v != null)
        {
          v.LayerNb = LayerNb;
          if (Panels.Instance.SavePanel(p))
          {
            Kernel.Instance.Connections.SendToAll(MessageType.ChangeElementLayerReaction, this);
          }
        }
      }
    }

    public override String Desc
    {
      get
      {
        String desc = Translation.dictionary.Instance["Change:"] + " " + Translation.dictionary.Instance["LayerNb"] + ": ";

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
        // The layer number is appended even when no panel or element name was found, so it then
        // follows the translated prefix directly.
        desc += LayerNb.ToString();

        return desc;
      }
    }
  }
}
