/*
 * Shows a Polon6000Node as a damage or normal image and keeps the held node current when updates
 * arrive.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Node6000Element : ImageDeviceElement, IImages
    {
        /// <summary>
        /// Damage takes precedence; otherwise the normal image is shown.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
                return;
            }
            else
            {
                SetImageSourceAsync(ObtainImage("normal"));
            }
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("normal");
        }

        public Node6000Element()
            : base()
        {
            ImagePath = @"Node6000\";
            ImageFolder = "Default";
        }

        /// <summary>
        /// Replaces the held object only for a Polon6000Node with the same Id as the one already
        /// held.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            if (ob is Polon6000Node && _AppObject != null && _AppObject.Id == ob.Id)
            {
                _AppObject = ob;
            }

        }

        public Node6000Element(Polon6000Node polon6000CentralModule)
            : this()
        {
            appObject = polon6000CentralModule;
        }
    }
}
