/*
 * Holds the program's bool, long and double variables and applies arithmetic commands to them by
 * id. Each typed variable keeps its value in an atomic holder and reports whether an operation
 * changed it. Variables looks a variable up by id and type, runs the operation and, on a change,
 * calls OnVariableChanged, which tells action triggers, saves if more than 30 minutes have passed
 * since the last timed save, refreshes counters corrected by the variable, broadcasts a copy and
 * may log it. Save(newVariables) merges an edited list into the live one by id, syncing device
 * counters and trigger commands, then broadcasts. Init must supply the device counters factory
 * before counter variables are saved or changed.
 */
using Logs.Enum;
using Calsavex.NIS.Common.Counters;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Translation;
using Utilities;
using Utilities.Communication;
namespace Calsavex.NIS.Common
{
    #region Variable

    /// <summary>
    /// Typed contract behind every concrete variable. The arithmetic methods change the stored
    /// value, give the result through the out parameter and return the change flag their
    /// implementation reports. SetValue instead outputs the previous value.
    /// </summary>
    [Serializable]
    public abstract class NumericVariable<T> : NumericVariableBase, INumericVariable<T>
    {
        #region NumericVariable<T>

        public abstract T Value { get; set; }
        /// <summary>
        /// Reads the negation without changing the variable. SetNegatedVariable uses it to copy a
        /// negated source into a target.
        /// </summary>
        public abstract T NegativeValue { get; }
        public abstract T Minimum { get; }
        public abstract T Maximum { get; }

        /// <summary>
        /// Variables notifies listeners only when this returns true, so the returned flag decides
        /// whether triggers, broadcast and logging happen at all.
        /// </summary>
        public abstract bool SetValue(T newValue, out T oldValue);

        public abstract bool Add(T value, out T result);
        public abstract bool Substract(T value, out T result);
        public abstract bool Multiply(T value, out T result);
        public abstract bool Divide(T value, out T result);

        /// <summary>
        /// Changes the stored value in place and returns the new value. It gives no change flag, so
        /// NegateVariable notifies every time.
        /// </summary>
        public abstract T Negate();

        /// <summary>
        /// These overwrite this variable with a result computed from two operands that the caller
        /// read from other variables. The variable's current value is not an operand.
        /// </summary>
        public abstract bool SetSum(T value0, T value1, out T result);
        public abstract bool SetDifference(T value0, T value1, out T result);
        public abstract bool SetProduct(T value0, T value1, out T result);
        public abstract bool SetQuotient(T value0, T value1, out T result);
        #endregion

        #region CopyCreator

        /// <summary>
        /// Copies name, id and current value into a new instance. OnVariableChanged broadcasts such
        /// a copy instead of the live variable.
        /// </summary>
        public abstract NumericVariable<T> Clone();

        #endregion

        #region Constructor/Destructor
        protected NumericVariable() :
                        base()
        {
        }

        protected NumericVariable(string name) :
                        base(name)
        {
        }

        protected NumericVariable(string name, long id)
            : base(name, id)
        {
        }
        #endregion
    }

    /// <summary>
    /// Boolean stored in an AtomicInt whose parity is the value: odd is true, even is false. This
    /// lets bool arithmetic reuse the integer holder, so if Integer.Add sums, adding true (1) to a
    /// stored 1 gives 2, which reads as false, making Add act like exclusive or.
    /// </summary>
    [Serializable]
    public class BoolVariable : NumericVariable<bool>
    {
        #region Constructor
        /// <summary>
        /// The holder is created up front because the Value setter writes through it. A
        /// parameterless construction followed by setting Value, as the XML serializer does, would
        /// otherwise fail on a null holder.
        /// </summary>
        public BoolVariable() :
                    base()
        {
            Integer = new AtomicInt();
        }

        public BoolVariable(bool value) :
                    base()
        {
            Integer = new AtomicInt(ConvertToInt(value));
        }

        public BoolVariable(string name, bool value) :
                    base(name)
        {
            Integer = new AtomicInt(ConvertToInt(value));
        }

        /// <summary>
        /// Keeps the existing id. Only Clone calls it, so copies keep the original's identity.
        /// </summary>
        BoolVariable(string name, long id, bool value) :
                    base(name, id)
        {
            Integer = new AtomicInt(ConvertToInt(value));
        }
        #endregion

        #region NumericVariable<bool>
        AtomicInt integer;
        /// <summary>
        /// Ignored by XML so the atomic wrapper is not written. The value travels through the
        /// public read/write Value property instead.
        /// </summary>
        [XmlIgnore]
        public AtomicInt Integer
        {
            get { return integer; }
            set { integer = value; }
        }
        public override bool Value
        {
            // Converts through parity, so any odd integer left by arithmetic, such as 3, reads as
            // true.
            get { return ConvertToBool(Integer.Value); }
            set { Integer.Value = ConvertToInt(value); }
        }
        public override bool NegativeValue { get { return !Value; } }
        public override bool Minimum { get { return false; } }
        public override bool Maximum { get { return true; } }

