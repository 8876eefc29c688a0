/*
 * Builds the object tree for an Ambient server from the parameter frames its UDP engine has
 * already received, and hands the result to the base updater's NewElements list. Update does this
 * only while the server is connected and reports its element set as complete. It clears the shared
 * _allAppObject registry, then calls the builders in a fixed order: devices, control inputs,
 * control outputs, zones, virtual inputs, virtual outputs and audio inputs. Each builder finds its
 * count, name, id and, for most categories, parent frames in ServerParameters by type, pairs them
 * by index, and adds what it creates both to its return list and to _allAppObject. Parent-based
 * builders attach objects by matching a frame's parent id against IdAmbient of objects already in
 * the registry, so devices have to be built first. Audio inputs of a type other than 1 go onto the
 * server's hidden list instead of into the tree.
 */
using System;
using System.Collections.Generic;
using NorroTor;
using NorroTor.Interfaces;
using NorroTor.Messages;
using Utilities;


namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Feeds the base DeviceConfigurationUpdater with objects rebuilt from the Ambient server's
    /// cached frames. Each instance keeps one _allAppObject registry, and every Update that passes
    /// the connection check resets it.
    /// </summary>
    public class AmbientConfigurationUpdater : DeviceConfigurationUpdater
    {

        #region Private Properties

        /// <summary>
        /// Registry of every object created during the current build, across all categories.
        /// Builders search it for parents (by IdAmbient) and for existing category groups (by
        /// ParentId), so it must already hold the devices when the other builders run. It is
        /// cleared at the start of each accepted Update, so groups from an earlier build are not
        /// reused.
        /// </summary>
        private List<AppObject> _allAppObject;

        /// <summary>
        /// Server whose Id becomes the parent of root devices and of the two virtual groups, and
        /// whose connection state gates Update.
        /// </summary>
        private AmbientServer AmbientServer { get; }
        /// <summary>
        /// UDP engine taken from the server at construction; every builder reads its
        /// ServerParameters frame list.
        /// </summary>
        private AmbientUdpComEngine AmbientUdpCom { get; }

        /// <summary>
        /// Reads the server's flag on every access, so the check in Update and the value later
        /// passed to SetState are two separate reads.
        /// </summary>
        private bool IsConnected
        {
            get { return AmbientServer.IsConnected; }
        }

        /// <summary>
        /// Goes through the server's own AmbientUdpCom rather than the cached property and reads
        /// its Result; Update builds nothing until this is true.
        /// </summary>
        private bool IsAllElements
        {
            get { return AmbientServer.AmbientUdpCom.IsAllElements.Result; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Passes elements, progress callback and id to the base class and caches the server's UDP
        /// engine; _allAppObject starts empty and is only filled inside Update.
        /// </summary>
        public AmbientConfigurationUpdater(List<AppObject> newElements, progressReportDel progressReporter, long id, AmbientServer ambientServer) : base(newElements, progressReporter, id)
        {
            AmbientServer = ambientServer;
            AmbientUdpCom = ambientServer.AmbientUdpCom;
            _allAppObject = new List<AppObject>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true only when the server is connected, all elements are reported and the whole
        /// build completes without an exception; in every other case it returns false. Neither ref
        /// parameter is written here.
        /// </summary>
        public override bool Update(ref bool isActive, ref string message)
        {
            // Both conditions are checked before any work, so a disconnected or incomplete server
            // leaves NewElements and _allAppObject as they were.
            if (IsConnected && IsAllElements)
            {
                try
                {
                    // Drops objects from the previous build so that parent and group lookups only
                    // see objects of this build.
                    _allAppObject.Clear();
                    // Devices come first because the control, zone and audio builders attach their
                    // objects to something already in _allAppObject; with the registry still empty
                    // they would return empty lists.
                    List<AppObject> devices = GetAllDevices();
                    if (devices != null)
                    {
                        devices.AddRange(GetAllControlInputs());
                        devices.AddRange(GetAllControlOutputs());

                        devices.AddRange(GetAllZones());

                        devices.AddRange(GetAllVirtualInputs());
                        devices.AddRange(GetAllVirtualOuputs());

                        // Audio inputs come last; this builder also replaces the server's hidden
                        // audio list as a side effect.
                        devices.AddRange(GetAllAudioInputs());

                        // Sets each built object's connected state from the current server flag;
                        // inputs placed on the hidden audio list are not in devices and get no
                        // state.
                        foreach (AppObject item in devices)
                        {
                            Kernel.Instance.SetState(item, State.connected, IsConnected);
                        }
                        // Appends to the base list without clearing it first. If anything above
                        // throws, this line is not reached and NewElements keeps its earlier
                        // content.
                        NewElements.AddRange(devices);
                        // Called only after the whole build has succeeded.
                        AmbientServer.FailureDelete();
                        return true;
                    }
                }
                catch(Exception ex)
                {
                    // The exception is logged and swallowed, so the caller sees only a false
                    // result; _allAppObject may stay partly filled until the next accepted Update
                    // clears it.
                    LogsTools.AddLogToFile("AmbientConfigurationUpdater: " + ex.ToString());
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the device hierarchy in passes. A device whose id equals its parent id is a root
        /// placed under the server; any other device is placed under an already built object whose
        /// IdAmbient equals its parent id. Returns an empty list if any of the four frames is
        /// missing or the count is zero.
        /// </summary>
        private List<AppObject> GetAllDevices()
        {
            List<AppObject> devices = new List<AppObject>();
            DevicesCount devicesCount = AmbientUdpCom.ServerParameters.Find(x => x is DevicesCount) as DevicesCount;
            if (devicesCount != null && devicesCount.Count > 0)
            {
                DevicesNames devicesNames = AmbientUdpCom.ServerParameters.Find(x => x is DevicesNames) as DevicesNames;
                if (devicesNames != null)
                {
                    DevicesIds devicesIds = AmbientUdpCom.ServerParameters.Find(x => x is DevicesIds) as DevicesIds;
                    if (devicesIds != null)
                    {
                        DevicesParents devicesParents = AmbientUdpCom.ServerParameters.Find(x => x is DevicesParents) as DevicesParents;
                        if (devicesParents != null)
                        {
                            // Device count before the current pass, used to stop once a pass adds
                            // nothing.
                            int addedBefore;
                            // Passes repeat while devices are still missing and the last pass made
                            // progress. A child listed before its parent is therefore picked up
                            // later. Example: ids [3,1] with parents [1,1]. In pass 1, index 0 is
                            // skipped because the registry is empty, and index 1 adds root 1. In
                            // pass 2, index 0 finds device 1 and adds device 3. A device whose
                            // parent never appears stops the loop instead of spinning.
                            do
                            {
                                addedBefore = devices.Count;
                                // Index i pairs the names, ids and parents lists; the loop stops
                                // at the shortest list or at the reported count, so short frames
                                // drop their tail instead of throwing.
                                for (int i = 0; i < devicesCount.Count && i < devicesNames.Parameters.Count && i < devicesIds.Parameters.Count && i < devicesParents.Parameters.Count; i++)
                                {
                                    // A root is recognised by id == parent id; the check against
                                    // devices stops later passes from adding the same root again.
                                    if (devicesIds.Parameters[i] == devicesParents.Parameters[i] && !CheckInListID(devices, devicesIds.Parameters[i]))
                                    {
                                        AmbientDevice ambientDevice = new AmbientDevice(devicesNames.Parameters[i], AmbientServer.Id, devicesIds.Parameters[i], devicesParents.Parameters[i]);
                                        devices.Add(ambientDevice);
                                        if (!CheckInListID(_allAppObject, devicesIds.Parameters[i]))
                                        {
                                            _allAppObject.Add(ambientDevice);
                                        }
                                        // Skips the child search for an index that was just added
                                        // as a root.
                                        continue;
                                    }
                                    // Child branch, taken only for ids not yet built. Example: id
                                    // 2 with parent 1 finds device 1 in the registry and is added
                                    // under it.
                                    if (_allAppObject.Count > 0 && !CheckInListID(devices, devicesIds.Parameters[i]))
                                    {
                                        // Iterates over a copy because the body adds to
                                        // _allAppObject, which would break a live enumeration.
                                        // Objects added for earlier indexes are in the copy, so
                                        // with ids [1,2,3] and parents [1,1,2] all three devices
                                        // are built in one pass.
                                        foreach (AppObject item in _allAppObject.ToArray())
                                        {
                                            IAmbientElem ambientElement = item as IAmbientElem;
                                            if (ambientElement != null && devicesParents.Parameters[i] == ambientElement.IdAmbient)
                                            {
                                                // The new device's parent is the matched object's
                                                // Id, not the raw parent id from the frame; every
                                                // registry object with a matching IdAmbient gets its
                                                // own device.
                                                AmbientDevice ambientDevice = new AmbientDevice(devicesNames.Parameters[i], item.Id, devicesIds.Parameters[i], devicesParents.Parameters[i]);
                                                devices.Add(ambientDevice);
                                                _allAppObject.Add(ambientDevice);
                                            }
                                        }
                                    }
                                }
                            }
                            while (devices.Count < devicesCount.Count && devices.Count != addedBefore);
                        }
                    }
                }
            }

            return devices;
        }

        /// <summary>
        /// Builds control inputs under their parent objects, each parent getting one "Control
        /// Inputs" group that is created the first time an input needs it. Requires all four
        /// frames, a positive count and a non-empty registry; otherwise it returns an empty list.
        /// </summary>
        private List<AppObject> GetAllControlInputs()
        {
            List<AppObject> appObjects = new List<AppObject>();
            ControlInsCount controlInsCount = AmbientUdpCom.ServerParameters.Find(x => x is ControlInsCount) as ControlInsCount;
            if (controlInsCount != null && controlInsCount.Count > 0)
            {
                ControlInsNames controlInsNames = AmbientUdpCom.ServerParameters.Find(x => x is ControlInsNames) as ControlInsNames;
                if (controlInsNames != null)
                {
                    ControlInsIds controlInsIds = AmbientUdpCom.ServerParameters.Find(x => x is ControlInsIds) as ControlInsIds;
                    if (controlInsIds != null)
                    {
                        ControlInsParents controlInsParents = AmbientUdpCom.ServerParameters.Find(x => x is ControlInsParents) as ControlInsParents;
                        if (controlInsParents != null)
                        {
                            // Bounded by the shortest frame list, as in GetAllDevices.
                            for (int i = 0; i < controlInsCount.Count && i < controlInsNames.Parameters.Count && i < controlInsIds.Parameters.Count && i < controlInsParents.Parameters.Count; i++)
                            {
                                if (_allAppObject.Count > 0)
                                {
                                    // Iterates over a copy because groups and inputs are added
                                    // inside the loop. Each registry object whose IdAmbient equals
                                    // the input's parent id gets its own input.
                                    foreach (AppObject item in _allAppObject.ToArray())
                                    {
                                        IAmbientElem ambientElement = item as IAmbientElem;
                                        if (ambientElement != null && controlInsParents.Parameters[i] == ambientElement.IdAmbient)
                                        {
                                            // Finds this parent's input group by ParentId; a group
                                            // made for an earlier index is found here because it
                                            // was added to _allAppObject.
                                            AppObject insGroup = _allAppObject.Find(x =>
                                            {
                                                AmbientInputElemGroup amb = x as AmbientInputElemGroup;
                                                return amb != null && amb.ParentId == item.Id;
                                            });
                                            if (insGroup != null)
                                            {
                                                // The position i within the frames is passed along
                                                // with the ambient id and parent id.
                                                AmbientInput ambientInput = new AmbientInput(controlInsNames.Parameters[i], i, insGroup.Id, controlInsIds.Parameters[i], controlInsParents.Parameters[i]);
                                                appObjects.Add(ambientInput);
                                                _allAppObject.Add(ambientInput);
                                            }
                                            else//нет подгруппы
                                            {
                                                // Example: two inputs with parent id 5. The first
                                                // creates the group and its input; the second finds
                                                // that group and only adds an input.
                                                AmbientInputElemGroup insesGroup = new AmbientInputElemGroup(Translation.dictionary.Instance["Control Inputs"], item.Id);
                                                appObjects.Add(insesGroup);
                                                _allAppObject.Add(insesGroup);
                                                AmbientInput ambientInput = new AmbientInput(controlInsNames.Parameters[i], i, insesGroup.Id, controlInsIds.Parameters[i], controlInsParents.Parameters[i]);
                                                appObjects.Add(ambientInput);
                                                _allAppObject.Add(ambientInput);
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return appObjects;
        }

        /// <summary>
        /// Same scheme as GetAllControlInputs applied to the output frames, with one "Control
        /// Outputs" group per parent; the locals named controlIns* here hold the output frames.
        /// </summary>
        private List<AppObject> GetAllControlOutputs()
        {
            List<AppObject> appObjects = new List<AppObject>();
            ControlOutsCount controlOutsCount = AmbientUdpCom.ServerParameters.Find(x => x is ControlOutsCount) as ControlOutsCount;
            if (controlOutsCount != null && controlOutsCount.Count > 0)
            {
                ControlOutsNames controlInsNames = AmbientUdpCom.ServerParameters.Find(x => x is ControlOutsNames) as ControlOutsNames;
                if (controlInsNames != null)
                {
                    ControlOutsIds controlInsIds = AmbientUdpCom.ServerParameters.Find(x => x is ControlOutsIds) as ControlOutsIds;
                    if (controlInsIds != null)
                    {
                        ControlOutsParents controlInsParents = AmbientUdpCom.ServerParameters.Find(x => x is ControlOutsParents) as ControlOutsParents;
                        if (controlInsParents != null)
                        {
                            // Bounded by the shortest of the count and the three output lists.
                            for (int i = 0; i < controlOutsCount.Count && i < controlInsNames.Parameters.Count && i < controlInsIds.Parameters.Count && i < controlInsParents.Parameters.Count; i++)
                            {
                                if (_allAppObject.Count > 0)
                                {
                                    // Copy for the same reason as in the inputs builder; the body
                                    // adds groups and outputs to the registry.
                                    foreach (AppObject item in _allAppObject.ToArray())
                                    {
                                        IAmbientElem ambientElement = item as IAmbientElem;
                                        if (ambientElement != null && controlInsParents.Parameters[i] == ambientElement.IdAmbient)
                                        {
                                            // Reuses a parent's output group if this build already
                                            // made one.
                                            AppObject outsGroup = _allAppObject.Find(x =>
                                            {
                                                AmbientOutputElemGroup amb = x as AmbientOutputElemGroup;
                                                return amb != null && amb.ParentId == item.Id;
                                            });
                                            if (outsGroup != null)
                                            {
                                                AmbientOutput ambientInput = new AmbientOutput(controlInsNames.Parameters[i], i, outsGroup.Id, controlInsIds.Parameters[i], controlInsParents.Parameters[i]);
                                                appObjects.Add(ambientInput);
                                                _allAppObject.Add(ambientInput);
                                            }
                                            else//нет подгруппы
                                            {
                                                // First output for this parent: the group is added
                                                // to the registry before the output, so the next
                                                // output with the same parent finds it.
                                                AmbientOutputElemGroup insesGroup = new AmbientOutputElemGroup(Translation.dictionary.Instance["Control Outputs"], item.Id);
                                                appObjects.Add(insesGroup);
                                                _allAppObject.Add(insesGroup);
                                                AmbientOutput ambientInput = new AmbientOutput(controlInsNames.Parameters[i], i, insesGroup.Id, controlInsIds.Parameters[i], controlInsParents.Parameters[i]);
                                                appObjects.Add(ambientInput);
                                                _allAppObject.Add(ambientInput);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return appObjects;
        }

        /// <summary>
        /// Same scheme for zones, with one "Zones" group per parent; unlike inputs and outputs,
        /// zones are built without the index i.
        /// </summary>
        private List<AppObject> GetAllZones()
        {
            List<AppObject> appObjects = new List<AppObject>();
            ZonesCount zonesCount = AmbientUdpCom.ServerParameters.Find(x => x is ZonesCount) as ZonesCount;
            if (zonesCount != null && zonesCount.Count > 0)
            {
                ZonesNames zonesNames = AmbientUdpCom.ServerParameters.Find(x => x is ZonesNames) as ZonesNames;
                if (zonesNames != null)
                {
                    ZonesIds zonesIds = AmbientUdpCom.ServerParameters.Find(x => x is ZonesIds) as ZonesIds;
                    if (zonesIds != null)
                    {
                        ZonesParents zonesParents = AmbientUdpCom.ServerParameters.Find(x => x is ZonesParents) as ZonesParents;
                        if (zonesParents != null)
                        {
                            // Bounded by the shortest of the count and the three zone lists.
                            for (int i = 0; i < zonesCount.Count && i < zonesNames.Parameters.Count && i < zonesIds.Parameters.Count && i < zonesParents.Parameters.Count; i++)
                            {
                                if (_allAppObject.Count > 0)
                                {
                                    // Copy, as the body adds zone groups and zones to the
                                    // registry.
                                    foreach (AppObject item in _allAppObject.ToArray())
                                    {
                                        IAmbientElem ambientElement = item as IAmbientElem;
                                        if (ambientElement != null && zonesParents.Parameters[i] == ambientElement.IdAmbient)
                                        {
                                            // Looks up an existing zones group whose ParentId is
                                            // the matched object's Id.
                                            AppObject zonesGroup = _allAppObject.Find(x =>
                                            {
                                                AmbientZonesElemGroup amb = x as AmbientZonesElemGroup;
                                                return amb != null && amb.ParentId == item.Id;
                                            });
                                            if (zonesGroup != null)
                                            {
                                                AmbientZone ambientInput = new AmbientZone(zonesNames.Parameters[i], zonesGroup.Id, zonesIds.Parameters[i], zonesParents.Parameters[i]);
                                                appObjects.Add(ambientInput);
                                                _allAppObject.Add(ambientInput);
                                            }
                                            else//нет подгруппы
                                            {
                                                // No group yet for this parent: create it, register
                                                // it, then add the zone under it.
                                                AmbientZonesElemGroup insesGroup = new AmbientZonesElemGroup(Translation.dictionary.Instance["Zones"], item.Id);
                                                appObjects.Add(insesGroup);
                                                _allAppObject.Add(insesGroup);
                                                AmbientZone ambientInput = new AmbientZone(zonesNames.Parameters[i], insesGroup.Id, zonesIds.Parameters[i], zonesParents.Parameters[i]);
                                                appObjects.Add(ambientInput);
                                                _allAppObject.Add(ambientInput);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return appObjects;
        }

        /// <summary>
        /// Virtual inputs have no parents frame, so all of them go into one group placed directly
        /// under the server. The group is created once the count is positive and both the names and
        /// ids frames exist, even if the lists turn out shorter than the count.
        /// </summary>
        private List<AppObject> GetAllVirtualInputs()
        {
            List<AppObject> appObjects = new List<AppObject>();
            VirtualInsCount virtualInsCount = AmbientUdpCom.ServerParameters.Find(x => x is VirtualInsCount) as VirtualInsCount;
            if (virtualInsCount != null && virtualInsCount.Count > 0)
            {
                VirtualInsNames virtualInsNames = AmbientUdpCom.ServerParameters.Find(x => x is VirtualInsNames) as VirtualInsNames;
                if (virtualInsNames != null)
                {
                    VirtualInsIds virtualInsIds = AmbientUdpCom.ServerParameters.Find(x => x is VirtualInsIds) as VirtualInsIds;
                    if (virtualInsIds != null)
                    {
                        List<string> vNames = virtualInsNames.Parameters;
                        List<uint> vIds = virtualInsIds.Parameters;
                        // The group is added to both lists before its members, so it precedes them
                        // in NewElements.
                        AmbientVirtualInputElemGroup vInsGroup = new AmbientVirtualInputElemGroup(Translation.dictionary.Instance["Virtual Inputs"], AmbientServer.Id);
                        appObjects.Add(vInsGroup);
                        _allAppObject.Add(vInsGroup);
                        // Example: count 3 with only two names gives the group plus two inputs
                        // with indexes 0 and 1.
                        for (int i = 0; i < virtualInsCount.Count && i < vNames.Count && i < vIds.Count; i++)
                        {
                            // The argument order differs from the control inputs: group id first,
                            // then the index, then the ambient id.
                            AmbientVirtualInput ambientInput = new AmbientVirtualInput(vNames[i], vInsGroup.Id, i, vIds[i]);
                            appObjects.Add(ambientInput);
                            _allAppObject.Add(ambientInput);
                        }
                    }
                }
            }

            return appObjects;
        }

        /// <summary>
        /// Same as GetAllVirtualInputs for virtual outputs: one group under the server, then one
        /// output per index up to the shortest list.
        /// </summary>
        private List<AppObject> GetAllVirtualOuputs()
        {
            List<AppObject> appObjects = new List<AppObject>();
            VirtualOutsCount virtualOutsCount = AmbientUdpCom.ServerParameters.Find(x => x is VirtualOutsCount) as VirtualOutsCount;
            if (virtualOutsCount != null && virtualOutsCount.Count > 0)
            {
                VirtualOutsNames virtualOutsNames = AmbientUdpCom.ServerParameters.Find(x => x is VirtualOutsNames) as VirtualOutsNames;
                if (virtualOutsNames != null)
                {
                    VirtualOutsIds virtualOutsIds = AmbientUdpCom.ServerParameters.Find(x => x is VirtualOutsIds) as VirtualOutsIds;
                    if (virtualOutsIds != null)
                    {
                        // Created before the loop, so the group exists whenever this point is
                        // reached, even with zero members.
                        AmbientVirtualOutputElemGroup vInsGroup = new AmbientVirtualOutputElemGroup(Translation.dictionary.Instance["Virtual Outputs"], AmbientServer.Id);
                        appObjects.Add(vInsGroup);
                        _allAppObject.Add(vInsGroup);
                        // Bounded by the count and both frame lists.
                        for (int i = 0; i < virtualOutsCount.Count && i < virtualOutsNames.Parameters.Count && i < virtualOutsIds.Parameters.Count; i++)
                        {
                            AmbientVirtualOutput ambientInput = new AmbientVirtualOutput(virtualOutsNames.Parameters[i], vInsGroup.Id, i, virtualOutsIds.Parameters[i]);
                            appObjects.Add(ambientInput);
                            _allAppObject.Add(ambientInput);
                        }
                    }
                }
            }

            return appObjects;
        }

        /// <summary>
        /// Builds audio inputs under their parent objects and uses the AudioType frame for each
        /// index to decide whether the input goes into the tree (type 1) or onto the server's
        /// hidden list.
        /// </summary>
        private List<AppObject> GetAllAudioInputs()
        {
            List<AppObject> appObjects = new List<AppObject>();
            // All AudioType frames are gathered up front; one is expected per audio input.
            List<AmbientBuilidFrame> audioTypes = AmbientUdpCom.ServerParameters.FindAll(x => x is AudioType);
            AudioInsCount audioInsCount = AmbientUdpCom.ServerParameters.Find(x => x is AudioInsCount) as AudioInsCount;
            if (audioInsCount != null && audioInsCount.Count > 0)
            {
                AudioInsNames audioInsNames = AmbientUdpCom.ServerParameters.Find(x => x is AudioInsNames) as AudioInsNames;
                if (audioInsNames != null)
                {
                    AudioInsIds audioInsIds = AmbientUdpCom.ServerParameters.Find(x => x is AudioInsIds) as AudioInsIds;
                    if (audioInsIds != null)
                    {
                        AudioInsParents audioInsParents = AmbientUdpCom.ServerParameters.Find(x => x is AudioInsParents) as AudioInsParents;
                        if (audioInsParents != null)
                        {
                            // Nothing is built unless there is exactly one AudioType frame per
                            // reported audio input.
                            if (audioTypes.Count == audioInsCount.Count)
                            {
                                if (_allAppObject.Count > 0)
                                {
                                    // The server is fetched from the AppObjects registry by id and
                                    // its hidden list is replaced, so hidden inputs from an
                                    // earlier build are dropped even when no input in this build
                                    // is hidden.
                                    AmbientServer ambientServer = AppObjects.Instance.GetAppObjectById(AmbientServer.Id) as AmbientServer;
                                    ambientServer.AudioInputsHidens = new System.Collections.Generic.List<AmbientAudioInputsHiden>();
                                    for (int i = 0; i < audioInsCount.Count && i < audioInsNames.Parameters.Count && i < audioInsIds.Parameters.Count && i < audioInsParents.Parameters.Count; i++)
                                    {
                                        foreach (AppObject dev in _allAppObject.ToArray())
                                        {
                                            IAmbientElem ambientElement = dev as IAmbientElem;
                                            if (ambientElement != null && audioInsParents.Parameters[i] == ambientElement.IdAmbient)
                                            {
                                                // AudioType frames are indexed from 1: i = 0 matches
                                                // IndexElem 1, and i = 2 matches IndexElem 3.
                                                AudioType audioType = (AudioType)audioTypes.Find(x =>
                                                {
                                                    AudioType aType = x as AudioType;
                                                    return aType != null && aType.IndexElem == i + 1;
                                                });
                                                // Finds the parent's audio group made earlier in
                                                // this build, if any.
                                                AppObject audiosGroup = _allAppObject.Find(x =>
                                                {
                                                    AmbientAudioInputsElemGroup amb = x as AmbientAudioInputsElemGroup;
                                                    return amb != null && amb.ParentId == dev.Id;
                                                });
                                                // Visible inputs go into the group. Any other type
                                                // goes only to the hidden list, which is neither
                                                // returned nor added to _allAppObject, so hidden
                                                // inputs get no connected state and never reach
                                                // NewElements.
                                                if (audiosGroup != null && audioType != null)
                                                {
                                                    if (audioType.Type == 1)//Audio input
                                                    {
                                                        AmbientAudioInput ambientInput = new AmbientAudioInput(audioInsNames.Parameters[i], audiosGroup.Id, audioInsIds.Parameters[i], audioInsParents.Parameters[i]);
                                                        appObjects.Add(ambientInput);
                                                        _allAppObject.Add(ambientInput);
                                                    }
                                                    else//Hiden
                                                    {
                                                        if (ambientServer != null)
                                                        {
                                                            AmbientAudioInputsHiden ambientInput = new AmbientAudioInputsHiden(audioInsNames.Parameters[i], audioInsIds.Parameters[i], audioInsParents.Parameters[i]);
                                                            ambientServer.AudioInputsHidens.Add(ambientInput);
                                                        }
                                                    }
                                                }
                                                else//нет подгруппы
                                                {
                                                    // With no group yet, a group is created only for a
                                                    // visible input, so a hidden input never leaves an
                                                    // empty group behind. With no matching AudioType,
                                                    // the index is skipped.
                                                    if (audioType != null)
                                                    {
                                                        if (audioType.Type == 1)//Audio input
                                                        {
                                                            AmbientAudioInputsElemGroup insesGroup = new AmbientAudioInputsElemGroup(Translation.dictionary.Instance["Audio inputs"], dev.Id);
                                                            appObjects.Add(insesGroup);
                                                            _allAppObject.Add(insesGroup);
                                                            AmbientAudioInput ambientInput = new AmbientAudioInput(audioInsNames.Parameters[i], insesGroup.Id, audioInsIds.Parameters[i], audioInsParents.Parameters[i]);
                                                            appObjects.Add(ambientInput);
                                                            _allAppObject.Add(ambientInput);
                                                        }
                                                        else//Hiden
                                                        {
                                                            if (ambientServer != null)
                                                            {
                                                                AmbientAudioInputsHiden ambientInput = new AmbientAudioInputsHiden(audioInsNames.Parameters[i], audioInsIds.Parameters[i], audioInsParents.Parameters[i]);
                                                                ambientServer.AudioInputsHidens.Add(ambientInput);
                                                            }
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return appObjects;
        }

        /// <summary>
        /// Linear search used by GetAllDevices to tell whether an ambient id is already built.
        /// Objects that are not IAmbientElem are ignored and an empty list returns false. Each call
        /// is O(n), so one device pass costs roughly the device count times the list size.
        /// </summary>
        private bool CheckInListID(List<AppObject> list, uint ids)
        {
            foreach (AppObject item in list)
            {
                IAmbientElem ambientElement = item as IAmbientElem;
                if (ambientElement != null)
                {
                    if (ids == ambientElement.IdAmbient)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

    }
}
