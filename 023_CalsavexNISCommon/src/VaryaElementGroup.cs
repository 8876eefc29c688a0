/*
 * Declares a family of serializable group types on one base: VaryaElementGroup adds
 * IUndeletableElement to ElementGroup and overrides its comparison, and each subclass only hands a
 * name and parent id on to that base. The subclasses add no state or behaviour of their own, so
 * code that needs to tell these groups apart can do so only by their runtime type.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VaryaElementGroup : ElementGroup, IUndeletableElement
    {
        public VaryaElementGroup() { }

        /// <summary>
        /// Passes name and parentId straight to ElementGroup; every subclass below reaches
        /// ElementGroup through this constructor from its own two-argument one.
        /// </summary>
        public VaryaElementGroup(string name, long parentId) : base(name, parentId) { }

        /// <summary>
        /// Returns 1 for any argument, null and this same instance included, so every comparison
        /// reports this group as the greater one and never as equal or smaller; a sort over these
        /// groups gets no meaningful order from it, and every subclass below inherits this.
        /// </summary>
        public override int CompareTo(object obj)
        {
            return 1;
        }
    }

    [Serializable]
    public class VaryaCentralUnitFLUGroup : VaryaElementGroup
    {
        public VaryaCentralUnitFLUGroup() { }

        public VaryaCentralUnitFLUGroup(string name, long parentId) : base(name, parentId) { }
    }

    [Serializable]
    public class VaryaSectorGroup : VaryaElementGroup
    {
        public VaryaSectorGroup() { }

        public VaryaSectorGroup(string name, long parentId) : base(name, parentId) { }
    }

    [Serializable]
    public class VaryaAreaGroup : VaryaElementGroup
    {
        public VaryaAreaGroup() { }

        public VaryaAreaGroup(string name, long parentId) : base(name, parentId) { }
    }

    [Serializable]
    public class VaryaInputGroup : VaryaElementGroup
    {
        public VaryaInputGroup() { }

        public VaryaInputGroup(string name, long parentId) : base(name, parentId) { }
    }

    [Serializable]
    public class VaryaOutputGroup : VaryaElementGroup
    {
        public VaryaOutputGroup() { }

        public VaryaOutputGroup(string name, long parentId) : base(name, parentId) { }
    }

    [Serializable]
    public class VaryaRelayGroup : VaryaElementGroup
    {
        public VaryaRelayGroup() { }

        public VaryaRelayGroup(string name, long parentId) : base(name, parentId) { }
    }

    [Serializable]
    public class VaryaMonitoringUnitFLMGroup : VaryaElementGroup
    {
        public VaryaMonitoringUnitFLMGroup() { }

        public VaryaMonitoringUnitFLMGroup(string name, long parentId) : base(name, parentId) { }
    }

    [Serializable]
    public class VaryaDetectorGroup : VaryaElementGroup
    {
        public VaryaDetectorGroup() { }

        public VaryaDetectorGroup(string name, long parentId) : base(name, parentId) { }
    }

    [Serializable]
    public class VaryaExpanderGroup : VaryaElementGroup
    {
        public VaryaExpanderGroup() { }

        public VaryaExpanderGroup(string name, long parentId) : base(name, parentId) { }
    }

    [Serializable]
    public class VaryaIODeviceGroup : VaryaElementGroup
    {
        public VaryaIODeviceGroup() { }

        public VaryaIODeviceGroup(string name, long parentId) : base(name, parentId) { }
    }
  
    [Serializable]
    public class VaryaCameraGroup : VaryaElementGroup
    {
        public VaryaCameraGroup() { }
        public VaryaCameraGroup(string name, long parentId) : base(name, parentId) { }
    }

}
