/*
 * Converts panel input elements bound to a LANControllerInput into V1000InputElement objects that
 * keep the original layout, Id and order settings. PerformUpdate first reads every AppObject Id,
 * then hands over to the PanelsUpdaterBase update; the ActionOnPanel override does the per-panel
 * replacement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common;

namespace Server.Core.ConfigurationUpdater
{
    class VisualElementsV1000Change : PanelsUpdaterBase
    {
        /// <summary>
        /// Holds the Id of every AppObject, filled in PerformUpdate before the base update starts.
        /// </summary>
        List<long> appObjectsIds;

        public VisualElementsV1000Change(string configurationDirectory, string logDirectory) :
            base(configurationDirectory, logDirectory, new Version(1, 15, 44, 1))
        {
        }

        public override bool PerformUpdate(Version version)
        {
            var objects = Load<AppObjects>();
            if (objects != null)
            {
                appObjectsIds = objects.LAppObjects.Select(x => x.Id).ToList();
                return base.PerformUpdate(version);
            }
            // No update runs when AppObjects cannot be loaded.
            return false;

        }

        protected override void ActionOnPanel(Panel panel)
        {
            // Changes wait until after the loop, so the panel's list is not altered while its
            // elements are being enumerated.
            List<long> devElementsIdToRemove = new List<long>();
            List<V1000InputElement> v1000Inputs = new List<V1000InputElement>();
            
            foreach (var element in panel.GetElementsOfType<InputElement>())
            {
                if (element._AppObject is LANControllerInput)
                {
                    V1000InputElement newElement = new V1000InputElement(element._AppObject as LANControllerInput);
                    newElement.Top = element.Top;
                    newElement.Left = element.Left;
                    newElement.Height = element.Height;
                    newElement.Width = element.Width;
                    newElement.Id = element.Id;
                    newElement.LayerNb = element.LayerNb;
                    newElement.RelativeHeight = element.RelativeHeight;
                    newElement.RelativeLeft = element.RelativeLeft;
                    newElement.RelativeTop = element.RelativeTop;
                    newElement.RelativeWidth = element.RelativeWidth;
                    newElement.Transparency = element.Transparency;
                    newElement.Opacity = element.Opacity;
                    newElement.Angle = element.Angle;
                    newElement.SequenceNumber = element.SequenceNumber;
                    newElement.LOrders = element.LOrders;
                    newElement.PasswordRequired = element.PasswordRequired;
                    // ImageFolder is not copied from the old element but reset to "Default".
                    newElement.ImageFolder = "Default";
                    v1000Inputs.Add(newElement);
                    // The new element keeps the old Id, which is how the old element is found
                    // again for removal below.
                    devElementsIdToRemove.Add(element.Id);
                }
            }
            // Removal comes before AddRange because the new elements share the old Ids and would
            // be removed too. Any other element with one of those Ids is removed as well, and
            // converted elements end up at the end of the list rather than in their old positions.
            panel.LVisulaElements.RemoveAll(x=> devElementsIdToRemove.Contains(x.Id));
            panel.LVisulaElements.AddRange(v1000Inputs);
        }
    }
}