        /// <summary>
        /// Change is judged on the boolean meaning, not the integer. Replacing a stored 2 with 0
        /// writes a different integer, but both read false, so this returns false and no listener
        /// is notified.
        /// </summary>
        public override bool SetValue(bool newValue, out bool oldValue)
        {
            int oldResult;
            Integer.SetValue(ConvertToInt(newValue), out oldResult);
            oldValue = ConvertToBool(oldResult);
            return (oldValue != newValue);
        }

        /// <summary>
        /// The flag is whatever the integer holder reports. The integer result is mapped back
        /// through parity.
        /// </summary>
        public override bool Add(bool value, out bool result)
        {
            int integerResult;
            var hasModified = Integer.Add(ConvertToInt(value), out integerResult);
            result = ConvertToBool(integerResult);
            return hasModified;
        }
        /// <summary>
        /// Subtraction can go negative. For example 0 - 1 gives -1, which ConvertToBool still reads
        /// as true.
        /// </summary>
        public override bool Substract(bool value, out bool result)
        {
            int integerResult;
            var hasModified = Integer.Substract(ConvertToInt(value), out integerResult);
            result = ConvertToBool(integerResult);
            return hasModified;
        }
        /// <summary>
        /// 1 * 1 is the only odd product of 0s and 1s, so on a stored 0 or 1 this acts as logical
        /// and.
        /// </summary>
        public override bool Multiply(bool value, out bool result)
        {
            int integerResult;
            var hasModified = Integer.Multiply(ConvertToInt(value), out integerResult);
            result = ConvertToBool(integerResult);
            return hasModified;
        }
        public override bool Divide(bool value, out bool result)
        {
            int integerResult;
            var hasModified = Integer.Divide(ConvertToInt(value), out integerResult);
            result = ConvertToBool(integerResult);
            return hasModified;
        }

        /// <summary>
        /// Adding 1 flips the parity. A stored 1 becomes 2 (false) and 2 becomes 3 (true), so the
        /// integer keeps growing instead of toggling between 0 and 1. The returned bool is the new
        /// value.
        /// </summary>
        public override bool Negate()
        {
            int result;
            Integer.Add(1, out result);
            return ConvertToBool(result);
        }

        /// <summary>
        /// Bool forms of the pair operations: sum is or, difference is exclusive or, product is
        /// and, and quotient simply takes value0, ignoring value1. Each stores through SetValue, so
        /// the return means the boolean value changed.
        /// </summary>
        public override bool SetSum(bool value0, bool value1, out bool result)
        {
            result = (value0 || value1);
            bool oldResult;
            return SetValue(result, out oldResult);
        }
        public override bool SetDifference(bool value0, bool value1, out bool result)
        {
            result = (value0 != value1);
            bool oldResult;
            return SetValue(result, out oldResult);
        }
        public override bool SetProduct(bool value0, bool value1, out bool result)
        {
            result = (value0 && value1);
            bool oldResult;
            return SetValue(result, out oldResult);
        }
        public override bool SetQuotient(bool value0, bool value1, out bool result)
        {
            result = value0;
            bool oldResult;
            return SetValue(result, out oldResult);
        }
        #endregion

        #region CopyCreator

        /// <summary>
        /// The private constructor keeps Id, so the clone stands for the same variable.
        /// </summary>
        public override NumericVariable<bool> Clone()
        {
            return new BoolVariable(Name, Id, Value);
        }

        #endregion
        #region Converter
        /// <summary>
        /// The cast to uint makes negative integers readable by parity too. -1 becomes 4294967295,
        /// which is odd, so true; a signed -1 % 2 would give -1 and never equal 1.
        /// </summary>
        static bool ConvertToBool(int value)
        {
            return ((uint)value) % 2 == 1;
        }

        static int ConvertToInt(bool value)
        {
            return (value ? 1 : 0);
        }
        #endregion
    }

    /// <summary>
    /// Long variable that passes every operation straight to an AtomicLong. Both the change flags
    /// and the results come from that holder.
    /// </summary>
    [Serializable]
    public class LongVariable : NumericVariable<long>
    {
        #region Constructor
        public LongVariable() :
                    base()
        {
            // The holder must exist before the Value setter writes through it, as after
            // parameterless construction by a serializer.
            Integer = new AtomicLong();
        }

        public LongVariable(string name, long value) :
                    base(name)
        {
            Integer = new AtomicLong(value);
        }

        /// <summary>
        /// Used only by Clone to keep the id.
        /// </summary>
        LongVariable(string name, long id, long value) :
                    base(name, id)
        {
            Integer = new AtomicLong(value);
        }
        #endregion

        #region NumericVariable<long>
        AtomicLong integer;
        /// <summary>
        /// Ignored by XML; the number is serialized through Value.
        /// </summary>
        [XmlIgnore]
        public AtomicLong Integer
        {
            get { return integer; }
            set { integer = value; }
        }


