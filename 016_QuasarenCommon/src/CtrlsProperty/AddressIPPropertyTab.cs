/*
 * Supplies a property grid tab that, for an AddressIP component, shows six fixed rows (Type, the
 * four address parts and Port), each backed by a nested descriptor that reads its part through
 * GetPartAddres. Other components get their type converter's property list or the standard
 * TypeDescriptor list instead. GetProperties stores the AddressIP in target, and each descriptor's
 * editor is built from that field on first request. As a result, an editor works on whichever
 * AddressIP was current when it was created.
 */
using Quasaren.Common.Base;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Quasaren.Common.CtrlsProperty
{
    public class AddressIPPropertyTab : PropertyTab
    {
        /// <summary>
        /// Describes one field of an AddressIP, fixed at construction; for example, part Port gives
        /// a row named with the suffix "Port" in the Data category.
        /// </summary>
        private class AddressIPPropertyDescriptor : PropertyDescriptor
        {
            private AddressIPPropertyTab owner;
            private AddressIP.EFields part;
            /// <summary>
            /// Created on the first UITypeEditor request, then reused for the life of this
            /// descriptor.
            /// </summary>
            private UITypeEditor editor;
            public override object GetEditor(Type editorBaseType)
            {
                object result;
                if (editorBaseType == typeof(UITypeEditor))
                {
                    if (this.editor == null)
                    {
                        // Reads owner.target at creation time, so the editor stays bound to the
                        // AddressIP current then, even if GetProperties later sees another one.
                        this.editor = new AddressIPUIEditor(this.owner.target);
                    }
                    result = this.editor;
                }
                else
                {
                    // Other editor base types are resolved from the base descriptor's attributes.
                    result = base.GetEditor(editorBaseType);
                }
                return result;
            }
            public AddressIPPropertyDescriptor(AddressIPPropertyTab owner, AddressIP.EFields part) : base("Addres IP part: " + part.ToString(), new Attribute[]
            {
                CategoryAttribute.Data
            })
            {
                this.owner = owner;
                this.part = part;
            }
            public override Type ComponentType
            {
                get
                {
                    return typeof(AddressIP);
                }
            }
            public override bool IsReadOnly
            {
                get
                {
                    return false;
                }
            }
            public override Type PropertyType
            {
                get
                {
                    return typeof(AddressIP.EFields);
                }
            }
            public override object GetValue(object o)
            {
                // The cast has no check; these descriptors are only created for an AddressIP
                // component, so the grid passes one here.
                return ((AddressIP)o).GetPartAddres(this.part);
            }
            public override void SetValue(object o, object value)
            {
            }
            public override void ResetValue(object o)
            {
            }
            public override bool CanResetValue(object o)
            {
                return false;
            }
            public override bool ShouldSerializeValue(object o)
            {
                return false;
            }
        }
        /// <summary>
        /// The last AddressIP handed to GetProperties, shared by all descriptors this tab creates.
        /// </summary>
        internal AddressIP target;
        public override string TabName
        {
            get
            {
                return "AddressIP Tab";
            }
        }
        public override PropertyDescriptorCollection GetProperties(object component, Attribute[] attrs)
        {
            // Forwards with no context, so both overloads return the same rows.
            return GetProperties(null, component, attrs);
        }
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object component, Attribute[] attrs)
        {
            AddressIP addressIP = component as AddressIP;
            PropertyDescriptorCollection result;
            if (addressIP == null)
            {
                // For non-AddressIP components, the converter's property list is preferred, with
                // the reflected list as fallback.
                TypeConverter converter = TypeDescriptor.GetConverter(component);
                if (converter != null)
                {
                    result = converter.GetProperties(context, component, attrs);
                }
                else
                {
                    result = TypeDescriptor.GetProperties(component, attrs);
                }
            }
            else
            {
                // Set before building descriptors, because their editors read it when first
                // requested.
                this.target = addressIP;
                ArrayList arrayList = new ArrayList();
                arrayList.Add(new AddressIPPropertyTab.AddressIPPropertyDescriptor(this, AddressIP.EFields.Type));
                arrayList.Add(new AddressIPPropertyTab.AddressIPPropertyDescriptor(this, AddressIP.EFields.Addr0));
                arrayList.Add(new AddressIPPropertyTab.AddressIPPropertyDescriptor(this, AddressIP.EFields.Addr1));
                arrayList.Add(new AddressIPPropertyTab.AddressIPPropertyDescriptor(this, AddressIP.EFields.Addr2));
                arrayList.Add(new AddressIPPropertyTab.AddressIPPropertyDescriptor(this, AddressIP.EFields.Addr3));
                arrayList.Add(new AddressIPPropertyTab.AddressIPPropertyDescriptor(this, AddressIP.EFields.Port));
                // The order added above (Type, Addr0 to Addr3, Port) is the order the collection
                // keeps.
                PropertyDescriptor[] properties = (PropertyDescriptor[])arrayList.ToArray(typeof(PropertyDescriptor));
                result = new PropertyDescriptorCollection(properties);
            }
            return result;
        }
    }
}
