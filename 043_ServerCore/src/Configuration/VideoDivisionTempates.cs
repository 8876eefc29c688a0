/*
 * XML-backed configuration list of video division templates. The Tempates property and the
 * overridden Items property share one backing list, and Items is excluded from XML so the list is
 * serialized only once, under Tempates.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Xml.Serialization;
using Calsavex.Video.Core.Template;

namespace Server.Core.Configuration
{
    [System.Serializable]
    public class VideoDivisionTempates : ItemsConfigurationFromXML<VideoDivisionTempates, VideoDivisionTemplate>
    {
        private List<VideoDivisionTemplate> _tempates;

        public VideoDivisionTempates()
        {
        }

        public List<VideoDivisionTemplate> Tempates { get => _tempates; set => _tempates = value; }

        [XmlIgnore]
        public override List<VideoDivisionTemplate> Items { get => _tempates; set => _tempates = value; }
    }
}
