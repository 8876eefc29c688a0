using System.Collections.Generic;
using System.Xml.Serialization;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.QUASARENControls;
using Server.Core.Communication;
using Utilities.Communication;

namespace Server.Core.Configuration
{
    /// <summary>
    /// View templates stored in XML; Items is only an alias of Tempates.
    /// </summary>
    [System.Serializable]
    public class VideoViews : ItemsConfigurationFromXML<VideoViews, VideoView>
    {
        private List<VideoView> _tempates;

        public VideoViews()
        {
        }

        public List<VideoView> Tempates { get => _tempates; set => _tempates = value; }

        /// <summary>
        /// Hidden from XML so the list is written once, under Tempates.
        /// </summary>
        [XmlIgnore]
        public override List<VideoView> Items { get => _tempates; set => _tempates = value; }

        /// <summary>
        /// Clients are told of the change only when the save succeeded, and they receive the full
        /// list with the division templates.
        /// </summary>
        public override bool Save(List<VideoView> lViews)
        {
            var result = base.Save(lViews);
            UpdateClientsVideoView(result);
            return result;
        }

        private void UpdateClientsVideoView(bool hasBeenSaved)
        {
            if (hasBeenSaved)
            {
                Connections.Instance.SendToAll(MessageType.UpdateVideoView, ObtainPacket());
            }
        }

        /// <summary>
        /// The views with the division templates, as the stations read them.
        /// </summary>
        internal VideoViewsAndDivisionPacket ObtainPacket()
        {
            return new VideoViewsAndDivisionPacket { VideoViews = Items, VideoDivision = VideoDivisionTempates.Instance.Items };
        }
    }
}
