/*
 * Reads the full device list from a connected Bellarel central and turns each device node into a
 * typed device object. Each device is appended, followed by one sensor per zone or input and one
 * output per control, to the NewElements list held by the base updater. Update is the only public
 * entry point. It picks a device family from the node's flags, and a private factory for that
 * family maps the node's Type to a model class, falling back to the family's base class. The
 * Crossfire classes further down give some models their own PossibleDiagnostics lists, which are
 * rebuilt on every read.
 */
using Bellarel;
using Bellarel.Common;
using Bellarel.Common.Nodes;
using Bellarel.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    public class BellarelConfigurationUpdater : DeviceConfigurationUpdater
    {
        /// <summary>
        /// Central connection that Update reads from; when it is null, Update returns false before
        /// doing anything else.
        /// </summary>
        private BellarelCentral? Bellarel;
        /// <summary>
        /// The element list, progress reporter and id go to the base updater; the central reference
        /// is stored without being checked.
        /// </summary>
        public BellarelConfigurationUpdater(List<AppObject> newElements, progressReportDel progressReporter, long id, BellarelCentral? bellarel) : base(newElements, progressReporter, id)
        {
            Bellarel = bellarel;
        }

        
        /// <summary>
        /// Picks the Crossfire model class from n.Type, so a PLC420 node becomes a
        /// BellarelCrossfirePLC420Device and an InteliFieldL2 node becomes a
        /// BellarelCrossfireInteliFlexDevice. A type not listed here, or a null Type (a nullable
        /// enum never equals a value), falls through to plain BellarelCrossfireDevice.
        /// </summary>
        private BellarelCrossfireDevice AddCrossfireDevice(BellarelDeviceNode n)
        {
            // The default value is never returned, because every branch below assigns a new
            // object.
            var d = default(BellarelCrossfireDevice);

            if (n.Type == BellarelDeviceType.InteliField)
                d = new BellarelCrossfireInteliFieldDevice(DeviceId, n);
            else if (n.Type == BellarelDeviceType.InteliFieldL2)
                d = new BellarelCrossfireInteliFlexDevice(DeviceId, n);
            else if (n.Type == BellarelDeviceType.MPS4100)
                d = new BellarelCrossfireMPS4100Device(DeviceId, n);
            else if (n.Type == BellarelDeviceType.PLC410)
                d = new BellarelCrossfirePLC410Device(DeviceId, n);
            else if (n.Type == BellarelDeviceType.PLC420)
                d = new BellarelCrossfirePLC420Device(DeviceId, n);
            else if (n.Type == BellarelDeviceType.PLC430)
                d = new BellarelCrossfirePLC430Device(DeviceId, n);
            else
                d = new BellarelCrossfireDevice(DeviceId, n);

            return d;
        }

        /// <summary>
        /// Maps Sennet node types to their model classes, for example SennetIntelligentFlexSUT to
        /// BellarelSennetIntelliFlexDevice. Any other type, including null, gets the generic
        /// BellarelSennetDevice.
        /// </summary>
        private BellarelSennetDevice AddSennetDevice(BellarelDeviceNode n)
        {
            var d = default(BellarelSennetDevice);

            if (n.Type == BellarelDeviceType.SennetLTU)
                d = new BellarelSennetLTUDevice(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SennetNetworkController)
                d = new BellarelSennetNetworkControllerDevice(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SennetPerimitraxSM)
                d = new BellarelSennetPerimitraxSMDevice(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SennetIntelligentFlexSUT)
                d = new BellarelSennetIntelliFlexDevice(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SennetTU)
                d = new BellarelSennetTUDevice(DeviceId, n);
            else
                d = new BellarelSennetDevice(DeviceId, n);

            return d;
        }

        /// <summary>
        /// The return type is nullable, but every branch constructs an object, so the result is
        /// never null. SilverCX maps to BellarelSilver161160; types not in the chain get
        /// BellarelSilverDevice.
        /// </summary>
        private BellarelSilverDevice? AddSilverDevice(BellarelDeviceNode n)
        {
            var d = default(BellarelSilverDevice);

            if (n.Type == BellarelDeviceType.SilverCX)
                d = new BellarelSilver161160(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverAlarmLogicEngine)
                d = new BellarelSilverAlarmLogicEngine(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverAudioMUX)
                d = new BellarelSilverAudioMUX(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverBR100RX)
                d = new BellarelSilverBR100RXDevice(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverBR100TX)
                d = new BellarelSilverBR100TXDevice(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverFlexPS)
                d = new BellarelSilverFlexPS(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverFlexZone20)
                d = new BellarelSilverFlexZone20(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverFlexZone4)
                d = new BellarelSilverFlexZone4(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverFlexZone60)
                d = new BellarelSilverFlexZone60(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverFFP400)
                d = new BellarelSilverFFP400(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverLM1000)
                d = new BellarelSilverLM1000(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverFlexPSSC)
                d = new BellarelSilverFlexPSSC(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverMPS4100)
                d = new BellarelSilverMPS4100(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverNIU)
                d = new BellarelSilverNIUDevice(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverOmniTrax)
                d = new BellarelSilverOmniTrax(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverOmniTraxLT)
                d = new BellarelSilverOmniTraxLT(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverRBOX510)
                d = new BellarelSilverRBOX510(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverTFDIDS)
                d = new BellarelSilverTFDIDSDevice(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverUltraLink)
                d = new BellarelSilverUltraLink(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverUltraWave)
                d = new BellarelSilverUltraWave(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverXField)
                d = new BellarelSilverXField(DeviceId, n);
            else if (n.Type == BellarelDeviceType.SilverXFieldLT)
                d = new BellarelSilverXFieldLT(DeviceId, n);
            else
                d = new BellarelSilverDevice(DeviceId, n);

            return d;
        }

        /// <summary>
        /// MX5000, MX7000 and MXZN get their own classes; any other MX type becomes
        /// BellarelMXDevice.
        /// </summary>
        private BellarelMXDevice? AddMXDevice(BellarelDeviceNode n)
        {
            var d = default(BellarelMXDevice);

            if (n.Type == BellarelDeviceType.MX5000)
                d = new BellarelMX5000Device(DeviceId, n);
            else if (n.Type == BellarelDeviceType.MX7000)
                d = new BellarelMX7000Device(DeviceId, n);
            else if (n.Type == BellarelDeviceType.MXZN)
                d = new BellarelMXZNDevice(DeviceId, n);
            else
                d = new BellarelMXDevice(DeviceId, n);

            return d;
        }

        /// <summary>
        /// Only the VOE type gets the IPCC class; every other voice node becomes a plain
        /// BellarelVOEDevice.
        /// </summary>
        private BellarelVOEDevice? AddVoiceDevice(BellarelDeviceNode n)
        {
            var d = default(BellarelVOEDevice);

            if (n.Type == BellarelDeviceType.VOE)
                d = new BellarelVOEIPCCDevice(DeviceId, n);
            else
                d = new BellarelVOEDevice(DeviceId, n);

            return d;
        }

        /// <summary>
        /// SentraxLTM and SentraxCM have dedicated classes; the rest fall back to
        /// BellarelSentraxDevice.
        /// </summary>
        private BellarelSentraxDevice? AddSentraxDevice(BellarelDeviceNode n)
        {
            var d = default(BellarelSentraxDevice);

            if (n.Type == BellarelDeviceType.SentraxLTM)
                d = new BellarelSentraxLTMDevice(DeviceId, n);
            else if(n.Type == BellarelDeviceType.SentraxCM)
                d = new BellarelSentraxCMDevice(DeviceId, n);
            else
                d = new BellarelSentraxDevice(DeviceId, n);

            return d;
        }

        /// <summary>
        /// Five CCC model types map to their own classes; any other CCC node, or one with a null
        /// Type, becomes BellarelCCCDevice.
        /// </summary>
        private BellarelCCCDevice? AddCCCDevice(BellarelDeviceNode n)
        {
            var d = default(BellarelCCCDevice);

            if (n.Type == BellarelDeviceType.CCCFOST)
                d = new BellarelCCCFostDevice(DeviceId, n);
            else if(n.Type == BellarelDeviceType.CCCGPRU)
                d = new BellarelCCCGPRUDevice(DeviceId, n);
            else if(n.Type == BellarelDeviceType.CCCSPRU)
                d = new BellarelCCCSPRUDevice(DeviceId, n);
            else if(n.Type == BellarelDeviceType.CCCVPRU)
                d = new BellarelCCCVPRUDevice(DeviceId, n);
            else if(n.Type == BellarelDeviceType.CCCYAEL)
                d = new BellarelCCCYAELDevice(DeviceId, n);
            else
                d = new BellarelCCCDevice(DeviceId, n);

            return d;
        }

        /// <summary>
        /// Separates RSU and SU Fiber Patrol units; other types use the base Fiber Patrol class.
        /// </summary>
        private BellarelFiberPatrolDevice? AddFiberPatrolDevice(BellarelDeviceNode n)
        {
            var d = default(BellarelFiberPatrolDevice);

            if (n.Type == BellarelDeviceType.FiberPatrolRSU)
                d = new BellarelFiberPatrolRSU(DeviceId, n);
            else if (n.Type == BellarelDeviceType.FiberPatrolSU)
                d = new BellarelFiberPatrolSU(DeviceId, n);
            else
                d = new BellarelFiberPatrolDevice(DeviceId, n);

            return d;
        }

        /// <summary>
        /// The three Krypton SU variants each map to their own class; anything else becomes
        /// BellarelKryptonDevice.
        /// </summary>
        private BellarelKryptonDevice? AddKryptonDevice(BellarelDeviceNode n)
        {
            var d = default(BellarelKryptonDevice);

            if (n.Type == BellarelDeviceType.KryptonSU)
                d = new BellarelKryptonSUDevice(DeviceId, n);
            else if (n.Type == BellarelDeviceType.KryptonSUG1)
                d = new BellarelKryptonSUG1Device(DeviceId, n);
            else if (n.Type == BellarelDeviceType.KryptonSUG2)
                d = new BellarelKryptonSUG2Device(DeviceId, n);
            else
                d = new BellarelKryptonDevice(DeviceId, n);

            return d;
        }

        /// <summary>
        /// Starcom has no model split, so every Starcom node becomes the same class whatever its
        /// Type.
        /// </summary>
        private BellarelStarcomDevice? AddStarcomDevice(BellarelDeviceNode n)
        {
            var d = new BellarelStarcomDevice(DeviceId, n);

            return d;
        }


        /// <summary>
        /// Returns true after all nodes are processed, or when the central reports no elements.
        /// Returns false when there is no central, it is not connected, the query result is missing
        /// or false, or an exception occurs. The isActive and message arguments are neither read
        /// nor written here.
        /// </summary>
        public override bool Update(ref bool isActive, ref string message)
        {
            // With no central there is nothing to query; returning false avoids a null dereference
            // below.
            if (Bellarel == null)
                return false;

            try
            {
                // A disconnected central goes to the else branch and returns false without
                // querying.
                if (Bellarel.IsConnected)
                {
                    var elm = new List<BellarelDeviceNode>();
                    // The call fills elm through its out argument; the returned object only
                    // carries the outcome, so elm is read only after the result checks below pass.
                    var ret = Bellarel.bellarelClient.GetAllElements(out elm);

                    // A missing result object means the query outcome is unknown, so it is treated
                    // as failure.
                    if (ret == null)
                        return false;

                    // Result is a nullable bool: null and false both count as failure, and only
                    // true lets the list be read.
                    if (ret.Result == null)
                        return false;

                    if (ret.Result == false) 
                        return false;

                    // An empty device list is a successful update that adds nothing.
                    if (elm.Count <= 0) 
                        return true;
                    
                    foreach (var n in elm)
                    {
                        // Nodes without an address are skipped whole, because each sensor and
                        // output built below needs DeviceAddress.Value.
                        if (n.DeviceAddress == null)
                            continue;

                        BellarelDevice? d = null;

                        // The family flags are tested in this fixed order and the first true one
                        // wins. A node flagged as both CCC and Silver is therefore built by
                        // AddCCCDevice and never reaches the Silver branch.
                        if (n.IsCCCDevice)
                        {
                            d = AddCCCDevice(n);
                            
                        }
                        else if (n.IsCrossfireDevice)
                        {
                            d = AddCrossfireDevice(n);
                        }
                        else if (n.IsFiberPetrolDevice)
                        {
                            d = AddFiberPatrolDevice(n);
                        }
                        else if (n.IsKryptonDevice)
                        {
                            d = AddKryptonDevice(n);
                        }
                        else if (n.IsMXDevice)
                        {
                            d = AddMXDevice(n);
                        }
                        else if (n.IsSennetDevice)
                        {
                            d = AddSennetDevice(n);
                        }
                        else if (n.IsSentraxDevice)
                        {
                            d = AddSentraxDevice(n);
                        }
                        else if (n.IsSilverDevice)
                        {
                            d = AddSilverDevice(n);
                        }
                        else if (n.IsStarcomDevice)
                        {
                            d = AddStarcomDevice(n);
                        }
                        else if (n.IsVoiceDevice)
                        {
                            d = AddVoiceDevice(n);
                        }
                        else
                        {
                            // Nodes matching no family flag still get a generic device, so their
                            // zones and outputs are listed too.
                            d = new BellarelDevice(DeviceId, n);
                        }

                        // The device is appended before its children, so in NewElements every
                        // device comes before the sensors and outputs that refer to it through
                        // d.Id.
                        NewElements.Add(d);

                        // One sensor per zone or input, linked to the device by d.Id, numbered by
                        // z.Nb and carrying the node's address.
                        foreach (var z in n.ZonesOrInputs)
                        {
                            var st = new BellarelSensor(z.Name, d.Id, z.Nb, n.DeviceAddress.Value);
                            foreach (var r in z.Ranges)
                            {

                                // The side value is stored as an int; point, start and end are
                                // passed through unchanged.
                                var str = new BellarelSensorRangeInfo(r.Point, (int)r.Side, r.Start, r.End);

                                st.RangesInfo.Add(str);
                            }

                            foreach (var p in z.Positions)
                            {
                                // The constructor takes altitude first, then longitude, then
                                // latitude, an order that differs from the usual
                                // latitude-longitude pairing.
                                var id = new BellarelSensorPositionInfo(p.Altitude, p.Longitude, p.Latitude);

                                st.Positions.Add(id);
                            }
                            // If n.Type is null, .Value throws InvalidOperationException, which
                            // the catch below turns into a false result. Anything appended before
                            // the throw, including this node's device, stays in NewElements.
                            st.ParentDeviceType = n.Type.Value;
                            NewElements.Add(st);
                        }

                        // One output per control or output, linked to its device and address in
                        // the same way as the sensors.
                        foreach (var o in n.ControlsAndOutputs)
                        {
                            var out1 = new BellarelOutput(o.Name, d.Id, o.Nb, n.DeviceAddress.Value);
                            out1.ParentDeviceType = n.Type.Value;
                            NewElements.Add(out1);
                        }
                    }
                    
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // Logs the exception and reports failure. Elements appended before the exception
                // are not removed from NewElements.
                Bellarel.Logger.Error("BellarelConfigurationUpdater Error: ", new BellarelExceptionEventArgs(e));
                return false;
            }
        }
    }

    /// <summary>
    /// Base class for every Crossfire model. The parameterless constructor is what XmlSerializer
    /// needs to rebuild the object. The node-based constructor sets NetworkType after the base
    /// constructor has run, so Crossfire overrides whatever the base assigned.
    /// </summary>
    [Serializable]
    public class BellarelCrossfireDevice : BellarelDevice
    {
        public BellarelCrossfireDevice() : base()
        {
        }

        public BellarelCrossfireDevice(long parentId, BellarelDeviceNode n) : base(parentId, n)
        {
            NetworkType = BellarelNetworkType.Crossfire;
        }
    }

    /// <summary>
    /// PLC410 Crossfire device; it only differs from its base through the extra diagnostics below.
    /// </summary>
    [Serializable]
    public class BellarelCrossfirePLC410Device : BellarelCrossfireDevice
    {
        public BellarelCrossfirePLC410Device() : base()
        {
            
        }

        public BellarelCrossfirePLC410Device(long parentId, BellarelDeviceNode n) : base(parentId, n)
        {

        }

        /// <summary>
        /// XmlIgnore keeps this computed list out of serialized XML, so it is rebuilt from code on
        /// every read instead of restored from a file.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Six model-specific entries come first and the inherited entries follow. Each get
                // builds a new list, so changing the returned list does not affect later reads.
                var l = new List<PossibleDamageElement>()
                {
                    new PossibleDamageElement(BellarelTrouble.SmartModuleClip, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.SensorCable, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.DeviceIsNotConnected, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.FromBus, BellarelDescriptionEnum.AnotherDevideInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.InputPair, BellarelDescriptionEnum.AnotherDevideInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.OutputNonCritical,BellarelDescriptionEnum.AnotherDevideInCrossfireDescription)
                };
                l.AddRange(base.PossibleDiagnostics);
                return l;
            }
        }
    }

    /// <summary>
    /// PLC420 Crossfire device, whose diagnostics match the PLC410 list entry for entry.
    /// </summary>
    [Serializable]
    public class BellarelCrossfirePLC420Device : BellarelCrossfireDevice
    {
        public BellarelCrossfirePLC420Device() : base()
        {

        }

        public BellarelCrossfirePLC420Device(long parentId, BellarelDeviceNode n) : base(parentId, n)
        {

        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Same six entries and order as the PLC410 list, followed by the inherited
                // entries.
                var l = new List<PossibleDamageElement>()
                {
                    new PossibleDamageElement(BellarelTrouble.SmartModuleClip, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.SensorCable, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.DeviceIsNotConnected, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.FromBus, BellarelDescriptionEnum.AnotherDevideInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.InputPair, BellarelDescriptionEnum.AnotherDevideInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.OutputNonCritical,BellarelDescriptionEnum.AnotherDevideInCrossfireDescription)
                };
                l.AddRange(base.PossibleDiagnostics);
                return l;
            }
        }
    }

    /// <summary>
    /// PLC430 Crossfire device with the same diagnostics as PLC410 and PLC420.
    /// </summary>
    [Serializable]
    public class BellarelCrossfirePLC430Device : BellarelCrossfireDevice
    {
        public BellarelCrossfirePLC430Device() : base()
        {

        }

        public BellarelCrossfirePLC430Device(long parentId, BellarelDeviceNode n) : base(parentId, n)
        {

        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Six local entries, then the base entries; a new list is built on each get.
                var l = new List<PossibleDamageElement>()
                {
                    new PossibleDamageElement(BellarelTrouble.SmartModuleClip, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.SensorCable, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.DeviceIsNotConnected, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.FromBus, BellarelDescriptionEnum.AnotherDevideInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.InputPair, BellarelDescriptionEnum.AnotherDevideInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.OutputNonCritical,BellarelDescriptionEnum.AnotherDevideInCrossfireDescription)
                };
                l.AddRange(base.PossibleDiagnostics);
                return l;
            }
        }
    }

    /// <summary>
    /// Crossfire MPS4100 device, which uses the same diagnostic set as the PLC models.
    /// </summary>
    [Serializable]
    public class BellarelCrossfireMPS4100Device : BellarelCrossfireDevice
    {
        public BellarelCrossfireMPS4100Device() : base()
        {

        }

        public BellarelCrossfireMPS4100Device(long parentId, BellarelDeviceNode n) : base(parentId, n)
        {

        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // The same six entries as the PLC classes, with the base list appended after them.
                var l = new List<PossibleDamageElement>()
                {
                    new PossibleDamageElement(BellarelTrouble.SmartModuleClip, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.SensorCable, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.DeviceIsNotConnected, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.FromBus, BellarelDescriptionEnum.AnotherDevideInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.InputPair, BellarelDescriptionEnum.AnotherDevideInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.OutputNonCritical,BellarelDescriptionEnum.AnotherDevideInCrossfireDescription)
                };
                l.AddRange(base.PossibleDiagnostics);
                return l;
            }
        }
    }

    /// <summary>
    /// Crossfire class used for both InteliFieldL2 nodes and any node typed as InteliFlex.
    /// </summary>
    [Serializable]
    public class BellarelCrossfireInteliFlexDevice : BellarelCrossfireDevice
    {
        public BellarelCrossfireInteliFlexDevice() : base()
        {

        }

        public BellarelCrossfireInteliFlexDevice(long parentId, BellarelDeviceNode n) : base(parentId, n)
        {

        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Starts with two clip-level entries, GeneralFailure shown Once and
                // SidePowerFailureElectronicsLost shown ON_OFF, then the six shared controller
                // entries: eight local entries, followed by the base list.
                var l = new List<PossibleDamageElement>()
                {
                    new PossibleDamageElement(BellarelTrouble.GeneralFailure, BellarelDescriptionEnum.CLipInCrossfireDescription, BellarelShowEnum.Once),
                    new PossibleDamageElement(BellarelTrouble.SidePowerFailureElectronicsLost, BellarelDescriptionEnum.CLipInCrossfireDescription, BellarelShowEnum.ON_OFF),
                    new PossibleDamageElement(BellarelTrouble.SmartModuleClip, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.SensorCable, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.DeviceIsNotConnected, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.FromBus, BellarelDescriptionEnum.AnotherDevideInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.InputPair, BellarelDescriptionEnum.AnotherDevideInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.OutputNonCritical,BellarelDescriptionEnum.AnotherDevideInCrossfireDescription)
                };
                l.AddRange(base.PossibleDiagnostics);
                return l;
            }
        }
    }


    /// <summary>
    /// Crossfire InteliField device; its diagnostics replace the inherited list instead of
    /// extending it.
    /// </summary>
    [Serializable]
    public class BellarelCrossfireInteliFieldDevice : BellarelCrossfireDevice
    {
        public BellarelCrossfireInteliFieldDevice() : base()
        {

        }

        public BellarelCrossfireInteliFieldDevice(long parentId, BellarelDeviceNode n) : base(parentId, n)
        {

        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Returns only these seven entries, with no AddRange of base.PossibleDiagnostics,
                // so no inherited entries appear. GeneralFailure shown Once leads the list,
                // followed by the six shared controller entries.
                return new List<PossibleDamageElement>()
                {
                    new PossibleDamageElement(BellarelTrouble.GeneralFailure, BellarelDescriptionEnum.CLipInCrossfireDescription, BellarelShowEnum.Once),
                    new PossibleDamageElement(BellarelTrouble.SmartModuleClip, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.SensorCable, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.DeviceIsNotConnected, BellarelDescriptionEnum.ControllerInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.FromBus, BellarelDescriptionEnum.AnotherDevideInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.InputPair, BellarelDescriptionEnum.AnotherDevideInCrossfireDescription),
                    new PossibleDamageElement(BellarelTrouble.OutputNonCritical,BellarelDescriptionEnum.AnotherDevideInCrossfireDescription)
                };
            }
        }
    }
}
