/*
 * Detector type built by KaDeControlerD.MakeDetector. It differs from KaDeDetectorBase only by the
 * log types it lists.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeDetectorD : KaDeDetectorBase
    {
        #region Constructors

        public KaDeDetectorD()
			:base() { }

        public KaDeDetectorD(string name, long parentID, long contId, int detectorNb, long weekDBId)
            : base(name, parentID, contId, detectorNb, weekDBId) { }

        #endregion

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The two extra types come first, followed by the base list. A new list is built
                // on each read.
                List<LogType> lg = new List<LogType> { LogType.ReaderAlarmStatusReset, LogType.AcknowledgmentOk };
                lg.AddRange(base.PossibleLogTypes);
                return lg;
            }
        }
    }
}