        public override long Value { get { return Integer.Value; } set { Integer.Value = value; } }
        /// <summary>
        /// -long.MinValue has no positive counterpart; in an unchecked context it yields
        /// long.MinValue again.
        /// </summary>
        public override long NegativeValue { get { return -Value; } }
        /// <summary>
        /// The bounds are the full long range.
        /// </summary>
        public override long Minimum { get { return long.MinValue; } }
        public override long Maximum { get { return long.MaxValue; } }

        public override bool SetValue(long newValue, out long oldValue)
        {
            return Integer.SetValue(newValue, out oldValue);
        }

        public override bool Add(long value, out long result)
        {
            return Integer.Add(value, out result);
        }
        public override bool Substract(long value, out long result)
        {
            return Integer.Substract(value, out result);
        }
        public override bool Multiply(long value, out long result)
        {
            return Integer.Multiply(value, out result);
        }
        public override bool Divide(long value, out long result)
        {
            return Integer.Divide(value, out result);
        }

        public override long Negate()
        {
            return Integer.Negate();
        }

        public override bool SetSum(long value0, long value1, out long result)
        {
            return Integer.SetSum(value0, value1, out result);
        }

        public override bool SetDifference(long value0, long value1, out long result)
        {
            return Integer.SetDifference(value0, value1, out result);
        }

        public override bool SetProduct(long value0, long value1, out long result)
        {
            return Integer.SetProduct(value0, value1, out result);
        }

        public override bool SetQuotient(long value0, long value1, out long result)
        {
            return Integer.SetQuotient(value0, value1, out result);
        }
        #endregion

        #region CopyCreator

        public override NumericVariable<long> Clone()
        {
            return new LongVariable(Name, Id, Value);
        }

        #endregion
    }
    /// <summary>
    /// Double variable using the same delegation as LongVariable, over an AtomicDouble.
    /// </summary>
    [Serializable]
    public class DoubleVariable : NumericVariable<double>
    {
        #region Constructor
        public DoubleVariable() :
                    base()
        {
            Real = new AtomicDouble();
        }

        public DoubleVariable(double value) :
                    base()
        {
            Real = new AtomicDouble(value);
        }

        public DoubleVariable(string name, double value) :
                    base(name)
        {
            Real = new AtomicDouble(value);
        }

        /// <summary>
        /// Used only by Clone to keep the id.
        /// </summary>
        DoubleVariable(string name, long id, double value) :
                    base(name, id)
        {
            Real = new AtomicDouble(value);
        }
        #endregion
        #region NumericVariable
        public override double Value { get { return Real.Value; } set { Real.Value = value; } }
        public override double NegativeValue { get { return -Value; } }
        /// <summary>
        /// double.MinValue is the most negative finite double, not the smallest positive one.
        /// </summary>
        public override double Minimum { get { return double.MinValue; } }
        public override double Maximum { get { return double.MaxValue; } }

        AtomicDouble _real;
        /// <summary>
        /// Ignored by XML; the number is serialized through Value.
        /// </summary>
        [XmlIgnore]
        public AtomicDouble Real
        {
            get { return _real; }
            set { _real = value; }
        }

        public override bool SetValue(double value, out double result)
        {
            return Real.SetValue(value, out result);
        }

        public override bool Add(double value, out double result)
        {
            return Real.Add(value, out result);
        }
        public override bool Substract(double value, out double result)
        {
            return Real.Substract(value, out result);
        }
        public override bool Multiply(double value, out double result)
        {
            return Real.Multiply(value, out result);
        }
        public override bool Divide(double value, out double result)
        {
            return Real.Divide(value, out result);
        }

        public override double Negate()
        {
            return Real.Negate();
        }

        public override bool SetSum(double value0, double value1, out double result)
        {
            return Real.SetSum(value0, value1, out result);
        }

        public override bool SetDifference(double value0, double value1, out double result)
        {
            return Real.SetDifference(value0, value1, out result);
        }

        public override bool SetProduct(double value0, double value1, out double result)
        {
            return Real.SetProduct(value0, value1, out result);
        }

        public override bool SetQuotient(double value0, double value1, out double result)
        {
            return Real.SetQuotient(value0, value1, out result);
        }
        #endregion
        #region CopyCreator

        public override NumericVariable<double> Clone()
        {
            return new DoubleVariable(Name, Id, Value);
        }

        #endregion
    }
    #endregion
    /// <summary>
    /// Configuration-owned list of all variables, with the by-id command layer that other parts
    /// call to read, combine and store variable values.
    /// </summary>
    [Serializable]
    public class Variables : OwnerItemsConfiguration<Variables, NumericVariableBase, VariablesXml>
    {
        /// <summary>
        /// Set only by Init. Save, the Manage helpers and OnVariableChanged use it whenever counter
        /// variables are added, moved, removed or corrected, so Init must run before any of those.
        /// </summary>
        IDeviceCountersFactory<DeviceCounters, CountersReceiver> _deviceCounters;
        /// <summary>
        /// Time of the last timed save. It is set on instance creation and by OnVariableChanged,
        /// which saves again once more than 30 minutes have passed.
        /// </summary>
        DateTime _saveTime;
        #region Ctor
        public Variables()
        {
        }
        #endregion

