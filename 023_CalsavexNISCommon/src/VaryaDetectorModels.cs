/*
 * Declares one subclass of VaryaDetector per detector model, each with only a public parameterless
 * constructor and a constructor that hands name, parent id and the VaryaJSONDetector record to the
 * VaryaDetector JSON constructor. None overrides anything, so state decoding, temperature and
 * voltage orders, logical parents and the possible states, orders and log types all come from
 * VaryaDetector unchanged. Two instances of different classes with equal fields behave the same;
 * only the runtime type differs. Each class re-lists interfaces VaryaDetector already implements,
 * which maps them to the same inherited members.
 */
using System;
using Obvaria.Interfaces;
using Obvaria.Interfaces;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// [Serializable] is not inherited by derived classes, so each subclass declares it again.
    /// </summary>
    [Serializable]
    public class VaryaDetectorFLA05Perimeter : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        /// <summary>
        /// Leaves every field at its default, e.g. DetectorType 0 and SectorId 0, until a
        /// deserializer or caller fills them.
        /// </summary>
        public VaryaDetectorFLA05Perimeter() { }

        /// <summary>
        /// Everything happens in VaryaDetector: DetectorType, FlmId, AreaId, SectorId and Bypass
        /// are copied from the record there.
        /// </summary>
        public VaryaDetectorFLA05Perimeter(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// With DetectorType still 0 after the parameterless constructor, IsVaryaFLADetector returns
    /// false and RaiseStateChanged maps the magnet flag to State.open.
    /// </summary>
    [Serializable]
    public class VaryaDetectorFLA06ObjectProtection : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorFLA06ObjectProtection() { }

        /// <summary>
        /// A null jsonDetector throws while the base constructor arguments are evaluated, before
        /// any field is set.
        /// </summary>
        public VaryaDetectorFLA06ObjectProtection(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Gate handling depends on DetectorType from the JSON record, not on this class.
    /// </summary>
    [Serializable]
    public class VaryaDetectorFLG06GateDetector : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorFLG06GateDetector() { }

        /// <summary>
        /// FlmId lands in MonitoringUnitNumber, so MonitoringUnitId stays 0 and synchronized is
        /// cleared on each poll until it is assigned.
        /// </summary>
        public VaryaDetectorFLG06GateDetector(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Shares the state mapping of every other model; only the runtime type sets it apart.
    /// </summary>
    [Serializable]
    public class VaryaDetectorFLG06ObjectProtection : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorFLG06ObjectProtection() { }

        public VaryaDetectorFLG06ObjectProtection(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Inherits the temperature and voltage orders, which need FLAnn_temperature and FLAnn_voltage
    /// entries in VaryaSNMPData.
    /// </summary>
    [Serializable]
    public class VaryaDetectorFLA07Perimeter : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorFLA07Perimeter() { }

        public VaryaDetectorFLA07Perimeter(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Logical parents come from SectorId and PartitionNb as in every other model.
    /// </summary>
    [Serializable]
    public class VaryaDetectorFLA07Wall : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorFLA07Wall() { }

        public VaryaDetectorFLA07Wall(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// No state handling of its own; RaiseStateChanged in VaryaDetector decodes its poll results.
    /// </summary>
    [Serializable]
    public class VaryaDetectorFLC06ObjectProtection : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorFLC06ObjectProtection() { }

        public VaryaDetectorFLC06ObjectProtection(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Open/closed tracking follows DetectorType through IsVaryaFLADetector, not this class.
    /// </summary>
    [Serializable]
    public class VaryaDetectorFLG07Gate : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorFLG07Gate() { }

        public VaryaDetectorFLG07Gate(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Same constructors as the other models; the record's AreaId becomes PartitionNb.
    /// </summary>
    [Serializable]
    public class VaryaDetectorFLA07I_LogicalInput : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorFLA07I_LogicalInput() { }

        public VaryaDetectorFLA07I_LogicalInput(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// PossibleStates, PossibleOrders and PossibleLogTypes are the inherited lists, unchanged.
    /// </summary>
    [Serializable]
    public class VaryaDetectorFLA07I_EOLInput : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorFLA07I_EOLInput() { }

        public VaryaDetectorFLA07I_EOLInput(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Identical behaviour to its siblings; only the class differs.
    /// </summary>
    [Serializable]
    public class VaryaDetectorFLA07I_ObjectProtectionLogicalInput : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorFLA07I_ObjectProtectionLogicalInput() { }

        public VaryaDetectorFLA07I_ObjectProtectionLogicalInput(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Record fields are copied by the base JSON constructor; nothing is added here.
    /// </summary>
    [Serializable]
    public class VaryaDetectorFLA07I_ObjectProtectionEOLInput : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorFLA07I_ObjectProtectionEOLInput() { }

        public VaryaDetectorFLA07I_ObjectProtectionEOLInput(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Inherits the state OID filter, e.g. DetectorNb 12 answers to FLA12_state.
    /// </summary>
    [Serializable]
    public class VaryaDetectorFLA07N_ObjectProtectionInclinometer : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorFLA07N_ObjectProtectionInclinometer() { }

        public VaryaDetectorFLA07N_ObjectProtectionInclinometer(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Same pass-through constructors as the rest of this file.
    /// </summary>
    [Serializable]
    public class VaryaDetectorFLA06_Perimeter : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorFLA06_Perimeter() { }

        public VaryaDetectorFLA06_Perimeter(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Polled and decoded exactly like the detectors above.
    /// </summary>
    [Serializable]
    public class VaryaDetectorRLS03_RTLS : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorRLS03_RTLS() { }

        public VaryaDetectorRLS03_RTLS(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Temperature and voltage readings still go through the nearest VaryaCentralUnit ancestor.
    /// </summary>
    [Serializable]
    public class VaryaDetectorRLT03_RTLS_Repeater : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorRLT03_RTLS_Repeater() { }

        public VaryaDetectorRLT03_RTLS_Repeater(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// No extra fields; serialized with the VaryaDetector members only.
    /// </summary>
    [Serializable]
    public class VaryaDetectorRLD03_RTLS_Bar : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorRLD03_RTLS_Bar() { }

        public VaryaDetectorRLD03_RTLS_Bar(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Behaviour comes entirely from VaryaDetector.
    /// </summary>
    [Serializable]
    public class VaryaDetectorRLW03_RTLS_Wiegand : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorRLW03_RTLS_Wiegand() { }

        public VaryaDetectorRLW03_RTLS_Wiegand(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Same error handling as the base: failed polls mark the element disconnected.
    /// </summary>
    [Serializable]
    public class VaryaDetectorRLR02_RTLS_Reader : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorRLR02_RTLS_Reader() { }

        public VaryaDetectorRLR02_RTLS_Reader(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Inherits IsVaryaFLADetector, so DetectorType alone decides the gate mapping.
    /// </summary>
    [Serializable]
    public class VaryaDetectorRBT01_RTLS_Beacon_BT : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorRBT01_RTLS_Beacon_BT() { }

        public VaryaDetectorRBT01_RTLS_Beacon_BT(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Pass-through constructors only, like its siblings.
    /// </summary>
    [Serializable]
    public class VaryaDetectorRLS05_RTLS : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorRLS05_RTLS() { }

        public VaryaDetectorRLS05_RTLS(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }

    }

    /// <summary>
    /// Identical to RLS05_RTLS apart from the runtime type.
    /// </summary>
    [Serializable]
    public class VaryaDetectorRLS05A_RTLS_SMA : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorRLS05A_RTLS_SMA() { }

        public VaryaDetectorRLS05A_RTLS_SMA(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Nothing overridden; all members inherited.
    /// </summary>
    [Serializable]
    public class VaryaDetectorRLS05B_RTLS_Big : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorRLS05B_RTLS_Big() { }

        public VaryaDetectorRLS05B_RTLS_Big(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Same shape as the other RLS05 variants.
    /// </summary>
    [Serializable]
    public class VaryaDetectorRLS05BA_RTLS_Big_SMA : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorRLS05BA_RTLS_Big_SMA() { }

        public VaryaDetectorRLS05BA_RTLS_Big_SMA(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }

    }

    /// <summary>
    /// No model-specific code; base behaviour applies.
    /// </summary>
    [Serializable]
    public class VaryaDetectorRLS05W_RTLS_Wiegand : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorRLS05W_RTLS_Wiegand() { }

        public VaryaDetectorRLS05W_RTLS_Wiegand(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Still expects an FLAnn_state response to update its states, like every other model.
    /// </summary>
    [Serializable]
    public class VaryaDetectorVIR00_Virtual : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorVIR00_Virtual() { }

        public VaryaDetectorVIR00_Virtual(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Pass-through constructors only.
    /// </summary>
    [Serializable]
    public class VaryaDetectorRBT02_Beacon_BT_WiredPower : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorRBT02_Beacon_BT_WiredPower() { }

        public VaryaDetectorRBT02_Beacon_BT_WiredPower(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Behaviour comes entirely from VaryaDetector.
    /// </summary>
    [Serializable]
    public class VaryaDetectorRBT03_Beacon_BT_BatteryPower : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorRBT03_Beacon_BT_BatteryPower() { }

        public VaryaDetectorRBT03_Beacon_BT_BatteryPower(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Same constructors and inherited behaviour as the models above.
    /// </summary>
    [Serializable]
    public class VaryaDetectorNFC00 : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorNFC00() { }

        public VaryaDetectorNFC00(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }

    /// <summary>
    /// Last model in the list; like the others, it adds only constructors.
    /// </summary>
    [Serializable]
    public class VaryaDetectorFLG : VaryaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {
        public VaryaDetectorFLG() { }

        public VaryaDetectorFLG(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector) { }
    }
}
