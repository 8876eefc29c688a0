/*
 * Declares marker attributes, each passing a display text to UserPropertyDescription, and
 * VERestrictions, which gathers the restriction settings of one visual element into typed
 * properties. The constructor first fills the list and filter properties with empty defaults. It
 * then asks RestrictionsDictionaries which restriction types apply to the element, and copies each
 * supplied Restriction onto the property that RestrictionsDictionaries pairs with its type. A last
 * step trims the type list for device elements that have no possible orders. Equality and hashing
 * look only at the element id, so instances compare by element rather than by their settings.
 */
using System;
using System.Collections.Generic;
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;


namespace DorsaTor.Essential
{
    /// <summary>
    /// Attribute for disabling the slider
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeIsSliderDisabled : UserPropertyDescription { public AttributeIsSliderDisabled(string desc) : base(desc) { } }


    /// <summary>
    /// Attribute for disabling the switch
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeIsSwitchDisabled : UserPropertyDescription { public AttributeIsSwitchDisabled(string desc) : base(desc) { } }


    /// <summary>
    /// Marks the ReadersIds property below; like the other attributes here, it allows one instance
    /// per property and is inherited by overriding properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeReaders : UserPropertyDescription { public AttributeReaders(string desc) : base(desc) { } }


    /// <summary>
    /// Attribute for Streams selection
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeStreamsSelectionFilter : UserPropertyDescription { public AttributeStreamsSelectionFilter(string desc) : base(desc) { } }


    /// <summary>
    /// Attribute for ptz control
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeIsPTZAllowed : UserPropertyDescription { public AttributeIsPTZAllowed(string desc) : base(desc) { } }

    /// <summary>
    /// Attribute for volume allowance
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeIsVolumeAllowed : UserPropertyDescription { public AttributeIsVolumeAllowed(string desc) : base(desc) { } }


    /// <summary>
    /// Attribute for Microphone allowance
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeIsMicrophoneAllowed : UserPropertyDescription { public AttributeIsMicrophoneAllowed(string desc) : base(desc) { } }

    /// <summary>
    /// Attribute for EnableDisplayElementSelection
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeIsDisplaySelectionEnabled : UserPropertyDescription { public AttributeIsDisplaySelectionEnabled(string desc) : base(desc) { } }


    /// <summary>
    /// Attribute for Orders selection
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeIsOrdersEnabled : UserPropertyDescription { public AttributeIsOrdersEnabled(string desc) : base(desc) { } }

    /// <summary>
    /// Attribute for app object filter
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeAppObjectsFilter : UserPropertyDescription { public AttributeAppObjectsFilter(string desc) : base(desc) { } }

    /// <summary>
    /// Attribute for measure elements filter
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeMeasureElementsFilter : UserPropertyDescription { public AttributeMeasureElementsFilter(string desc) : base(desc) { } }

    /// <summary>
    /// Attribute for log filter template
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeLogsFilterTemplate : UserPropertyDescription { public AttributeLogsFilterTemplate(string desc) : base(desc) { } }

    /// <summary>
    /// Attribute for IsAlarmsOnly
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeIsAlarmsOnly : UserPropertyDescription { public AttributeIsAlarmsOnly(string desc) : base(desc) { } }

    /// <summary>
    /// Attribute for ShowDevicesTree in NLogControl
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeIsNLogControlDevicesVisible : UserPropertyDescription { public AttributeIsNLogControlDevicesVisible(string desc) : base(desc) { } }

    /// <summary>
    /// Attribute for ShowOtherTools in NLogControl
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeIsNLogControlOtherVisible : UserPropertyDescription { public AttributeIsNLogControlOtherVisible(string desc) : base(desc) { } }

    /// <summary>
    /// Attribute for IsShowEventsHidden
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeIsShowEventsHidden : UserPropertyDescription { public AttributeIsShowEventsHidden(string desc) : base(desc) { } }

    /// <summary>
    /// Attribute for CanEditTriggerTime
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AttributeEditTriggerTime : UserPropertyDescription { public AttributeEditTriggerTime(string desc) : base(desc) { } }


    /// <summary>
    /// A property with no matching Restriction keeps its default: false, 0, or the empty list or
    /// filter made in the constructor.
    /// </summary>
    public class VERestrictions : BindableBase
    {

        /// <summary>
        /// Restriction types that apply to VElement, taken from RestrictionsDictionaries and
        /// possibly shortened for device elements; the private setter stops callers from swapping
        /// the list, though they can still change its contents.
        /// </summary>
        public List<RestrictionType> RestrictionsTypes { get; private set; }

        [AttributeIsHidden("Hidden")]
        public bool IsHidden { get; set; }

        [AttributeIsPasswordRequired("Password required")]
        public bool IsPasswordRequired { get; set; }

        [AttributeOrderKinds("Orders")]
        public List<OrderKind> OrderKinds { get; set; }

