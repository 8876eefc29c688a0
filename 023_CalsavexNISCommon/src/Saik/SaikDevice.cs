/*
 * Represents a Saik device filled from a SaikJsonDeviceItem, either through the constructor or
 * through FillProperties. SetElementState takes later JSON snapshots and turns them into the
 * connected flag and the open state. DoCommand turns an operator order into a
 * SaikJsonOrderRequest. It finds the SaikServer by walking up the ParentId chain and sends the
 * request through that server. IsTheSame and CopyPropertiesFromAnother match and merge devices by
 * their Saik DeviceId and DeviceType rather than by the object Id. keysList reads the device's
 * children from one of two places, depending on whether the code runs on the server or the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IntegrationsCommunication.REST.Saik.JsonDto;
using Logs;
using Logs.Enum;
using Utilities;
using Translation;
using Calsavex.NIS.Common.ClientSide;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common.Saik
{
    /// <summary>
    /// Saik device
    /// </summary>
    [System.Serializable]
    public class SaikDevice : SystemElem, ISaikElement, IHasChildrenToChangeParentId
    {
        /// <summary>
        /// Lista childova od devicea
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public List<AppObject> keysList
        {
            get
            {
                // The list is rebuilt on every read, so callers get a snapshot, and changing it
                // does not change the stored objects.
                var temp = new List<AppObject>();
                // On the server, children are fetched from the shared AppObjects registry by
                // parent id. On the client, the list is filtered from CurrentAppObjects, keeping
                // SystemElem objects whose ParentId equals this device's Id.
                if (ApplicationType.AmIServer)
                {
                    temp = AppObjects.Instance.GetAppObjectsForParentId(Id);
                }
                else
                {
                    temp = ClientSide.ClientSide.Instance.CurrentAppObjects.Where(x => ((x is SystemElem) && (((SystemElem)x).ParentId == Id))).ToList();
                }
                return temp;
            }
        }

        /// <summary>
        /// Eksterni id od device, sluzi da se slace dole
        /// </summary>
        public string ExternalDeviceId { get; set; }

        /// <summary>
        /// Device id od novusa, vracenog u jsonu koje se konvertuje u device, salje se nazad
        /// </summary>
        public int DeviceId { get; set; }

        /// <summary>
        /// Device type
        /// </summary>
        public int DeviceType { get; set; }

        /// <summary>
        /// Group id od card control deviceova
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// Serial number hardverski od device
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Server mode, mod rada device, aktivno ili neaktivno
        /// </summary>
        public int ServerMode { get; set; }

        /// <summary>
        /// IP
        /// </summary>
        public string IP { get; set; }
       
        /// <summary>
        /// IP gateway
        /// </summary>
        public string IPGateway { get; set; }

        /// <summary>
        /// Voice vaolume do konekcije
        /// </summary>
        public int VoiceVolume { get; set; }

        /// <summary>
        /// Voice do konekcije
        /// </summary>
        public int VoiceNr { get; set; }

        /// <summary>
        /// Opis devicea koji se pojavljuje u alarmistu
        /// </summary>
        [XmlIgnore]
        public string DeviceTypeDescription
        {
            get
            {
                // Maps the numeric type to a translated label. Types 2 and 10 both give "Server".
                // Any value without its own branch falls through to the last line.
                if (DeviceType == 0)
                {
                    return Translation.dictionary.Instance["Cabinet"];
                }

                if (DeviceType == 1)
                {
                    return Translation.dictionary.Instance["Alarm computer"];
                }

                if (DeviceType == 2 || DeviceType == 10)
                {
                    return Translation.dictionary.Instance["Server"];
                }

                if (DeviceType == 11)
                {
                    return Translation.dictionary.Instance["Saiksoft device"];
                }

                if (DeviceType == 12)
                {
                    return Translation.dictionary.Instance["Controler"];
                }

                if (DeviceType == 13)
                {
                    return Translation.dictionary.Instance["TV Set"];
                }

                 if (DeviceType == 14)
                {
                    return Translation.dictionary.Instance["RelayOutput"];
                }

                // Example: DeviceType 7 matches no branch, so the result is the translated
                // "Unknown" followed by "(7)".
                return string.Format("{0}({1})", Translation.dictionary.Instance["Unknown"], DeviceType);
            }
        }

        /// <summary>
        ///  Prazni konstruktor
        /// </summary>
        public SaikDevice()
            : base()
        {
        }

        /// <summary>
        ///  Konstruktor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parentId"></param>
        /// <param name="devItem"></param>
        public SaikDevice(string name, long parentId, SaikJsonDeviceItem devItem) 
            : base(name, parentId)
        {
            // The base constructor runs first and sets the name and parent. Only then are the Saik
            // fields copied from the JSON item.
            FillProperties(devItem);
        }

        /// <summary>
        ///  Metoda za popunjavanje vrednosti
        /// </summary>
        /// <param name="devItem"></param>
        public void FillProperties(SaikJsonDeviceItem devItem)
        {
            // Copies every Saik field from the JSON item without a null check on devItem. A null
            // item would throw here.
            ExternalDeviceId = devItem.ExternalDeviceId;
            DeviceId = devItem.DeviceId;
            DeviceType = devItem.DeviceType;
            GroupId = devItem.GroupId;
            SerialNumber = devItem.SerialNumber;
            ServerMode = devItem.ServerMode;
            IP = devItem.Ip;
            VoiceVolume = devItem.VoiceVolume;
            VoiceNr = devItem.VoiceNr;
            IPGateway = devItem.IpGateway;
        }

        /// <summary>
        /// Provera indetiteta
        /// </summary>
        /// <param name="objectToCompare"></param>
        /// <returns></returns>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Two Saik devices count as the same when DeviceId and DeviceType match, even if their
            // object Ids differ. This lets a freshly parsed JSON device be matched to the stored
            // one.
            SaikDevice sd = objectToCompare as SaikDevice;

            if (sd != null)
            {
                return sd.DeviceId == this.DeviceId && sd.DeviceType == this.DeviceType;
            }
            // An object that is not a SaikDevice is compared by the base rules instead.
            return base.IsTheSame(objectToCompare);
        }

        /// <summary>
        /// Kopiranje svojsta
        /// </summary>
        /// <param name="anotherAppObject"></param>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            // The base copy runs first. The Saik fields are then taken only when the source is
            // itself a SaikDevice.
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            var sd = anotherAppObject as SaikDevice;
            if (sd != null)
            {
                ExternalDeviceId = sd.ExternalDeviceId;
                DeviceId = sd.DeviceId;
                DeviceType = sd.DeviceType;
                GroupId = sd.GroupId;
                SerialNumber = sd.SerialNumber;
                ServerMode = sd.ServerMode;
                IP = sd.IP;
                VoiceNr = sd.VoiceNr;
                VoiceVolume = sd.VoiceVolume;
                IPGateway = sd.IPGateway;
            }
        }

        /// <summary>
        /// Metoda za konekciju
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool SetConnectedState(bool value)
        {
            // Returns whatever the base SetConnectedState returns.
            SetAllChildren(value);
            return base.SetConnectedState(value);
        }

        /// <summary>
        /// Postavljanej childova
        /// </summary>
        /// <param name="condition"></param>
        private void SetAllChildren(bool condition)
        {
        }

        /// <summary>
        /// Pravimo komandu device
        /// </summary>
        /// <param name="order"></param>
        internal override void DoCommand(Order order)
        {
            // Climbs parent by parent until a SaikServer is reached. Each step reads ParentId
            // through ISaikElement, so every object between this device and the server is expected
            // to be an ISaikElement.
            AppObject co = AppObjects.Instance.GetAppObjectById(this.ParentId);
            while (!(co is SaikServer))
            {
                co = AppObjects.Instance.GetAppObjectById((co as ISaikElement).ParentId);
            }
            if (co != null)
            {
                // Only openDoor and release are acted on. Any other order kind is ignored.
                switch (order.Kind)
                {
                    case OrderKind.openDoor:
                        Open(co);
                        break;
                    case OrderKind.release:
                        var ord = order as NumericOrder;
                        if (ord != null)
                        {
                            // The numeric value of the release order is cast to int and sent as
                            // the slot number. For example, a value of 3 becomes the request
                            // Parameter "3".
                            OpenSlot(co, (int)ord.Value);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Otvaranje slota
        /// </summary>
        /// <param name="cent"></param>
        private void OpenSlot(AppObject cent, int slot)
        {
            // The slot number travels as text in Parameter, together with this device's Saik
            // DeviceId and the HoleRelease order type.
            SaikJsonOrderRequest orderReq = new SaikJsonOrderRequest()
            {
                Parameter = slot.ToString(),
                DeviceId = DeviceId,
                OrderType = (int)SaikOrderType.HoleRelease                
            };
            try
            {
                SaikServer serv = cent as SaikServer;
                if (serv != null)
                {   
                     if (serv.SendOrderCommand(orderReq))
                     {
                         SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.SaikMessage, this, this.Name, dictionary.Instance["Error on opening slot"], DateTime.Now, true));
                     }
                } 
            }
            catch (Exception x)
            {
                // An exception from building or sending the request is written to the error log
                // file and not rethrown, so DoCommand still returns normally.
                LogsTools.AddErrorToFileWithInnerExceptions("Saik device  error: ", x);
            }
        }

        /// <summary>
        /// Otvaranje device
        /// </summary>
        /// <param name="cent"></param>
        private void Open(AppObject cent)
        {
            // The front door request sets KeyId to 0 and carries this device's DeviceId with the
            // FrontDoorOpening order type.
            SaikJsonOrderRequest orderReq = new SaikJsonOrderRequest()
            {
                KeyId = 0,
                DeviceId = DeviceId,
                OrderType = (int)SaikOrderType.FrontDoorOpening
            };
            try
            {
                SaikServer serv = cent as SaikServer;
                if (serv != null)
                {
                    if (serv.SendOrderCommand(orderReq))
                     {
                         SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.SaikMessage, this, this.Name, dictionary.Instance["Error on opening locker"], DateTime.Now, true));
                     }
                }
            }
            catch (Exception x)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Saik device  error: ", x);
            }
        }

        /// <summary>
        /// Metoda za postavljanje stanja
        /// </summary>
        /// <param name="dev"></param>
        /// <returns></returns>
        public bool SetElementState(object dev)
        {
            // Applies one JSON status snapshot. If dev is not a SaikJsonDeviceItem, nothing
            // changes and the current IsConnected value is returned.
            try
            {
                SaikJsonDeviceItem obj = dev as SaikJsonDeviceItem;

                if (obj != null)
                {
                    if (obj.State != null)
                    {
                        //saik na deviceu salje 1 ako je active
                        if (this.IsConnected != Tools.IntToBool(obj.State.Value))
                        {
                            // The connected flag is changed only when it differs from the mapped
                            // State value, so repeated identical snapshots cause no extra
                            // SetConnectedState calls.
                            SetConnectedState(Tools.IntToBool(obj.State.Value));
                        }

                        // Any nonzero OpenedDoors count makes the open state active, and zero
                        // clears it. The HasActive checks mean SetState is called only on an
                        // actual change.
                        if (obj.OpenedDoors == 0)
                        {
                            if (this.HasActive(State.open))
                            {
                                Kernel.Instance.SetState(this, State.open, false);
                            }
                        }
                        else
                        {
                            if (!this.HasActive(State.open))
                            {
                                Kernel.Instance.SetState(this, State.open, true);
                            }
                        }
                    }
                    else
                    {
                        // A snapshot with no State value is treated as the device being
                        // disconnected.
                        this.SetConnectedState(false);
                    }
                }
                // The result is the connected flag after the update has been applied.
                return this.IsConnected;
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SaikDevice SetElementState error:", ex);
            }
            // This is reached only after an exception has been logged, so a failure reports the
            // device as not connected.
            return false;
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Starts from the base log types and adds the Saik specific ones. A new list is
                // built on every read.
                var tempList = new List<LogType>();
                tempList.AddRange(base.PossibleLogTypes);
                tempList.Add(LogType.SaikAlarm);
                tempList.Add(LogType.SaikOverrideOff);
                tempList.Add(LogType.SaikOverrideOn);
                tempList.Add(LogType.SaikOverrideOut);
                tempList.Add(LogType.SaikOverride);
                tempList.Add(LogType.SaikAlarmEnd);
                tempList.Add(LogType.SaikMessage);
                tempList.Add(LogType.SaikLog);
                tempList.Add(LogType.SaikBellEnd);
                tempList.Add(LogType.SaikTamper);
                tempList.Add(LogType.SaikSystemOff);
                tempList.Add(LogType.SaikSystemOn);
                tempList.Add(LogType.SaikCommunicationLost);
                tempList.Add(LogType.SaikCommunicationRestored);
                tempList.Add(LogType.SaikInputLocked);
                tempList.Add(LogType.SaikInputUnlocked);
                tempList.Add(LogType.SaikSupervisionStart);
                tempList.Add(LogType.SaikSupervisionStop);
                tempList.Add(LogType.SaikObjectSource);
                tempList.Add(LogType.SaikDwMagnet);
                tempList.Add(LogType.SaikPowerSupplyFail);
                tempList.Add(LogType.SaikPowerSupplyOk);
                tempList.Add(LogType.SaikSupervisionOk);
                tempList.Add(LogType.SaikDoorOpen);
                tempList.Add(LogType.SaikDoorClosed);
                tempList.Add(LogType.SaikKeyTaken);
                tempList.Add(LogType.SaikKeyReturned);
                tempList.Add(LogType.SaikKeyOverdue);
                return tempList;
            }
        }
        
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Adds the open state, which SetElementState turns on and off from OpenedDoors.
                var tempList = new List<State>();
                tempList.AddRange(base.PossibleStates);
                tempList.Add(State.open);
                return tempList;
            }
        }
    }
}
