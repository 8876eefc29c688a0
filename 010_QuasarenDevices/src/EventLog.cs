/*
 * Holds one device event's type, text and timestamp in protected fields for subclasses; both init
 * overrides ignore the command and return an empty string.
 */
using System;
using System.Windows.Forms;

using Quasaren.Common;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Common.Interfaces.Net;
using Quasaren.Common.Static;
using Quasaren.Common.Base;

namespace Quasaren.Devices
{
    public class EventLog : QuasarenObject
    {
        /// <summary>
        /// Numbers are set explicitly, 0 through 5, so stored or compared values do not shift if
        /// members are reordered.
        /// </summary>
        public enum QUASARENEventType
        {
            MoveDetection = 0,
            Disconnected = 1,
            Connected = 2,
            Alarm = 3,
            VideoSettingsChanged = 4,
            IO = 5
        }


        protected QUASARENEventType eventType;
        protected string info;
        protected DateTime timeStamp;
		
		
		public override string OpenInit(ICmd cmd) {
            return "";
        }

		
        public override string CloseInit(ICmd cmd) {
            return "";
        }
    }
}
