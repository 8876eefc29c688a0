/*
 * Attributes that mark properties for user editing. UserPropertyDescription holds a translation
 * key and an optional interface type. UserPropertyNumeric and UserPropertyRange add bounds,
 * UserPropertyAppObjects adds a type, and every other sealed subclass adds nothing but its own
 * attribute type, which is all that tells one kind of marked property from another. Two separate
 * markers exclude a property from object comparison or from being set in a UI.
 */
using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// The class is not sealed, so a lookup for UserPropertyDescription on a property also finds
    /// any subclass. AllowMultiple limits each attribute type separately, so one property can still
    /// carry two different subclasses, and Attribute.GetCustomAttribute for the base type then
    /// throws AmbiguousMatchException.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class UserPropertyDescription : Attribute
    {
        /// <summary>
        /// Holds the untranslated key, which is exposed only through Desc.
        /// </summary>
        private string desc;
        /// <summary>
        /// Stays null unless the two-argument constructor, or a subclass that passes the type on,
        /// sets it.
        /// </summary>
        public Type HidePropertyInterface { get; private set; }

        public string Desc
        {
            get
            {
                // The translation is looked up on every read, from the dictionary's state at that
                // moment.
                return Translation.dictionary.Instance[desc];
            }
        }

        public UserPropertyDescription(string desc)
        {
            this.desc = desc;
        }

        /// <summary>
        /// Chains to the one-argument constructor so that desc is stored the same way.
        /// </summary>
        public UserPropertyDescription(string desc, Type hidePropertyInterface) : this(desc)
        {
            this.HidePropertyInterface = hidePropertyInterface;
        }
    }

    /// <summary>
    /// The constructor fixes Min, Max and Step, and their public setters also let named arguments
    /// override them where the attribute is applied.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyNumeric : UserPropertyDescription
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public double Step { get; set; }

        /// <summary>
        /// hidePropertyInterface defaults to null, so HidePropertyInterface stays null when it is
        /// left out.
        /// </summary>
        public UserPropertyNumeric(string desc, double min, double max, double step, Type hidePropertyInterface = null) : base(desc, hidePropertyInterface)
        {
            this.Min = min;
            this.Max = max;
            this.Step = step;
        }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyImages : UserPropertyDescription
    {
        /// <summary>
        /// This and the other one-argument subclasses store only desc, so HidePropertyInterface is
        /// null for them.
        /// </summary>
        public UserPropertyImages(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyFields : UserPropertyDescription
    {
        public UserPropertyFields(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyReactions : UserPropertyDescription
    {
        public UserPropertyReactions(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyAppObjects : UserPropertyDescription
    {
        /// <summary>
        /// Only the constructor sets this, and nothing checks what kind of type t is.
        /// </summary>
        public Type Type { get; }

        public UserPropertyAppObjects(string desc, Type t) 
            : base(desc)
        {
            Type = t;
        }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyVideoView : UserPropertyDescription
    {
        public UserPropertyVideoView(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyPanels : UserPropertyDescription
    {
        public UserPropertyPanels(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyVirtualZoneComposition : UserPropertyDescription
    {
        public UserPropertyVirtualZoneComposition(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyAlignment : UserPropertyDescription
    {
        public UserPropertyAlignment(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyVideo : UserPropertyDescription
    {
        public UserPropertyVideo(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyRestart : UserPropertyDescription
    {
        public UserPropertyRestart(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyButtonsForAlignment : UserPropertyDescription
    {
        public UserPropertyButtonsForAlignment(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyFont : UserPropertyDescription
    {
        public UserPropertyFont(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyOrderSettings : UserPropertyDescription
    {
        public UserPropertyOrderSettings(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyScheduleSwitch : UserPropertyDescription
    {
        public UserPropertyScheduleSwitch(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyAspectRatio : UserPropertyDescription
    {
        public UserPropertyAspectRatio(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyBoolean : UserPropertyDescription
    {
        public UserPropertyBoolean(string desc) : base(desc) { }
        /// <summary>
        /// Besides UserPropertyNumeric and UserPropertyRange, this is the only subclass that can
        /// set HidePropertyInterface.
        /// </summary>
        public UserPropertyBoolean(string desc, Type type) : base(desc, type) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyReposition : UserPropertyDescription
    {
        public UserPropertyReposition(string desc) : base(desc) { }
    }

    /// <summary>
    /// Has the same members and constructor shape as UserPropertyNumeric, so the two differ only by
    /// attribute type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyRange : UserPropertyDescription
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public double Step { get; set; }

        /// <summary>
        /// Stores the values as given, without checking that Min is below Max or that Step is
        /// positive.
        /// </summary>
        public UserPropertyRange(string desc, double min, double max, double step, Type hidePropertyInterface = null) : base(desc, hidePropertyInterface)
        {
            this.Min = min;
            this.Max = max;
            this.Step = step;
        }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyTrigger : UserPropertyDescription
    {
        public UserPropertyTrigger(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyActionTrigger : UserPropertyDescription
    {
        public UserPropertyActionTrigger(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyVariable : UserPropertyDescription
    {
        public UserPropertyVariable(string desc) : base(desc) { }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UserPropertyChangeType : UserPropertyDescription
    {
        public UserPropertyChangeType(string desc) : base(desc) { }
    }

    // This attribute indicates made in order to force not be compared to other property when comparing 2 objects
    // It can be either because the manufacturer has incorrect or irregular value or because the object type does not correspond to a "real" device
    // Like mirror object type which translate to...a mirror of a device
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class IgnorePropertyOnComparasion : Attribute
    {
        public IgnorePropertyOnComparasion() { }
    }

    // This attribute indicate that the property using, is not settable from any UI
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
    public sealed class PropertyNotSettable : Attribute
    {
        public PropertyNotSettable() { }
    }
}
