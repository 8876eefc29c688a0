// Plain stand-in for the Kantech SmartLink SDK (vendor library, not served by any registry): the
// attributes that mark SmartLink data objects. They only carry their arguments.
using System;

namespace Kantech.SmartLinkSDK.Attributes
{
    [Flags]
    public enum SmartLinkDataOperation
    {
        Create = 1,
        ParentLinkKey = 2
    }

    /// <summary>Which operations send the member.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SmartLinkDataFieldAttribute : Attribute
    {
        public SmartLinkDataFieldAttribute(SmartLinkDataOperation operation)
        {
            Operation = operation;
        }

        public SmartLinkDataOperation Operation { get; private set; }
    }

    /// <summary>The row type of a table member.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SmartLinkDataTableAttribute : Attribute
    {
        public SmartLinkDataTableAttribute(Type rowType)
        {
            RowType = rowType;
        }

        public Type RowType { get; private set; }
    }

    /// <summary>The inclusive range the value must stay in.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class InRangeAttribute : Attribute
    {
        public InRangeAttribute(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public int Minimum { get; private set; }

        public int Maximum { get; private set; }
    }

    /// <summary>The longest text the member may hold.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class StringLengthValidationAttribute : Attribute
    {
        public StringLengthValidationAttribute(int maximumLength)
        {
            MaximumLength = maximumLength;
        }

        public int MaximumLength { get; private set; }
    }
}
