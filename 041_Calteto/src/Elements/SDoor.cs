/*
 * Pairs a database door record with its live status. Id and Name read through DBDoor, so they
 * throw while it is null. OnlineDoor is left out of both binary and XML serialization, and
 * OfflineDoor is set when no status matched.
 */
using Calteto.Peripheral;
using Calteto.CaltetoDB;
using System;
using System.Xml.Serialization;

namespace Calteto.Elements
{
    //Door
    [Serializable]
    public class SDoor
    {
        [NonSerialized]
        private OnlineDoor onlineDoor;

        public CaltetoDBDoorBase DBDoor {get;set;}
        [XmlIgnore]
        public OnlineDoor OnlineDoor
        {
            get { return onlineDoor; }
            set { onlineDoor = value; }
        }
        public string Id
        {
            get { return DBDoor.ExtDoorID; }            
        }
        public string Name
        {
            get { return DBDoor.Name; }
        }
        public bool OfflineDoor { get; set; }        
    }
}