        #region OwnerItemsConfiguration
        /// <summary>
        /// VariableList is the serialized name of the list. Items exposes the same list to the base
        /// class and is ignored by XML, so the list is written once.
        /// </summary>
        public List<NumericVariableBase> VariableList { get; set; }

        [XmlIgnore]
        public override List<NumericVariableBase> Items
        {
            get { return VariableList; }
            set { VariableList = value; }
        }

        protected override bool CreateAlways
        {
            get
            {
                return true;
            }
        }

        public void Init(IDeviceCountersFactory<DeviceCounters,CountersReceiver> deviceCounters)
        {
            _deviceCounters = deviceCounters;
        }

        /// <summary>
        /// Sets each matching variable to default(T), meaning false, 0 or 0.0, directly through
        /// Value. No trigger fires, nothing is broadcast and nothing is saved. Ids that are missing
        /// or hold another type are skipped.
        /// </summary>
        public void ResetVariableValue<T>(IEnumerable<long> variableIds)
        {
            foreach (var variableId in variableIds)
            {
                var value = GetVariable<T>(variableId);
                if (value != null)
                {
                    value.Value = default(T);
                }
            }
        }

        /// <summary>
        /// Marks each counter-backed variable as unbound and logs that once; a counter already
        /// flagged is skipped, so repeating the call logs nothing new. The save after the loop runs
        /// even when no flag changed.
        /// </summary>
        public void DeleteCounterBinding<T>(IEnumerable<long> variableIds)
        {
            foreach (var variableId in variableIds)
            {
                var value = GetVariable<T>(variableId);
                if (value != null && (value as CounterVariable) is CounterVariable counter &&  !counter.CounterIsRemoved)
                {
                        counter.CounterIsRemoved = true;
                        Kernel.Instance.AddLog(new VirtualVariableLog(variableId));
                }
            }
            Save();
        }

        /// <summary>
        /// Copies the source's value into the target. Both ids must exist with type T, and
        /// listeners hear the new value only if the target reports a change.
        /// </summary>
        public void SetVariable<T>(long targetId, long sourceId)
        {
            var target = GetVariable<T>(targetId);
            if (target != null)
            {
                var source = GetVariable<T>(sourceId);
                if (source != null)
                {
                    var newValue = source.Value;
                    T oldValue;
                    if (target.SetValue(newValue, out oldValue))
                    {
                        OnVariableChanged(target, newValue);
                    }
                }
            }
        }

        /// <summary>
        /// Logs the present value on request, but only for variables with LoggingChange off; those
        /// with it on are already logged on each change by OnVariableChanged. The type checks run
        /// in order and a later match overwrites an earlier text. A variable matching none is
        /// logged with no value text.
        /// </summary>
        public void LoggedCurrentValue(long variableId)
        {
            var variable = GetVariable(variableId);
            if (variable != null)
            {
                if (variable.LoggingChange == false)
                {
                    string value = string.Empty;
                    {
                        var v = variable as BoolVariable;
                        if (v != null)
                        {
                            bool boolValue = v.Value;
                            value = string.Format("{0}", boolValue);
                        }
                    }
                    {
                        var v = variable as DoubleVariable;
                        if (v != null)
                        {
                            double doubleValue = v.Value;
                            value = string.Format("{0}", doubleValue);
                        }
                    }
                    {
                        var v = variable as LongVariable;
                        if (v != null)
                        {
                            long longValue = v.Value;
                            value = string.Format("{0}", longValue);
                        }
                    }
                    {
                        var v = variable as CounterVariable;
                        if (v != null)
                        {
                            long counterValue = v.Value;
                            value = string.Format("{0}", counterValue);
                        }
                    }
                    LoggedCurrentValue(variable.Id, variable.Name, value);
                }
            }
        }

        /// <summary>
        /// Sets a literal value; listeners hear of it only when the value changed.
        /// </summary>
        public void SetVariable<T>(long variableId, T value)
        {
            var target = GetVariable<T>(variableId);
            T oldValue;
            if (target != null && target.SetValue(value, out oldValue))
            {
                OnVariableChanged(target, value);
            }
        }

        /// <summary>
        /// Arithmetic commands with a literal operand. Listeners receive the result the holder
        /// gives back, and only when it reports a change; a missing or mistyped id does nothing.
        /// </summary>
        public void AddToVariable<T>(long variableId, T value)
        {
            var target = GetVariable<T>(variableId);
            T retValue;
            if (target != null && target.Add(value, out retValue))
            {
                OnVariableChanged(target, retValue);
            }
        }