        [AttributeIsSliderDisabled("DisableSlider")]
        public bool IsSliderDisabled { get; set; }

        [AttributeIsSwitchDisabled("DisableSwitch")]
        public bool IsSwitchDisabled { get; set; }

        [AttributeReaders("Readers")]
        public List<long> ReadersIds { get; set; }

        [AttributeStreamsSelectionFilter("StreamsSelection")]
        public ObjectsFilter StreamsSelectionFilter { get; set; }

        [AttributeIsPTZAllowed("PTZ control")]
        public bool IsPTZAllowed { get; set; }

        [AttributeIsVolumeAllowed("Sound")]
        public bool AudioInAllowed { get; set; }

        [AttributeIsMicrophoneAllowed("Microphone")]
        public bool AudioOutAllowed { get; set; }

        [AttributeIsDisplaySelectionEnabled("EnableDisplayElementSelection")]
        public bool IsDisplaySelectionEnabled { get; set; }

        [AttributeIsOrdersEnabled("Orders")]
        public bool IsOrdersEnabled { get; set; }

        [AttributeAppObjectsFilter("Filter")]
        public ObjectsFilter AppObjectsFilter { get; set; }

        [AttributeMeasureElementsFilter("Elements")]
        public ObjectsFilter MeasureElementsFilter { get; set; }

        /// <summary>
        /// Holds an id rather than a filter object, so it stays 0 when no restriction sets it.
        /// </summary>
        [AttributeLogsFilterTemplate("Filter")]
        public long FilterTemplateId { get; set; }

        [AttributeIsAlarmsOnly("IsAlarmsOnly")]
        public bool IsAlarmsOnly { get; set; }

        [AttributeIsNLogControlDevicesVisible("ShowDevicesTree")]
        public bool ShowDevicesTree { get; set; }

        [AttributeIsNLogControlOtherVisible("ShowOtherTools")]
        public bool ShowExtraTools { get; set; }

        [AttributeIsShowEventsHidden("HideEvents")]
        public bool IsShowEventsHidden { get; set; }

        [AttributeEditTriggerTime("EditTriggerTime")]
        public bool CanEditTriggerTime { get; set; }


        /// <summary>
        /// The element whose id alone drives Equals and GetHashCode; it is set only in the
        /// constructor.
        /// </summary>
        public VisualElement VElement { get; private set; }


        /// <summary>
        /// The empty lists and filters are created before SetValues, so a restriction of a matching
        /// type replaces them while the rest stay non-null; the device correction comes last
        /// because it edits the list fetched just before it.
        /// </summary>
        public VERestrictions(VisualElement ve, IEnumerable<Restriction> restrictions)
        {
            VElement = ve;
            OrderKinds = new List<OrderKind>();
            ReadersIds = new List<long>();
            StreamsSelectionFilter = new ObjectsFilter();
            AppObjectsFilter = new ObjectsFilter();
            MeasureElementsFilter = new ObjectsFilter();

            RestrictionsTypes = RestrictionsDictionaries.GetRestrictionTypesFor(VElement);

            SetValues(restrictions);
            // Runs after SetValues, so removing a type from the list does not clear a value
            // already written to IsPasswordRequired or OrderKinds.
            RestrictionTypesCorrectionForDeviceElement();
        }


        /// <summary>
        /// Uses only the element id, in step with Equals, so two instances for the same element
        /// hash alike in sets and dictionaries even when their settings differ.
        /// </summary>
        public override int GetHashCode()
        {
            return VElement.Id.GetHashCode();
        }


        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // Any VERestrictions, including a derived type, is compared by element id alone;
            // objects of any other type are never equal.
            if (obj is VERestrictions)
            {
                VERestrictions ver = (VERestrictions)obj;
                return (VElement.Id == ver.VElement.Id);
            }
            return false;
        }


        /// <summary>
        /// Each restriction's type picks a property descriptor, which writes the restriction's
        /// Value into this object. When two restrictions share a type, the later one in the
        /// sequence is written last and its value is the one that stays. An empty sequence leaves
        /// every property at its default.
        /// </summary>
        private void SetValues(IEnumerable<Restriction> restrictions)
        {
            foreach (var it in restrictions)
                RestrictionsDictionaries.GetPropertyDescriptorFor(it.Type).SetValue(this, it.Value);
        }


        /// <summary>
        /// A DeviceElement whose PossibleOrders collection is empty loses the IsPasswordRequired
        /// and OrderKinds types; List.Remove does nothing when a type is already absent, and every
        /// other element keeps its list unchanged.
        /// </summary>
        private void RestrictionTypesCorrectionForDeviceElement()
        {
            if (VElement is DeviceElement && (VElement as DeviceElement).PossibleOrders.Count == 0)
            {
                RestrictionsTypes.Remove(RestrictionType.IsPasswordRequired);
                RestrictionsTypes.Remove(RestrictionType.OrderKinds);
            }
        }
    }
}
