/*
 * Defines two Log subtypes. ACLog is an access-control DeviceLog carrying the person, card number
 * and card details behind an access event. SlaveLog is a Log tied to a device by id and name, with
 * stream ids and element text kept out of XML. Each overrides Copy to clone itself through Cloner
 * and overrides Name to add its own details to base.Name.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Windows;
using System.Xml.Serialization;
using Timer = System.Timers.Timer;

namespace Calsavex.NIS.Common
{
    #region ACLOG

    [Serializable]
    public class ACLog : DeviceLog
    {
        public long PersonId { get; set; }
        public string PersonName { get; set; }
        public string CardNumber { get; set; }
        public DateTime UpdateDateTime { get; set; }
        public List<string> CardInformation { get; set; }

        /// <summary>
        ///     The path of the accessing person's photo,
        ///     inside the Panels folder of the application directory
        /// </summary>
        public string ACPhotoPath
        {
            get
            {
                // With PersonId 42 this yields the base directory followed by Panels\42.jpg. The
                // path is built whether or not the file exists.
                return AppDomain.CurrentDomain.BaseDirectory + @"Panels\" + PersonId + ".jpg";
            }
        }

        public ACLog()
        {
        }

        /// <summary>
        /// Every constructor passes true as the last base argument. In this form CardInformation
        /// stays null.
        /// </summary>
        public ACLog(LogType type, long personId, string personName, string cardNumber, DateTime updateDateTime,
            AppObject ob, string devName, string description, DateTime execusionDate)
            : base(type, ob, devName, description, execusionDate, true)
        {
            PersonId = personId;
            PersonName = personName;
            CardNumber = cardNumber;
            UpdateDateTime = updateDateTime;
        }
        public ACLog(LogType type, long personId, string personName, string cardNumber, DateTime updateDateTime, List<string> cardInformation,
            AppObject ob, string devName, string description, DateTime executionDate)
         : base(type, ob, devName, description, executionDate, true)
        {
            PersonId = personId;
            PersonName = personName;
            CardNumber = cardNumber;
            UpdateDateTime = updateDateTime;
            // Copies the caller's list into a new one, so later changes to the caller's list do
            // not reach the log. A null cardInformation makes AddRange throw.
            CardInformation = new List<string>();
            CardInformation.AddRange(cardInformation);
        }
        public ACLog(LogType type, long personId, string personName, AppObject ob, string devName, string description, DateTime execusionDate)
            : base(type, ob, devName, description, execusionDate, true)
        {
            PersonId = personId;
            PersonName = personName;
            // Person-only form. CardNumber is set to an empty string, UpdateDateTime keeps its
            // default, and CardInformation stays null.
            CardNumber = "";
        }

        public override Log Copy
        {
            get
            {
                return Cloner.CloneObject(this);
            }
        }

        public override string Name
        {
            // Joins a leading space, the person, the card and base.Name with single spaces. With
            // an empty card number, two spaces separate the person name from base.Name.
            get { return " " + PersonName + " " + CardNumber + " " + base.Name; }
        }
        public static LogType[] PossibleLogTypesList
        {
            get
            {
                return new LogType[] { LogType.LOG_AC_ACCESS_GRANTED, LogType.LOG_AC_ACCESS_DENIED };
            }
        }
    }

    #endregion ACLOG

    [Serializable]
    public class SlaveLog : Log
    {
        public long DevId { get; set; }
        public string DevName { get; set; }
        public SlaveLog()
        {
        }

        [XmlIgnore]
        public List<long> StreamIds { get; set; }
        [XmlIgnore]
        public string DeviceElementInformation { get; set; }

        public override Log Copy
        {
            get
            {
                // The log is cloned first, then the two XmlIgnore properties are copied over.
                // StreamIds is assigned by reference, so the clone and the original share one
                // list.
                SlaveLog log = Cloner.CloneObject(this);
                log.StreamIds = StreamIds;
                log.DeviceElementInformation = DeviceElementInformation;
                return log;
            }
        }

        public override string Name
        {
            // Appends the device name in parentheses with no space, so base name Door and DevName
            // Panel1 give Door(Panel1).
            get { return base.Name + "(" + DevName + ")"; }
        }
    }
}
