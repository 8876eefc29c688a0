/*
 * Application reaction holding one panel id; its details text is that panel's name from the client
 * panel cache.
 */
using System;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
  [Serializable]
  public class ClosePanelReaction : ApplicationReaction
  {
    public Int64 PanelID;

    protected override String Details
    {
      get
      {
        return UserPanels.Instance.GetUpdatedPanel(PanelID).Name;          
      }
    }

  }
}