        /// <summary>
        /// Source-operand form: the source's value is read once before the target is changed. The
        /// out value handed to OnVariableChanged is the operation's result, not the target's
        /// earlier value.
        /// </summary>
        public void AddToVariable<T>(long targetId, long sourceId)
        {
            var target = GetVariable<T>(targetId);
            if (target != null)
            {
                var source = GetVariable<T>(sourceId);
                if (source != null)
                {
                    var newValue = source.Value;
                    T oldValue;
                    if (target.Add(newValue, out oldValue))
                    {
                        OnVariableChanged(target, oldValue);
                    }
                }
            }
        }

        public void SubstractFromVariable<T>(long variableId, T value)
        {
            var target = GetVariable<T>(variableId);
            T retValue;
            if (target != null && target.Substract(value, out retValue))
            {
                OnVariableChanged(target, retValue);
            }
        }

        public void SubstractFromVariable<T>(long targetId, long sourceId)
        {
            var target = GetVariable<T>(targetId);
            if (target != null)
            {
                var source = GetVariable<T>(sourceId);
                if (source != null)
                {
                    var newValue = source.Value;
                    T oldValue;
                    if (target.Substract(newValue, out oldValue))
                    {
                        OnVariableChanged(target, oldValue);
                    }
                }
            }
        }

        public void MultiplyVariable<T>(long variableId, T value)
        {
            var target = GetVariable<T>(variableId);
            T retValue;
            if (target != null && target.Multiply(value, out retValue))
            {
                OnVariableChanged(target, retValue);
            }
        }

        /// <summary>
        /// Because the source is read first, target and source may be the same id. A long 3
        /// multiplied by itself this way becomes 9.
        /// </summary>
        public void MultiplyVariable<T>(long targetId, long sourceId)
        {
            var target = GetVariable<T>(targetId);
            if (target != null)
            {
                var source = GetVariable<T>(sourceId);
                if (source != null)
                {
                    var newValue = source.Value;
                    T oldValue;
                    if (target.Multiply(newValue, out oldValue))
                    {
                        OnVariableChanged(target, oldValue);
                    }
                }
            }
        }

        public void DivideVariable<T>(long variableId, T value)
        {
            var target = GetVariable<T>(variableId);
            T retValue;
            if (target != null && target.Divide(value, out retValue))
            {
                OnVariableChanged(target, retValue);
            }
        }

        public void DivideVariable<T>(long targetId, long sourceId)
        {
            var target = GetVariable<T>(targetId);
            if (target != null)
            {
                var source = GetVariable<T>(sourceId);
                if (source != null)
                {
                    var newValue = source.Value;
                    T oldValue;
                    if (target.Divide(newValue, out oldValue))
                    {
                        OnVariableChanged(target, oldValue);
                    }
                }
            }
        }

        /// <summary>
        /// Notifies unconditionally, because Negate returns no change flag. A long holding 0 is
        /// still broadcast and passed to triggers after negation.
        /// </summary>
        public void NegateVariable<T>(long variableId)
        {
            var target = GetVariable<T>(variableId);
            if (target != null)
            {
                var retValue = target.Negate();
                OnVariableChanged(target, retValue);
            }
        }

        /// <summary>
        /// Stores the source's negation in the target and notifies only on a change. With the same
        /// id for both, a long 5 becomes -5 and a bool flips.
        /// </summary>
        public void SetNegatedVariable<T>(long targetId, long sourceId)
        {
            var target = GetVariable<T>(targetId);
            if (target != null)
            {
                var source = GetVariable<T>(sourceId);
                if (source != null)
                {
                    var newValue = source.NegativeValue;
                    T oldValue;
                    if (target.SetValue(newValue, out oldValue))
                    {
                        OnVariableChanged(target, newValue);
                    }
                }
            }
        }

        /// <summary>
        /// Target becomes first plus second. The three ids may coincide, since both operands are
        /// read before the target is written, and listeners hear the result only if the target
        /// changed.
        /// </summary>
        public void SetSum<T>(long targetId, long firstSourceId, long secondSourceId)
        {
            var target = GetVariable<T>(targetId);
            if (target != null)
            {
                var firstSource = GetVariable<T>(firstSourceId);
                if (firstSource != null)
                {
                    var secondSource = GetVariable<T>(secondSourceId);
                    if (secondSource != null)
                    {
                        var firstNewValue = firstSource.Value;
                        var secondNewValue = secondSource.Value;
                        T retValue;
                        if (target.SetSum(firstNewValue, secondNewValue, out retValue))
                        {
                            OnVariableChanged(target, retValue);
                        }
                    }
                }
            }
        }

        public void SetDifference<T>(long targetId, long firstSourceId, long secondSourceId)
        {
            var target = GetVariable<T>(targetId);
            if (target != null)
            {
                var firstSource = GetVariable<T>(firstSourceId);
                if (firstSource != null)
                {
                    var secondSource = GetVariable<T>(secondSourceId);
                    if (secondSource != null)
                    {
                        var firstNewValue = firstSource.Value;
                        var secondNewValue = secondSource.Value;
                        T retValue;
                        if (target.SetDifference(firstNewValue, secondNewValue, out retValue))
                        {
                            OnVariableChanged(target, retValue);
                        }
                    }
                }
            }
        }

