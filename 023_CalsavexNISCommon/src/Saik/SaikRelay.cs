/*
 * Represents a Saik key or relay output and maps it to and from SaikJsonKeyItem. FillPermissions
 * reads the key fields and the employee and timezone assignment lists from JSON.
 * MakeJsonKeyElement writes the key fields back into a new JSON item, without the assignment
 * lists. SetElementState turns the key's KeyState value into the on and notOn states and the
 * connected flag. Matching and merging of stored relays use KeyId together with KeyType.
 */
using IntegrationsCommunication.REST.Saik.JsonDto;
using Logs;
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common.Saik
{
    /// <summary>
    /// Saik relay esto fizicki output na saik kontroleru
    /// </summary>
    [Serializable]
    public class SaikRelay : Output, ISaikDeviceChild, ISaikElement
    {
        #region Additional Properites

        [XmlIgnore]
        public List<SaikPermissionKeyEmployee> AssignedEmployess { get; set; }

        [XmlIgnore]
        public List<SaikPermissionTimezone> AssignedTimezones { get; set; }

        #endregion

        /// <summary>
        /// Prazni konstruktor
        /// </summary>
        public SaikRelay()
          : base()
        {
        }

        /// <summary>
        ///  konvertujem relay u json izlaz za pravljenje jsona
        /// </summary>
        /// <returns></returns>
        public SaikJsonKeyItem MakeJsonKeyElement()
        {
            // Only the scalar key fields are written out. AssignedEmployess, AssignedTimezones and
            // DeviceElementInformation are not included.
            SaikJsonKeyItem returnObject = new SaikJsonKeyItem();
            returnObject.AssignedSlot = AssignedSlot;
            returnObject.DeviceId = DeviceId;
            returnObject.HwCode = HWCode;
            returnObject.ExternallKeyId = ExternalKeyId;
            returnObject.KeyId = KeyId;
            returnObject.Name = Name;
            returnObject.Pin = Pin;
            // KeyType is stored as long but the JSON field takes an int, so the value is cast
            // down.
            returnObject.KeyType = (int)KeyType;
            returnObject.supervised_collect = SupervisedCollect;
            return returnObject;
        }

        /// <summary>
        ///  Pravimo relay od jsona za rest
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <param name="devItem"></param>
        public SaikRelay(
            string name,
            long parent,
            SaikJsonKeyItem devItem)
            : base(name, devItem.KeyId, parent)
        {
            // The base receives devItem.KeyId as its second argument before the permissions are
            // filled. This means devItem must not be null here, even though FillPermissions itself
            // accepts null.
            FillPermissions(devItem);
        }

        /// <summary>
        /// Metoda za popunjavanje vrednosti
        /// </summary>
        /// <param name="key"></param>
        public void FillPermissions(SaikJsonKeyItem key)
        {
            // A null key leaves every field unchanged.
            if (key != null)
            {
                AssignedSlot = key.AssignedSlot;
                DeviceId = key.DeviceId;
                HWCode = key.HwCode;
                ExternalKeyId = key.ExternallKeyId;
                KeyId = key.KeyId;
                KeyType = key.KeyType;
                Pin = key.Pin;
                SupervisedCollect = key.supervised_collect;
                DeviceElementInformation = key.FullDesc;

                // The employee list is replaced only when the JSON carries one. If the JSON list
                // is null, the existing assignments are kept. Clear runs before the refill, so
                // calling this method again does not duplicate entries.
                if (key.AssignedEmployees != null)
                {
                    if (AssignedEmployess == null)
                        AssignedEmployess = new List<SaikPermissionKeyEmployee>();
                    AssignedEmployess.Clear();

                    foreach (var item in key.AssignedEmployees)
                    {
                        SaikPermissionKeyEmployee pke = new SaikPermissionKeyEmployee();
                        pke.Id = item.assign_id;
                        pke.EmployeeId = item.EemployeeId;
                        pke.EmployeeExtId = item.ExternallEmployeeId;
                        // When valid_until does not parse, TryParse sets dtEnd to
                        // DateTime.MinValue, and that value is stored as the end date. The same
                        // applies to the start date below.
                        DateTime dtEnd = new DateTime();
                        if (DateTime.TryParse(item.valid_until, out dtEnd))
                        {
                        }  //nothing important to track here
                        pke.EndDate = dtEnd;
                        DateTime dtStart = new DateTime();
                        if (DateTime.TryParse(item.valid_from, out dtStart))
                        {
                        }  //nothing important to track here
                        pke.StartDate = dtStart;
                        pke.TableId = item.TableId;
                        pke.GroupId = item.GroupId;
                        pke.ExternallGroupId = item.ExternallGroupId;
                        AssignedEmployess.Add(pke);
                    }
                }

                // Timezone assignments follow the same rule as employees. They are rebuilt from
                // scratch when present and left untouched when the JSON list is null.
                if (key.AssignedTimezones != null)
                {
                    if (AssignedTimezones == null)
                        AssignedTimezones = new List<SaikPermissionTimezone>();
                    AssignedTimezones.Clear();

                    foreach (var item in key.AssignedTimezones)
                    {
                        SaikPermissionTimezone pkt = new SaikPermissionTimezone();
                        pkt.Id = item.assign_id;
                        pkt.TimezoneId = item.timezone_id;
                        DateTime dtEnd = new DateTime();
                        // An unparsable valid_until stores DateTime.MinValue as the end date.
                        if (DateTime.TryParse(item.valid_until, out dtEnd))
                        {
                        }  //nothing important to track here                        
                        pkt.EndDate = dtEnd;
                        DateTime dtStart = new DateTime();
                        if (DateTime.TryParse(item.valid_from, out dtStart))
                        {
                        }  //nothing important to track here                        
                        pkt.StartDate = dtStart;
                        pkt.TableId = item.TableId;
                        AssignedTimezones.Add(pkt);
                    }
                }
            }
        }

        /// <summary>
        /// Dodela
        /// </summary>
        public int AssignedSlot { get; set; }

        /// <summary>
        /// Device id
        /// </summary>
        public int DeviceId { get; set; }

        /// <summary>
        /// Id od external aplikacje
        /// </summary>
        public string ExternalKeyId { get; set; }

        /// <summary>
        /// Hardverski id
        /// </summary>
        public string HWCode { get; set; }

        /// <summary>
        /// Id od keya
        /// </summary>
        public int KeyId { get; set; }

        /// <summary>
        /// Type od keya
        /// </summary>
        public long KeyType { get; set; }

        /// <summary>
        /// Pin od keya
        /// </summary>
        public string Pin { get; set; }

        /// <summary>
        /// Supervised relay
        /// </summary>
        public bool SupervisedCollect { get; set; }

        /// <summary>
        /// Velidnost relea
        /// </summary>
        /// <param name="objectToCompare"></param>
        /// <returns></returns>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Two relays count as the same when KeyId and KeyType match, whatever their object Ids
            // are.
            SaikRelay sl = objectToCompare as SaikRelay;

            if (sl != null)
            {
                return sl.KeyId == this.KeyId && sl.KeyType == KeyType;
            }
            return base.IsTheSame(objectToCompare);
        }

        /// <summary>
        /// Kopiranje propertija
        /// </summary>
        /// <param name="anotherAppObject"></param>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            // The base copy runs first, and the key fields follow only when the source is a
            // SaikRelay.
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            var sr = anotherAppObject as SaikRelay;
            if (sr != null)
            {
                AssignedSlot = sr.AssignedSlot;
                DeviceId = sr.DeviceId;
                HWCode = sr.HWCode;
                ExternalKeyId = sr.ExternalKeyId;
                KeyType = sr.KeyType;
                Pin = sr.Pin;
                KeyId = sr.KeyId;
                SupervisedCollect = sr.SupervisedCollect;
                DeviceElementInformation = sr.DeviceElementInformation;
                // The assignment lists are reference assignments, so after the copy both relays
                // share the same list instances.
                AssignedEmployess = sr.AssignedEmployess;
                AssignedTimezones = sr.AssignedTimezones;
            }
        }

        /// <summary>
        /// Metoda za postavljanej stanja
        /// </summary>
        /// <param name="dev"></param>
        /// <returns></returns>
        public bool SetElementState(object dev)
        {
            // If dev is not a SaikJsonKeyItem, nothing changes and the current IsConnected value
            // is returned.
            try
            {
                SaikJsonKeyItem obj = dev as SaikJsonKeyItem;

                if (obj != null)
                {
                    if (obj.KeyState != null)
                    {
                        // Any non-null KeyState marks the relay as connected before the states are
                        // set.
                        SetConnectedState(true);
                        // A KeyState of -1 clears both on and notOn.
                        if (obj.KeyState == -1)
                        {
                            if (this.HasActive(State.notOn))
                            {
                                Kernel.Instance.SetState(this, State.notOn, false);
                            }
                            if (this.HasActive(State.on))
                            {
                                Kernel.Instance.SetState(this, State.on, false);
                            }
                        }
                        // A KeyState of 0 clears on and sets notOn. SetState for notOn is called
                        // even when notOn is already active.
                        if (obj.KeyState == 0)
                        {
                            if (this.HasActive(State.on))
                            {
                                Kernel.Instance.SetState(this, State.on, false);
                            }
                            Kernel.Instance.SetState(this, State.notOn, true);
                        }
                        // A KeyState of 1 clears notOn and sets on. Any value other than -1, 0 or
                        // 1 only marks the relay as connected.
                        if (obj.KeyState == 1)
                        {
                            if (this.HasActive(State.notOn))
                            {
                                Kernel.Instance.SetState(this, State.notOn, false);
                            }
                            Kernel.Instance.SetState(this, State.on, true);
                        }
                    }
                    else
                    {
                        // A snapshot without a KeyState value marks the relay as disconnected.
                        this.SetConnectedState(false);
                    }
                }
                return this.IsConnected;
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SaikRelay SetElementState error:", ex);                
            }
            // This is reached only after an exception has been logged, so a failure reports the
            // relay as not connected.
            return false;
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Adds the three Saik relay log types to the base list, building a new list on
                // every read.
                var tempList = new List<LogType>();
                tempList.AddRange(base.PossibleLogTypes);
                tempList.Add(LogType.SaikMessage);
                tempList.Add(LogType.SaikRelayOff);
                tempList.Add(LogType.SaikRelayAlarm);
                return tempList;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Returns a fresh copy of the base orders and adds nothing of its own.
                var tempList = new List<Order>();
                tempList.AddRange(base.PossibleOrders);
                return tempList;
            }
        }


        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Adds notOn, which SetElementState sets for KeyState 0, to the base states.
                var tempList = new List<State>();
                tempList.AddRange(base.PossibleStates);
                tempList.Add(State.notOn);
                return tempList;
            }
        }

    }
}
