/*
 * Exposes one property, named by a PropertyDescriptor, across a list of VisualElement objects as a
 * single bindable Value, for a property editor that edits several selected elements at once.
 * Reading Value returns the shared value, or null when the elements disagree. Writing Value first
 * raises ValueIsChanging, then writes the value to every element, converting it when its type does
 * not fit. The constructor subscribes to each element's PropertyChanged event, so an outside
 * change to the same-named property re-raises "Value" for bindings.
 */
namespace Calsavex.NIS.Client
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;
    using Seldelor.Utilities.Bindable;
    using Calsavex.NIS.Common;
    using System.Windows.Media;

    public class UserProperty : BindableBase, IDisposable
    {
        protected List<VisualElement> _instance;
        protected PropertyDescriptor _property;

        /// <summary>
        /// Raised before any element is written, so a listener can act while the elements still
        /// hold their old values.
        /// </summary>
        internal event EventHandler ValueIsChanging;
        void FireValueIsChangingEvent()
        {
            EventHandler handler = this.ValueIsChanging;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        public string PropertyName { get { return this._property.Name; } }

        public UserProperty(List<VisualElement> instance, PropertyDescriptor property)
        {
            _instance = instance;  
            _property = property;

            if (_instance != null && _instance.Count > 0)
                for (int i = 0; i < _instance.Count; i++)
                    _instance[i].PropertyChanged += UserProperty_PropertyChanged;
        }

        /// <summary>
        /// Only changes to the property this object wraps are passed on; changes to an element's
        /// other properties are ignored.
        /// </summary>
        void UserProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e != null && e.PropertyName == this.PropertyName)
            {
                this.OnPropertyChanged("Value");
            }
        }

        public virtual void ForceValueChanged()
        {
            this.OnPropertyChanged("Value");
        }

        void instance_PropertyChanged(object sender, System.EventArgs e)
        {
            this.OnPropertyChanged("Value");
        }

        public List<VisualElement> Instance
        {
            get
            {
                return _instance;
            }
        }

        public string TextAlignment
        {
            get
            {
                return Translation.dictionary.Instance["Alignment"];
            }
        }

        public string TextDefault
        {
            get
            {
                return Translation.dictionary.Instance["Default"];
            }
        }

        /// <summary>
        /// A value that cannot be cast to Color throws here, so this is meant for Color-typed
        /// properties.
        /// </summary>
        public SolidColorBrush GetBrush
        {
            get
            {
                SolidColorBrush brush = null;
                // When the elements differ the value is null and no brush is returned.
                object val = this.Value;
                if (val != null)
                {
                    Color col = (Color)val;
                    brush = new SolidColorBrush(col);
                }
                return brush;
            }
        }

        public object Value
        {
            get
            {
                // Expects a non-empty list; the first element sets the candidate value, read
                // through the descriptor.
                object result = this._property.GetValue(this._instance[0]);
                if (this._instance.Count > 1)
                {
                    for (int i = 1; i < this._instance.Count; i++)
                    {
                        // Font values are never compared, so the first element's font is returned
                        // even if the others differ; once result is null, later elements are
                        // skipped.
                        if (result != null && (result is Common.BaseClasses.Font) == false)
                        {
                            // Later elements are read by reflection on their runtime type; an
                            // element without the property does not affect the result.
                            PropertyInfo p = this._instance[i].GetType().GetProperty(this._property.Name);
                            if (p != null)
                            {
                                // For example, widths 10, 10 and 12 give null at the third
                                // element, which shows as mixed.
                                if (!result.Equals(p.GetValue(this._instance[i], null)))
                                {
                                    result = null;
                                }
                            }
                        }
                    }
                }
                return result;
            }
            set
            {
                FireValueIsChangingEvent();

                // The current shared value is read once before the loop, so every element is
                // compared against the same snapshot.
                object retripValue = this.Value;
                foreach (VisualElement element in _instance)
                {
                    // A null value, or one equal to the current shared value, writes nothing and
                    // raises no "Value" change.
                    if (value != null && !value.Equals(retripValue))
                    {
                        Type t = _property.PropertyType;

                        if (t == typeof(object) ||
                            value == null && t.IsClass ||
                            (value != null && t.IsAssignableFrom(value.GetType())))
                        {
                            element.GetType().GetProperty(_property.Name).SetValue(element, value, null);
                        }
                        else
                        {
                            // Values whose type does not fit, such as editor text, go through the
                            // type's converter; if conversion fails, that element keeps its old
                            // value.
                            TypeConverter con = TypeDescriptor.GetConverter(_property.PropertyType);
                            try
                            {
                                object res = con.ConvertFrom(value);
                                element.GetType().GetProperty(_property.Name).SetValue(element, res, null);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // Lets the element refresh its selection border after a change that may
                        // alter its size or position.
                        element.SetBorderSizeAndPositionIfSelected();

                        OnPropertyChanged("Value");
                    }
                }
            }
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                _property.RemoveValueChanged(_instance, instance_PropertyChanged);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public string Description
        {
            get
            {
                // Expects the descriptor to carry a UserPropertyDescription attribute and returns
                // its Desc text.
                return ((UserPropertyDescription)_property.Attributes[typeof(UserPropertyDescription)]).Desc;
            }
        }

    }
}
