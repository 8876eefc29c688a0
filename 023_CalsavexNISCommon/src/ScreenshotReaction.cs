/*
 * Application reaction holding a panel id and an opensPanel flag. Details joins the translated
 * "OfPanel" label and the cached panel name with either the "Opens" label plus " panel" or the
 * "Does not open" label.
 */
using System;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
  [Serializable]
  public class ScreenshotReaction : ApplicationReaction
  {
    public Int64 IdPanelu;
    public Boolean opensPanel;

    protected override String Details
    {
      get
      {
        if (opensPanel)
        {
          return Translation.dictionary.Instance["OfPanel"] + " " + UserPanels.Instance.GetUpdatedPanel(IdPanelu).Name + ", "
          + Translation.dictionary.Instance["Opens"] + " panel";
        }
        else
        {
          return Translation.dictionary.Instance["OfPanel"] + " " + UserPanels.Instance.GetUpdatedPanel(IdPanelu).Name + ", "
          + Translation.dictionary.Instance["Does not open"];
        }
      }
    }
  }
}
