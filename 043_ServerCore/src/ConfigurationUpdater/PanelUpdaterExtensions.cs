/*
 * Copies the four relative position and size values from one visual element onto another and
 * returns the target so calls can be chained.
 */
using Calsavex.NIS.Common;

namespace Server.Core.ConfigurationUpdater
{
    public static class PanelUpdaterExtensions
    {
        public static VisualElement CopyPropFrom(this VisualElement source, VisualElement target)
        {
            target.RelativeHeight = source.RelativeHeight;
            target.RelativeLeft = source.RelativeLeft;
            target.RelativeTop = source.RelativeTop;
            target.RelativeWidth = source.RelativeWidth;

            return target;
        }
    }
}
