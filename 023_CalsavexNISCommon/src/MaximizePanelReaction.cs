/*
 * Application reaction naming a panel, an optional navigation point, an optional zoom given as a
 * percentage, and a monitor number. VisualElementId returns -1 when no navigation point is set.
 * Details is empty when the client cache has no such panel; otherwise it reads "(panel | point or
 * translated Center | zoom%)".
 */
using System;
using Utilities.Communication;
using System.Linq;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
  [Serializable]
  public class MaximizePanelReaction : ApplicationReaction
  {
    public Int64 PanelId { get; set; }
    public Int64? NavigationPointId { get; set; }
    public Double? Zoom { get; set; }
    public Int32 MonitorNb { get; set; }

    public Int64 VisualElementId
    {
      get
      {
        if (NavigationPointId != null)
        {
          return NavigationPointId.Value;
        }
        else
        {
          return -1;
        }
      }
    }

    public double ZoomValue
    {
      get
      {
        if (Zoom != null)
        {
          // Zoom is stored as a percentage, so 150 gives a factor of 1.5. With no zoom the factor
          // is 1, which Details shows as 100%.
          return Zoom.Value / 100;
        }
        else
        {
          return 1;
        }
      }
    }

    public MaximizePanelReaction()
      : base()
    {
    }

    protected override String Details
    {
      get
      {
        String txt = "";

        Panel panel = UserPanels.Instance.GetUpdatedPanel(PanelId);
        if (panel != null)
        {
          var zoom = ZoomValue * 100;
          var f = panel.GetElementsOfType<NavigationPointElement>().FirstOrDefault(x => x.Id == this.NavigationPointId);
          if (f != null)
            txt = string.Format("({0} | {1} | {2}%)", panel.Name, f.Name, zoom);
          else
            txt = string.Format("({0} | {1} | {2}%)", panel.Name, Translation.dictionary.Instance["Center"], zoom);
        }

        return txt;
      }
    }
  }
}