        public void SetProduct<T>(long targetId, long firstSourceId, long secondSourceId)
        {
            var target = GetVariable<T>(targetId);
            if (target != null)
            {
                var firstSource = GetVariable<T>(firstSourceId);
                if (firstSource != null)
                {
                    var secondSource = GetVariable<T>(secondSourceId);
                    if (secondSource != null)
                    {
                        var firstNewValue = firstSource.Value;
                        var secondNewValue = secondSource.Value;
                        T retValue;
                        if (target.SetProduct(firstNewValue, secondNewValue, out retValue))
                        {
                            OnVariableChanged(target, retValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For bools the quotient is simply the first operand; for long and double the holder
        /// computes it.
        /// </summary>
        public void SetQuotient<T>(long targetId, long firstSourceId, long secondSourceId)
        {
            var target = GetVariable<T>(targetId);
            if (target != null)
            {
                var firstSource = GetVariable<T>(firstSourceId);
                if (firstSource != null)
                {
                    var secondSource = GetVariable<T>(secondSourceId);
                    if (secondSource != null)
                    {
                        var firstNewValue = firstSource.Value;
                        var secondNewValue = secondSource.Value;
                        T retValue;
                        if (target.SetQuotient(firstNewValue, secondNewValue, out retValue))
                        {
                            OnVariableChanged(target, retValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges an edited list into the live one by id instead of replacing it. Existing
        /// instances are updated in place and new ones appended. Any id absent from newVariables is
        /// dropped, because only changed and added items go into the list given to base.Save. A
        /// null list is logged and returns false without touching any state.
        /// </summary>
        public override bool Save(List<NumericVariableBase> newVariables)
        {
            var result = false;
            if (newVariables == null)
            {
                LogsTools.AddLogToFile("Save variables communication error");
            }
            else
            {
                List<NumericVariableBase> removeList;
                List<NumericVariableBase> addList;
                List<(NumericVariableBase OldVariable, NumericVariableBase NewVariable)> changeList;
                var changedCounters = new List<long>();
                var flagVariableCommandChanged = false;
                // The lock is the same one OnVariableChanged takes for its timed save, so the
                // merge and that save do not interleave.
                lock (SyncRoot)
                {
                    PartitionVariables(VariableList, newVariables, out removeList, out addList, out changeList);
                    var list = new List<NumericVariableBase>(changeList.Count + addList.Count);
                    foreach (var item in changeList)
                    {
                        // A rename must reach the trigger commands that use this variable. The
                        // call stands left of || so it runs for every rename even once the flag is
                        // true, and triggers are saved once at the end.
                        if (item.OldVariable.Name != item.NewVariable.Name)
                        {
                            item.OldVariable.Name = item.NewVariable.Name;
                            flagVariableCommandChanged = ActionTriggers.Instance.UpdateVariableCommands(item.OldVariable) ||
                                flagVariableCommandChanged;
                        }
                        if (item.OldVariable.LoggingChange != item.NewVariable.LoggingChange)
                        {
                            item.OldVariable.LoggingChange = item.NewVariable.LoggingChange;
                        }
                        // ManageChangeVariable compares the old and new counter bindings, so it
                        // must run before the lines below copy DeviceId and CounterId onto the old
                        // instance; after the copy both would match and no counter would move. It
                        // also clears CounterIsRemoved on the new instance, which the copy below
                        // carries over.
                        changedCounters.AddRange(ManageChangeVariable(item));
                        if ((item.OldVariable as CounterVariable) is CounterVariable oldVariable)
                        {
                            if ((item.NewVariable as CounterVariable) is CounterVariable newVariable)
                            {
                                if (oldVariable.DeviceId != newVariable.DeviceId)
                                {
                                    (item.OldVariable as CounterVariable).DeviceId = newVariable.DeviceId;
                                }
                                if (oldVariable.CounterId != newVariable.CounterId)
                                {
                                    (item.OldVariable as CounterVariable).CounterId = newVariable.CounterId;
                                }
                                if (oldVariable.CounterCorrectionId != newVariable.CounterCorrectionId)
                                {
                                    (item.OldVariable as CounterVariable).CounterCorrectionId = newVariable.CounterCorrectionId;
                                }
                                if (oldVariable.CounterIsRemoved != newVariable.CounterIsRemoved)
                                {
                                    (item.OldVariable as CounterVariable).CounterIsRemoved = newVariable.CounterIsRemoved;
                                }
                            }
                        }
                        // The updated old instance, not the incoming one, is what gets stored.
                        list.Add(item.OldVariable);
                    }
                    changedCounters.AddRange(ManageAddVariable(addList));
                    list.AddRange(addList);
                    // Only changed and added items are passed, so removed variables drop out of
                    // the saved list here.
                    result = base.Save(list);
                }
                // Counter updates, unbinding, trigger cleanup and the broadcast all run after the
                // lock is released.
                if (changedCounters.Count > 0)
                {
                    _deviceCounters.SendUpdate(changedCounters);
                }
                if (removeList != null)
                {
                    // Each removed counter variable is unbound from its device counter, and every
                    // removed variable loses its trigger commands.
                    foreach (var item in removeList)
                    {
                        var counter = item as CounterVariable;
                        if (counter != null)
                        {
                            _deviceCounters.Remove(counter.DeviceId, counter.CounterId, counter.Id, true);
                        }
                        flagVariableCommandChanged = ActionTriggers.Instance.RemoveVariableCommands(item.Id) ||
                            flagVariableCommandChanged;
                    }
                }
                if(flagVariableCommandChanged)
                {
                    ActionTriggers.Instance.Save();
                }
                
                // Broadcasts UpdateVariable with no payload after every non-null merge, whatever
                // base.Save returned. This differs from the per-variable copy sent by
                // OnVariableChanged.
                Kernel.Instance.Connections.SendToAll(MessageType.UpdateVariable, null);
            }

            return result;
        }

        /// <summary>
        /// Registers newly added counter variables in two passes. First each distinct positive
        /// device id that resolves to an app object gets a DeviceCounters entry, all in one call.
        /// Then every counter is added to its device, including counters whose device id is 0 or
        /// less. It returns one device id per counter with repeats, so two counters on device 7
        /// give {7, 7}.
        /// </summary>
        IEnumerable<long> ManageAddVariable(List<NumericVariableBase> addList)
        {
            var list = new List<long>();
            var counterList = addList.OfType<CounterVariable>();
            if (counterList.Count() > 0)
            {
                var counterDevIds = counterList.Select(c => c.DeviceId).Where(id => id > 0).Distinct();
                var devices = new List<DeviceCounters>();
                foreach (var item in counterDevIds)
                {
                    var device = AppObjects.Instance.GetAppObjectById(item);
                    if (device != null)
                    {
                        devices.Add(new DeviceCounters(device));
                    }
                }
                if (devices.Count() > 0)
                {
                    _deviceCounters.Add(devices);
                }
                foreach (var item in counterList)
                {
                    _deviceCounters.Add(item.DeviceId, new Counter(item.CounterId, item.CounterName, item.Value, item.Id));
                    list.Add(item.DeviceId);
                }
            }
            return list;
        }

        /// <summary>
        /// Moves a counter binding when an edit changed it and returns the device ids whose
        /// counters were touched. Pairs that are not both counter variables return an empty list.
        /// </summary>
        IEnumerable<long> ManageChangeVariable((NumericVariableBase OldVariable, NumericVariableBase NewVariable) change)
        {
            var list = new List<long>();
            var oldVariable = change.OldVariable as CounterVariable;
            if (oldVariable != null)
            {
                var newVariable = change.NewVariable as CounterVariable;
                if (newVariable != null)
                {
                    // Device changed: unbind from the old device, register the new device if it
                    // resolves, then bind the counter there, or log a VirtualVariableLog when
                    // there is no counter id. For example, device 3 to 8 with counter 5 removes it
                    // on 3, adds device 8 and counter 5 on it, and returns {3, 8}.
                    if (oldVariable.DeviceId != newVariable.DeviceId)
                    {
                        if (oldVariable.DeviceId >= 0)
                        {
                            _deviceCounters.Remove(oldVariable.DeviceId, oldVariable.CounterId, oldVariable.Id, true);
                            list.Add(oldVariable.DeviceId);
                        }
                        if (newVariable.DeviceId >= 0)
                        {
                            var device = AppObjects.Instance.GetAppObjectById(newVariable.DeviceId);
                            if (device != null)
                            {
                                _deviceCounters.Add(new DeviceCounters(device));
                                list.Add(newVariable.DeviceId);
                            }
                        }
                        if (newVariable.CounterId >= 0)
                        {
                            var counter = new Counter(newVariable.CounterId, newVariable.CounterName, newVariable.Value, newVariable.Id);
                            _deviceCounters.Add(newVariable.DeviceId, counter);
                        }
                        else
                        {
                            Kernel.Instance.AddLog(new VirtualVariableLog(newVariable.Id));
                        }
                        newVariable.CounterIsRemoved = false;
                    }
                    // Same device, new counter id: only the counter is swapped. Device 4 with
                    // counter 2 changed to 5 removes 2 on 4, adds 5 on 4 and returns {4}. No id is
                    // returned when the new counter id is below 0.
                    if (oldVariable.DeviceId == newVariable.DeviceId && oldVariable.CounterId != newVariable.CounterId)
                    {
                        if (oldVariable.CounterId >= 0)
                        {
                            _deviceCounters.Remove(oldVariable.DeviceId, oldVariable.CounterId, oldVariable.Id, false);
                        }
                        if (newVariable.CounterId >= 0)
                        {
                            var counter = new Counter(newVariable.CounterId, newVariable.CounterName, newVariable.Value, newVariable.Id);
                            _deviceCounters.Add(newVariable.DeviceId, counter);
                            list.Add(newVariable.DeviceId);
                        }
                        newVariable.CounterIsRemoved = false;
                    }
                }
            }
            list.Distinct();
            return list;
        }

        /// <summary>
        /// Common tail of every change that is reported. Triggers hear the new value first. Then,
        /// under SyncRoot, a save runs if more than 30 minutes have passed since the last timed
        /// one, so frequent changes are persisted at most once per 30 minutes.
        /// </summary>
        void OnVariableChanged<T>(NumericVariable<T> variable, T value)
        {
            ActionTriggers.Instance.OnVariableChanged(variable.Id, value);
            lock (SyncRoot)
            {
                var now = DateTime.Now;
                if (now - _saveTime > TimeSpan.FromMinutes(30))
                {
                    _saveTime = now;
                    Save();
                }
            }
            // A long variable can serve as the correction for counter variables through
            // CounterCorrectionId. Each counter naming it is refreshed on its device.
            if (variable is LongVariable && VariableList.Any(v=> v is CounterVariable cur && cur.CounterCorrectionId == variable.Id))
            {
                foreach (var counter in VariableList.OfType<CounterVariable>().Where(c => c.CounterCorrectionId == variable.Id))
                {
                    _deviceCounters.Refresh(counter.DeviceId, counter.CounterId, counter.Id);
                }
            }
            // The broadcast carries a clone whose Value is overwritten with the passed value, so
            // the live variable itself is not sent.
            var variableToSend = variable.Clone();
            variableToSend.Value = value;
            Kernel.Instance.Connections.SendToAll(MessageType.UpdateVariable, variableToSend);
            // Only variables flagged LoggingChange are logged here. Unflagged ones are logged only
            // through the public LoggedCurrentValue.
            if (variable.LoggingChange == true)
            {
                LoggedCurrentValue(variable.Id, variable.Name, string.Format("{0}", variableToSend.Value));
            }
        }

        void LoggedCurrentValue(long variableId, string variableName, string variableValue)
        {
            Kernel.Instance.AddLog(new VirtualVariableLog(variableId, variableName, variableValue));
        }

        /// <summary>
        /// Matches on id and runtime type together. An id that exists but holds another type
        /// returns null, so SetVariable&lt;long&gt; on a bool variable's id does nothing. With
        /// duplicate ids, the first entry of type T wins.
        /// </summary>
        NumericVariable<T> GetVariable<T>(long variableId)
        {
            return VariableList.
                Where(v => v.Id == variableId && v is NumericVariable<T>).
                Select(v => (NumericVariable<T>)v).
                FirstOrDefault();
        }
        /// <summary>
        /// Untyped lookup by id, for callers that branch on the concrete type themselves.
        /// </summary>
        NumericVariableBase GetVariable(long variableId)
        {
            return VariableList.
                Where(v => v.Id == variableId).
                FirstOrDefault();
        }

        /// <summary>
        /// Matches by Id only: old {1, 2} and new {2, 3} give remove {1}, change {(2, 2)} and add
        /// {3}. Each lookup scans the other list, so the cost grows with the product of their
        /// sizes. A second new entry with an id that already exists is neither added nor paired, so
        /// it is dropped.
        /// </summary>
        static void PartitionVariables(List<NumericVariableBase> oldList, List<NumericVariableBase> newList,
                                        out List<NumericVariableBase> removeList, out List<NumericVariableBase> addList,
                                        out List<(NumericVariableBase OldVariable, NumericVariableBase NewVariable)> changeList)
        {
            removeList = new List<NumericVariableBase>();
            addList = new List<NumericVariableBase>();
            changeList = new List<(NumericVariableBase OldVariable, NumericVariableBase NewVariable)>();

            foreach (var oldVariable in oldList)
            {
                var newVariable = newList.
                    FirstOrDefault(n => n.Id == oldVariable.Id);
                if (newVariable != null)
                {
                    changeList.Add((oldVariable, newVariable));
                }
                else
                {
                    removeList.Add(oldVariable);
                }
            }

            foreach (var newVariable in newList)
            {
                var oldVariable = oldList.
                    FirstOrDefault(o => o.Id == newVariable.Id);
                if (oldVariable == null)
                {
                    addList.Add(newVariable);
                }
            }
        }

        #endregion
        /// <summary>
        /// Starting the timer here keeps the first change from triggering an immediate save. An
        /// unset DateTime would make the 30-minute check true at once.
        /// </summary>
        protected override void OnInstanceCreated(bool isDefault)
        {
            base.OnInstanceCreated(isDefault);
            _saveTime = DateTime.Now;
        }
    }
}
