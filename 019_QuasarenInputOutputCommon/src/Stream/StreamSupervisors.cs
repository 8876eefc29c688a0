/*
 * Holds the stream supervisors, a bindable copy of them for editing, and a persisted singleton
 * engine that owns the list. UpdateList merges an incoming list keyed by QuasarenId, removing only
 * missing items stamped with the same ip, updating matches and adding clones.
 * BindingStreamSupervisors clones each supervisor into a BindingList and can turn it back into a
 * plain list. The engine loads itself from a binary file on first access, creating and saving a
 * default when loading yields nothing. RebuiltList merges a new list and saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Seldelor.Utilities.Serializers;
using Quasaren.InputOutputCommon.General;
using Quasaren.Save;
using System.ComponentModel;

namespace Quasaren.InputOutputCommon.Stream
{
    [Serializable]
    public class StreamSupervisors
    {

        List<StreamSupervisor> list;
        public StreamSupervisors()
        {
            List = new List<StreamSupervisor>();
        }

        public StreamSupervisors(StreamSupervisors previous)
            : this()
        {
            // Each supervisor is cloned, so edits to the copy do not reach the source objects;
            // Clone does not carry conditions over.
            foreach (StreamSupervisor i in previous.List)
                list.Add(i.Clone() as StreamSupervisor);
        }
        public List<StreamSupervisor> List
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
        public bool Exists(string Name)
        {
            return list.Exists(i => i.Name == Name);
        }

        public void UpdateList(List<StreamSupervisor> newList,string ip="")
        {
            // Removal below touches only items whose ServerIp equals ip, so an update with the
            // empty ip never removes items stamped with a server ip, and a server update leaves
            // other servers' items alone.
            bool activeAndServerFlag = (ip != "");

            // Ids are collected first and removed afterwards, since removing from List while
            // enumerating it would throw.
            List<int> toRemove = new List<int>();

            foreach (var i in this.List)
            {
                if (!newList.Exists(re => re.QuasarenId == i.QuasarenId) && i.ServerIp == ip)
                    toRemove.Add(i.QuasarenId);
            }

            foreach (int itemToRemove in toRemove)
            {
                List.RemoveAll(re => re.QuasarenId == itemToRemove);
            }

            foreach (StreamSupervisor i in newList)
            {
                // Matching uses QuasarenId across all servers, so an item from one server can
                // update one owned by another.
                StreamSupervisor selected = List.FirstOrDefault(c => c.QuasarenId == i.QuasarenId);

                if (selected != null)
                {
                    selected.Name = i.Name;
                    // Conditions of an existing supervisor are left unchanged; only name, cameras
                    // and, in server mode, ServerIp are replaced.
                    selected.CameraIdList = i.CameraIdList;

                    if (activeAndServerFlag)
                        selected.ServerIp = ip;
                }
                else
                {
                    // New entries are clones, so they start with empty conditions.
                    var newCounterObject = i.Clone() as StreamSupervisor;
                    if (activeAndServerFlag)
                        newCounterObject.ServerIp = ip;
                    List.Add(newCounterObject);
                }
            }
        }
    }

    public class BindingStreamSupervisors
    {
        public BindingList<StreamSupervisor> BindingList;
        public BindingStreamSupervisors()
        {
            BindingList = new BindingList<StreamSupervisor>();
        }

        public BindingStreamSupervisors(StreamSupervisors previous) : this()
        {
            foreach (StreamSupervisor i in previous.List)
            {
                StreamSupervisor c = i.Clone() as StreamSupervisor;
                BindingList.Add(c);
            }
        }

        /// <summary>
        /// Name matching uses string equality, so it is exact and case-sensitive.
        /// </summary>
        public bool SupervisorExist(string Name)
        {
            var supervisor = this.BindingList.Where(a => a.Name == Name);
            return (supervisor.Count() > 0);
        }

        public List<StreamSupervisor> ToStreamSupervisorsList
        {
            get
            {
                // Builds a new List on each access that holds the same supervisor objects as the
                // binding list.
                var StreamSupervisors = this.BindingList.ToList();
                return StreamSupervisors;
            }
        }
    }


    //-------------------------------------------


    [Serializable]
    public class StreamSupervisorsEngine : Common.Interfaces.InputOutput.IO.IStreamSupervisorsEngine, Common.Interfaces.IConfigurationSave
    {
        static string FileName = "SSupervisor";
        /// <summary>
        /// Together with the double-checked lock in Instance, volatile ensures only one Load runs
        /// and other threads see the finished instance.
        /// </summary>
        static volatile StreamSupervisorsEngine singleton;
        static object syncRoot = new Object();
        StreamSupervisors supervisors = new StreamSupervisors();
        [NonSerialized()]
        DateTime lastSave;
        
        public static StreamSupervisorsEngine Instance
        {
            get
            {
                if (singleton == null)
                {
                    lock (syncRoot)
                    {
                        if (singleton == null)
                            singleton = Load();
                    }
                }
                return singleton;
            }
        }
        public StreamSupervisorsEngine()
        {
        }
        public StreamSupervisors Supervisors
        {
            set { supervisors = value; }
            get { return supervisors; }
        }
        private DateTime LastSave
        {
            get
            {
                if (lastSave == null)
                    lastSave = DateTime.MinValue;
                return lastSave;
            }
            set { lastSave = value; }
        }
        /// <summary>
        /// Persists the whole engine, supervisors included, then records the time of the save.
        /// </summary>
        public void Save()
        {
            Save(this);
            LastSave = DateTime.Now;
        }
        /// <summary>
        /// Loads from FileName in binary form; if that yields null, a fresh engine is created and
        /// saved so the file exists on the next load.
        /// </summary>
        static StreamSupervisorsEngine Load()
        {
            StreamSupervisorsEngine ssengine;
            SaveClass.Load<StreamSupervisorsEngine>(FileName, out ssengine, SerializationMethod.Binary);

            if (ssengine == null)
            {
                ssengine = new StreamSupervisorsEngine();
                StreamSupervisorsEngine.Save(ssengine);
            }
            return ssengine;
        }
        static void Save(StreamSupervisorsEngine ob)
        {
            SaveClass.Save(FileName, ob, SerializationMethod.Binary, false);
        }

        /// <summary>
        /// Merges as a local update with the empty ip, so a missing supervisor is removed only if
        /// it has no server ip, then persists the result.
        /// </summary>
        public void RebuiltList(List<StreamSupervisor> newList)
        {
            supervisors.UpdateList(newList,"");

            Save();
        }
    }
}
