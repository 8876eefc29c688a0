/*
 * Wraps a NumericVariableBase so a view can bind to its name, logging flag and kind-specific
 * value. Each typed value property matches the wrapped variable's concrete type: it returns a
 * default when the type differs and drops writes outside the variable's inclusive Minimum to
 * Maximum range. Setting VariableType swaps in a new variable of the chosen kind that keeps the
 * old Id and Name. Validation follows IDataErrorInfo: the text stored in Error is reported only
 * for the Name column.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Entities;
using System.ComponentModel;

namespace Calsavex.NIS.Client.Variable
{
    internal class VariableAdapter : BindableBase, IDataErrorInfo, IIdentifiable
    {
        private NumericVariableBase variable;
        private string _error;

        public VariableAdapter(NumericVariableBase variable) : this(variable, false)
        { }

        public VariableAdapter(NumericVariableBase variable, bool isNew)
        {
            IsNew = isNew;
            Variable = variable;
        }

        public override string ToString()
        {
            return Variable?.Name ?? string.Empty;
        }

        public string Error
        {
            get
            {
                return _error;
            }
            set
            {
                if (_error != value)
                {
                    _error = value;
                    // Announces Name, not Error, so a binding on Name asks the indexer again and
                    // shows or clears the new message.
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public bool IsNew { get; set; }

        /// <summary>
        /// Only the Name column carries an error; null for every other column means no error there.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == nameof(Name))
                {
                    return Error;
                }
                return null;
            }
        }

        public NumericVariableBase Variable
        {
            get => variable;
            set
            {
                if (variable != value)
                {
                    variable = value;
                    // Only Name is announced. Views bound to other properties are not told the
                    // wrapped variable changed.
                    OnPropertyChanged(nameof(Name));
                } 
            }
        }

        public string Name
        {
            // Unlike ToString, this reads Variable without a null check, so it needs a non-null
            // Variable.
            get => Variable.Name;
            set
            {
                if (Variable.Name != value)
                {
                    Variable.Name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public bool LoggingChange
        {
            get => Variable.LoggingChange;
            set => Variable.LoggingChange = value;
        }

        #region NumericVariableAdapter
        
        public long LongValue
        {
            get => Variable is LongVariable longVariable ? longVariable.Value : 0;
            set
            {
                // The bounds are inclusive. With Minimum 0 and Maximum 100, setting 150 leaves
                // Value unchanged, and no change is announced either way.
                if (Variable is LongVariable longVariable && longVariable.Minimum <= value && value <= longVariable.Maximum)
                    longVariable.Value = value;
            }
        }
        
        public double DoubleValue
        {
            get => Variable is DoubleVariable doubleVariable ? doubleVariable.Value : 0.0;
            set
            {
                if (Variable is DoubleVariable doubleVariable && doubleVariable.Minimum <= value && value <= doubleVariable.Maximum)
                    doubleVariable.Value = value;
            }
        }

        /// <summary>
        /// Holds the counter's value from the first read of CounterValue. It is used while the
        /// counter binding has a negative CounterId.
        /// </summary>
        long firstValue;
        bool isFirstValueSet;

        public long CounterValue
        {
            get
            {
                // If Variable is not a CounterVariable, this returns firstValue: 0 unless an
                // earlier read captured a value.
                long val = firstValue;
                if (Variable is CounterVariable counterVariable)
                {
                    if (!isFirstValueSet)
                    {
                        firstValue = counterVariable.Value;
                        isFirstValueSet = true;
                    }
                    // A CounterId of -1 is accepted by the CounterData setter. While it is
                    // negative, the value snapshot taken on the first read is shown instead of the
                    // live value.
                    if (CounterData.CounterId >= 0)
                    {
                        val = counterVariable.Value;
                    }
                    else
                    {
                        val = firstValue;
                    }
                }
                return val;
            }
            set
            {
                if (Variable is CounterVariable counterVariable && counterVariable.Minimum <= value && value <= counterVariable.Maximum)
                    counterVariable.Value = value;
            }
        }

        public bool IsTrue
        {
            get => Variable is BoolVariable boolVariable ? boolVariable.Value : false;
            set
            {
                // Both flags are announced because IsFalse is always the negation of IsTrue.
                if (Variable is BoolVariable boolVariable && boolVariable.Value != value)
                {
                    boolVariable.Value = value;
                    OnPropertyChanged(nameof(IsTrue));
                    OnPropertyChanged(nameof(IsFalse));
                }
            }
        }

        public bool IsFalse
        {
            // For a non-bool variable both IsTrue and IsFalse read false.
            get => Variable is BoolVariable boolVariable ? !boolVariable.Value : false;
            set
            {
                if (Variable is BoolVariable boolVariable && boolVariable.Value != !value)
                {
                    boolVariable.Value = !value;
                    OnPropertyChanged(nameof(IsFalse));
                    OnPropertyChanged(nameof(IsTrue));
                }
            }
        }
        #endregion NumericVariableAdapter

        #region VariableViewModel
        public VariableType VariableType
        {
            // Any other type, including a null Variable, is reported as Double.
            get => Variable switch
            {
                BoolVariable _ => VariableType.Bool,
                LongVariable _ => VariableType.Long,
                CounterVariable _ => VariableType.BindToCounter,
                _ => VariableType.Double,
            };
            set
            {
                // A new instance is made even when the kind is unchanged, so the value, limits and
                // counter binding of the old variable are not carried over.
                NumericVariableBase numericVariableBase = value switch
                {
                    VariableType.Bool => new BoolVariable(true),
                    VariableType.Long => new LongVariable(),
                    VariableType.Double => new DoubleVariable(),
                    VariableType.BindToCounter => new CounterVariable(),
                    _ => null,
                };
                numericVariableBase.Owner = ClientInfo.AppClientType;
                // Copying Id and Name from the current variable requires Variable to be non-null.
                // Assigning Variable then raises the Name notification.
                numericVariableBase.Id = Variable.Id;
                numericVariableBase.Name = Variable.Name;
                Variable = numericVariableBase;
            }
        }

        public (long DeviceId, long CounterId, string CounterName) CounterData
        {
            // A non-counter variable reads as (0, 0, empty), so a CounterId of 0 is not by itself
            // proof of a counter binding.
            get => Variable is CounterVariable counterVariable ? (counterVariable.DeviceId, counterVariable.CounterId, counterVariable.CounterName) : (0, 0, string.Empty);
            set
            {
                // Both ids must be -1 or more. If either is lower, the whole tuple is dropped,
                // including CounterName.
                if (Variable is CounterVariable counterVariable && value.DeviceId >= -1 && value.CounterId >= -1)
                {
                    counterVariable.DeviceId = value.DeviceId;
                    counterVariable.CounterId = value.CounterId;
                    counterVariable.CounterName = value.CounterName;
                }
            }
        }

        public long CounterCorrectionId
        {
            // -1 is returned when there is no counter variable.
            get => Variable is CounterVariable counterVariable ? counterVariable.CounterCorrectionId : -1;
            set
            {
                if (Variable is CounterVariable counterVariable)
                {
                    counterVariable.CounterCorrectionId = value;
                }
            }
        }
        #endregion VariableViewModel

        /// <summary>
        /// Needs a non-null Variable.
        /// </summary>
        public long Id => Variable.Id;
    }
}
