/*
 * Defines one detector class per device kind. Each class is an empty subclass of ObvariaDetector,
 * so the runtime type is the only thing that tells one kind from another. Construction passes
 * straight through: the three-argument constructor hands the name, the parent value and the
 * ObvariaJSONDetector to the base, and the parameterless one runs the base's parameterless
 * constructor. No class keeps state of its own, so any shared data and any required call order
 * belong to ObvariaDetector. None of these classes derives from another, so an is check for one
 * type never matches a sibling.
 */
using System;
using Obvaria.Configuration;
using Obvaria.Interfaces;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// The class adds no members, so every field and behaviour comes from ObvariaDetector and the
    /// runtime type alone marks the device kind. Serializable is set on each class because the
    /// attribute is not inherited, and a subclass without it cannot be serialized even when its
    /// base can.
    /// </summary>
    [Serializable]
    public class ObvariaDetectorFLA05Perimeter : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        /// <summary>
        /// C# runs ObvariaDetector's parameterless constructor before this empty body. The
        /// constructor is declared explicitly because adding the three-argument constructor stops
        /// the compiler from supplying a default one. Without it, new
        /// ObvariaDetectorFLA05Perimeter() would not compile.
        /// </summary>
        public ObvariaDetectorFLA05Perimeter()
        {

        }
        /// <summary>
        /// All arguments go to the base constructor unchanged, with no checks here. Null, empty or
        /// duplicate values are handled, or not, by ObvariaDetector alone.
        /// </summary>
        public ObvariaDetectorFLA05Perimeter(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }
    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorFLA06ObjectProtection : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        /// <summary>
        /// An instance built this way holds only what ObvariaDetector's parameterless constructor
        /// sets up, because this class declares no field of its own to fill.
        /// </summary>
        public ObvariaDetectorFLA06ObjectProtection()
        {

        }
        /// <summary>
        /// For example, new ObvariaDetectorFLA06ObjectProtection("A", 12, json) runs the base
        /// constructor with "A", 12 and json, then this empty body. The object's state is exactly
        /// what the base built from those three values.
        /// </summary>
        public ObvariaDetectorFLA06ObjectProtection(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorFLG06GateDetector : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        /// <summary>
        /// Keep this constructor public. Removing it or narrowing its access breaks any generic
        /// code that uses a new() constraint with this type, and any direct call to the default
        /// constructor.
        /// </summary>
        public ObvariaDetectorFLG06GateDetector()
        {

        }
        /// <summary>
        /// The parent argument is a long that reaches the base untouched. Its valid range and
        /// meaning are whatever ObvariaDetector accepts, because nothing here converts or checks
        /// it.
        /// </summary>
        public ObvariaDetectorFLG06GateDetector(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorFLG06ObjectProtection : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        /// <summary>
        /// Default construction follows the same path as the sibling kinds: the base parameterless
        /// constructor runs, and this class adds nothing after it.
        /// </summary>
        public ObvariaDetectorFLG06ObjectProtection()
        {

        }
        /// <summary>
        /// This type shares the model prefix with ObvariaDetectorFLG06GateDetector. Merging the two
        /// would lose the kind that the separate type carries.
        /// </summary>
        public ObvariaDetectorFLG06ObjectProtection(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorFLA07Perimeter : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        /// <summary>
        /// The class declares no members, so every member of IObvariaDevice, IObvariaElement and
        /// INotifyStateAndElement is satisfied by what ObvariaDetector supplies.
        /// </summary>
        public ObvariaDetectorFLA07Perimeter()
        {

        }
        /// <summary>
        /// FLA07Perimeter and FLA05Perimeter are unrelated types with identical construction. Code
        /// that must treat both alike has to name each type, because neither is a base of the
        /// other.
        /// </summary>
        public ObvariaDetectorFLA07Perimeter(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorFLA07Wall : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        /// <summary>
        /// The parameterless path leaves every inherited value as ObvariaDetector's own default
        /// constructor sets it.
        /// </summary>
        public ObvariaDetectorFLA07Wall()
        {

        }
        /// <summary>
        /// If ObvariaDetector's constructor throws on a bad name or jsonDetector, the exception
        /// passes out of this constructor unchanged, because nothing here catches it.
        /// </summary>
        public ObvariaDetectorFLA07Wall(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorFLC06ObjectProtection : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        /// <summary>
        /// This default constructor exists in addition to the three-argument one, so both ways of
        /// creating the type stay available to callers.
        /// </summary>
        public ObvariaDetectorFLC06ObjectProtection()
        {

        }
        /// <summary>
        /// FLC06ObjectProtection has the same constructor shape as FLA06ObjectProtection and
        /// FLG06ObjectProtection, but the three are distinct types. A type test picks out exactly
        /// one of them.
        /// </summary>
        public ObvariaDetectorFLC06ObjectProtection(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorFLG07Gate : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        /// <summary>
        /// The type carries no data of its own, so two instances differ only in what the base class
        /// stores.
        /// </summary>
        public ObvariaDetectorFLG07Gate()
        {

        }
        /// <summary>
        /// FLG07Gate and FLG06GateDetector are separate types that share only their base, and
        /// neither is convertible to the other.
        /// </summary>
        public ObvariaDetectorFLG07Gate(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorFLA07I_LogicalInput : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        /// <summary>
        /// The I_ types below each derive directly from ObvariaDetector. The underscore in their
        /// names implies no hierarchy among them.
        /// </summary>
        public ObvariaDetectorFLA07I_LogicalInput()
        {

        }
        /// <summary>
        /// LogicalInput and EOLInput get identical arguments and identical base construction, so
        /// the runtime type is what separates them.
        /// </summary>
        public ObvariaDetectorFLA07I_LogicalInput(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorFLA07I_EOLInput : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorFLA07I_EOLInput()
        {

        }
        /// <summary>
        /// The same name, parent and jsonDetector passed here or to the LogicalInput constructor
        /// produce objects that differ only in their type.
        /// </summary>
        public ObvariaDetectorFLA07I_EOLInput(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorFLA07I_ObjectProtectionLogicalInput : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorFLA07I_ObjectProtectionLogicalInput()
        {

        }
        /// <summary>
        /// ObjectProtectionLogicalInput is not a subtype of FLA07I_LogicalInput, so an is check for
        /// the plain logical input does not match it.
        /// </summary>
        public ObvariaDetectorFLA07I_ObjectProtectionLogicalInput(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorFLA07I_ObjectProtectionEOLInput : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorFLA07I_ObjectProtectionEOLInput()
        {

        }
        /// <summary>
        /// ObjectProtectionEOLInput is likewise unrelated to FLA07I_EOLInput, and each needs its
        /// own type test.
        /// </summary>
        public ObvariaDetectorFLA07I_ObjectProtectionEOLInput(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorFLA07N_ObjectProtectionInclinometer : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorFLA07N_ObjectProtectionInclinometer()
        {

        }
        /// <summary>
        /// The N_ inclinometer kind takes the same three arguments as the input kinds. Nothing in
        /// its construction depends on what it measures.
        /// </summary>
        public ObvariaDetectorFLA07N_ObjectProtectionInclinometer(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorFLA06_Perimeter : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorFLA06_Perimeter()
        {

        }
        /// <summary>
        /// The underscore name is a separate type from ObvariaDetectorFLA05Perimeter and any other
        /// perimeter type. Instances of one are not instances of another.
        /// </summary>
        public ObvariaDetectorFLA06_Perimeter(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorRLS03_RTLS : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        /// <summary>
        /// The RTLS-named kinds start here. Like the detector kinds above, each adds nothing over
        /// ObvariaDetector.
        /// </summary>
        public ObvariaDetectorRLS03_RTLS()
        {

        }
        /// <summary>
        /// RLS03_RTLS and RLS05_RTLS are separate types, so code matching one model number will not
        /// catch the other.
        /// </summary>
        public ObvariaDetectorRLS03_RTLS(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorRLT03_RTLS_Repeater : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorRLT03_RTLS_Repeater()
        {

        }
        /// <summary>
        /// The repeater is constructed exactly as the other RTLS kinds are, through the base
        /// constructor with unchanged arguments.
        /// </summary>
        public ObvariaDetectorRLT03_RTLS_Repeater(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorRLD03_RTLS_Bar : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorRLD03_RTLS_Bar()
        {

        }
        /// <summary>
        /// RLD03_RTLS_Bar forwards name, parent and jsonDetector with no extra work before or after
        /// the base call.
        /// </summary>
        public ObvariaDetectorRLD03_RTLS_Bar(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorRLW03_RTLS_Wiegand : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorRLW03_RTLS_Wiegand()
        {

        }
        /// <summary>
        /// RLW03_RTLS_Wiegand and RLS05W_RTLS_Wiegand share a suffix but not a type, and neither
        /// derives from the other.
        /// </summary>
        public ObvariaDetectorRLW03_RTLS_Wiegand(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorRLR02_RTLS_Reader : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorRLR02_RTLS_Reader()
        {

        }
        /// <summary>
        /// The reader kind adds nothing to ObvariaDetector beyond its runtime type.
        /// </summary>
        public ObvariaDetectorRLR02_RTLS_Reader(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorRBT01_RTLS_Beacon_BT : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorRBT01_RTLS_Beacon_BT()
        {

        }
        /// <summary>
        /// The RBT01, RBT02 and RBT03 beacon types are siblings, not a chain, so a check for RBT01
        /// does not match the other two.
        /// </summary>
        public ObvariaDetectorRBT01_RTLS_Beacon_BT(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorRLS05_RTLS : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorRLS05_RTLS()
        {

        }
        /// <summary>
        /// RLS05_RTLS is the plain model among the RLS05 types. The A, B, BA and W variants do not
        /// inherit from it.
        /// </summary>
        public ObvariaDetectorRLS05_RTLS(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorRLS05A_RTLS_SMA : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorRLS05A_RTLS_SMA()
        {

        }
        /// <summary>
        /// The SMA and Big variants below do not derive from one another. Each derives directly
        /// from ObvariaDetector, so a check for RLS05 does not match them.
        /// </summary>
        public ObvariaDetectorRLS05A_RTLS_SMA(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorRLS05B_RTLS_Big : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorRLS05B_RTLS_Big()
        {

        }
        /// <summary>
        /// RLS05B_RTLS_Big forwards its arguments the same way as RLS05A_RTLS_SMA, so only the type
        /// tells the two apart.
        /// </summary>
        public ObvariaDetectorRLS05B_RTLS_Big(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorRLS05BA_RTLS_Big_SMA : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorRLS05BA_RTLS_Big_SMA()
        {

        }
        /// <summary>
        /// RLS05BA stands alone as well: a check for RLS05B_RTLS_Big or RLS05A_RTLS_SMA does not
        /// match it, even though its name combines both.
        /// </summary>
        public ObvariaDetectorRLS05BA_RTLS_Big_SMA(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorRLS05W_RTLS_Wiegand : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorRLS05W_RTLS_Wiegand()
        {

        }
        /// <summary>
        /// The W variant is built with the same three values as the other RLS05 types, and only its
        /// type marks it as different.
        /// </summary>
        public ObvariaDetectorRLS05W_RTLS_Wiegand(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorVIR00_Virtual : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorVIR00_Virtual()
        {

        }
        /// <summary>
        /// Construction here is the same as for every device-named kind. The class differs from its
        /// siblings only in the type itself.
        /// </summary>
        public ObvariaDetectorVIR00_Virtual(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorRBT02_Beacon_BT_WiredPower : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorRBT02_Beacon_BT_WiredPower()
        {

        }
        /// <summary>
        /// The wired-power beacon passes its arguments to ObvariaDetector unchanged, like the
        /// battery-powered kind below.
        /// </summary>
        public ObvariaDetectorRBT02_Beacon_BT_WiredPower(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorRBT03_Beacon_BT_BatteryPower : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorRBT03_Beacon_BT_BatteryPower()
        {

        }
        /// <summary>
        /// The battery-powered beacon adds no field or member, so any power-related data lives in
        /// ObvariaDetector.
        /// </summary>
        public ObvariaDetectorRBT03_Beacon_BT_BatteryPower(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorNFC00 : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        public ObvariaDetectorNFC00()
        {

        }
        /// <summary>
        /// NFC00 takes the same constructor arguments as every other kind here and forwards them
        /// without checks.
        /// </summary>
        public ObvariaDetectorNFC00(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }

    //---------------------------------------------------
    [Serializable]
    public class ObvariaDetectorFLG : ObvariaDetector, IObvariaDevice, IObvariaElement, INotifyStateAndElement
    {

        /// <summary>
        /// Default construction for ObvariaDetectorFLG follows the pattern used throughout: the
        /// implicit base call runs, then an empty body.
        /// </summary>
        public ObvariaDetectorFLG()
        {

        }
        /// <summary>
        /// ObvariaDetectorFLG is a separate type from the FLG06 and FLG07 types and is not their
        /// base class.
        /// </summary>
        public ObvariaDetectorFLG(string name, long parent, ObvariaJSONDetector jsonDetector) :
            base(name, parent, jsonDetector)
        {

        }
    }


    //---------------------------------------------------
}
