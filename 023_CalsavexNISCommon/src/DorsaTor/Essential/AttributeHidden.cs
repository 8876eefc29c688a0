/*
 * Declares three property-only attribute types, each usable once per property and inherited by
 * overrides. None adds any logic: each passes its description string to UserPropertyDescription,
 * so the attribute's type is the only thing that tells them apart.
 */
using Calsavex.NIS.Common;
using System;

namespace DorsaTor.Essential
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeIsHidden : UserPropertyDescription
    {
        public AttributeIsHidden(string desc)
            : base(desc)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeIsPasswordRequired : UserPropertyDescription
    {
        public AttributeIsPasswordRequired(string desc)
            : base(desc)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeOrderKinds : UserPropertyDescription
    {
        public AttributeOrderKinds(string desc)
            : base(desc)
        {
        }
    }
}
