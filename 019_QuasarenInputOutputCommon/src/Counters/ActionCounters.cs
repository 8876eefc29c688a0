/*
 * Holds a collection of action counters and keeps it in step with a list received from elsewhere.
 * The copy constructor fills a fresh list with counters made through CreateWorkingOrClientCopy.
 * UpdateList drops counters whose Id is absent from the incoming list, refreshes the name and
 * cameras of those still present, and adds copies for new Ids. A non-empty ip marks the update as
 * coming from a server, in which case counter values and ServerIp are taken over too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Seldelor.Utilities.Serializers;
using Quasaren.Save;




namespace Quasaren.InputOutputCommon.Counters
{
    [Serializable]
    public class ActionCounters
    {
        private List<ActionCounter> list;
        public ActionCounters()
        {
            List = new List<ActionCounter>();
        }
        public ActionCounters(ActionCounters previous) : this()
        {
            foreach (ActionCounter i in previous.List) list.Add(i.CreateWorkingOrClientCopy());
        }

        public List<ActionCounter> List
        {
            get
            {
                return list;
            }
            set
            {
                list = value;
            }
        }
        public bool Exists(string CounterName)
        {
            return list.Exists(i => i.Name == CounterName);
        }

        public void UpdateList(List<ActionCounter> newList, string ip = "")
        {
            // With the default empty ip only names and cameras change on existing counters; a
            // non-empty ip also copies each value without logging and stamps ServerIp.
            bool activeAndServerFlag = (ip != "");

            // Ids are gathered first and removed in a second pass, because removing from List
            // while enumerating it would throw.
            List<int> toRemove = new List<int>();

            foreach (var i in this.List)
            {
                if (!newList.Exists(re => re.Id == i.Id))
                    toRemove.Add(i.Id);
            }

            foreach (int itemToRemove in toRemove)
            {
                List.RemoveAll(re => re.Id == itemToRemove);
            }

            foreach (ActionCounter i in newList)
            {
                ActionCounter firstCounterWithId = List.FirstOrDefault(x => x.Id == i.Id);

                if (firstCounterWithId != null)
                {
                    firstCounterWithId.Name = i.Name;
                    firstCounterWithId.CameraIdList = i.CameraIdList;
                    if (activeAndServerFlag)
                    {
                        firstCounterWithId.SetValueWithoutLog(i.CounterValue);
                        firstCounterWithId.ServerIp = ip;
                    }
                }
                else
                {
                    ActionCounter c = i.CreateWorkingOrClientCopy();
                    // In server mode a new copy gets the origin ip; otherwise the copy's own
                    // CounterValue is passed back through SetValueManual.
                    if (activeAndServerFlag)
                        c.ServerIp = ip;
                    else
                        c.SetValueManual(c.CounterValue);
                    List.Add(c);
                }

            }


        }

        /// <summary>
        /// Looks up by QuasarenId, unlike the Id lookups used by the other members.
        /// </summary>
        public ActionCounter ReturnIfCounterExist(int CounterId)
        {
            var counter = this.List.FirstOrDefault(i => i.QuasarenId == CounterId);
            return counter;
        }

        /// <summary>
        /// Returns null when no counter has this Id, so absence is distinguishable from a value of
        /// zero.
        /// </summary>
        public int? GetCounterValue(int Id)
        {
            ActionCounter counter = List.FirstOrDefault(a => a.Id == Id);
            if (counter != null)
                return counter.CounterValue;
            else return null;
        }

        /// <summary>
        /// Only the first counter with this Id is set, without logging; false means no counter had
        /// the Id.
        /// </summary>
        public bool SetCounterValue(int Id, int value) 
        {
            var ac = List.FirstOrDefault(a => a.Id == Id);
            if(ac != null) {
                ac.SetValueWithoutLog(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when no counter lists camID among its cameras; an empty collection gives true.
        /// </summary>
        public bool CameraIsNotAlreadyAdded(int camID) 
        {
            foreach (var c in this.List) 
            {
                if(c.CameraIdList.Contains(camID))
                    return false;
            }
        
            return true;
        }
        /// <summary>
        /// Counts the counters that already include camID against the fixed limit of 5: a camera in
        /// 4 counters passes, one in 5 fails.
        /// </summary>
        public bool CamerasAddingLimitIsNotReached(int camID) 
        {
            int limitCamNumberPerAction = 5;
            int count = 0;
            foreach (var c in this.List) 
            {
                if(c.CameraIdList.Contains(camID))
                    count++;
            }

            return (limitCamNumberPerAction > count);
        }
    }

}
