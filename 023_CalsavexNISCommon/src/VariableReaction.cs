/*
 * Describes reactions that change a numeric or boolean variable when executed.
 * VariableReactionBase stores the target id and name and the kind of change, and Execute
 * dispatches the change to one of six abstract hooks. ChangeVariableReaction applies a fixed value
 * through Variables.Instance, while AlterVariableBase names up to two source variables instead.
 * Contains and Update let callers find reactions that refer to a variable and refresh stored names
 * after a rename. Desc builds the readable text of each reaction.
 */
using System;
using System.Xml.Serialization;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// The XmlInclude list lets XmlSerializer write and read these derived types through the base
    /// type.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ChangeBoolVariable))]
    [XmlInclude(typeof(ChangeLongVariable))]
    [XmlInclude(typeof(ChangeDoubleVariable))]
    [XmlInclude(typeof(AlterBoolVariable))]
    [XmlInclude(typeof(AlterLongVariable))]
    [XmlInclude(typeof(AlterDoubleVariable))]
    public abstract class VariableReactionBase : CommandReaction
    {
        public long VariableId { get; set; }
        public string VariableName { get; set; }
        public ChangeType Change { get; set; }
        /// <summary>
        /// The short names share numeric values with the names ending in Value, so Set equals
        /// SetValue and so on.
        /// </summary>
        public enum ChangeType
        {
            SetValue,
            AddValue,
            SubstractValue,
            MultiplyValue,
            DivideValue,
            NegateValue,
            [System.Xml.Serialization.XmlIgnore] Set = SetValue,
            [System.Xml.Serialization.XmlIgnore] Add = AddValue,
            [System.Xml.Serialization.XmlIgnore] Subtract = SubstractValue,
            [System.Xml.Serialization.XmlIgnore] Multiply = MultiplyValue,
            [System.Xml.Serialization.XmlIgnore] Divide = DivideValue,
            [System.Xml.Serialization.XmlIgnore] Negate = NegateValue
        }

        public VariableReactionBase() { }
        public VariableReactionBase(NumericVariableBase variable, ChangeType change)
        {
            VariableId = variable.Id;
            VariableName = variable.Name;
            Change = change;
        }

        /// <summary>
        /// Matches only the target; AlterVariableBase also checks its sources.
        /// </summary>
        public virtual bool Contains(long variableId)
        {
            return (VariableId == variableId);
        }
        /// <summary>
        /// Refreshes the stored name only when the id matches and the name differs, and returns
        /// true only in that case, so callers can tell whether anything changed.
        /// </summary>
        public virtual bool Update(NumericVariableBase variable)
        {
            if (VariableId == variable.Id && VariableName != variable.Name)
            {
                VariableName = variable.Name;
                return true;
            }
            return false;
        }
        public override void Execute(object source)
        {
            // A Change value outside the six cases does nothing, and source is not used.
            switch (Change)
            {
                case ChangeType.SetValue:
                    OnSetValue();
                    break;
                case ChangeType.AddValue:
                    OnAddValue();
                    break;
                case ChangeType.SubstractValue:
                    OnSubstractValue();
                    break;
                case ChangeType.MultiplyValue:
                    OnMultiplyValue();
                    break;
                case ChangeType.DivideValue:
                    OnDivideValue();
                    break;
                case ChangeType.NegateValue:
                    OnNegateValue();
                    break;
            }
        }
        protected abstract void OnSetValue();
        protected abstract void OnAddValue();
        protected abstract void OnSubstractValue();
        protected abstract void OnMultiplyValue();
        protected abstract void OnDivideValue();
        protected abstract void OnNegateValue();
        /// <summary>
        /// NegateValue and any other value give an empty string, so each Desc builds negation text
        /// on its own.
        /// </summary>
        protected static string ChangeToString(ChangeType change)
        {
            switch (change)
            {
                case ChangeType.SetValue: return "=";
                case ChangeType.AddValue: return "+";
                case ChangeType.SubstractValue: return "-";
                case ChangeType.MultiplyValue: return "*";
                case ChangeType.DivideValue: return "/";
            }
            return string.Empty;
        }
    }

    [Serializable]
    public class ChangeVariableReaction<T> : VariableReactionBase
    {
        public T Value { get; set; }
        public ChangeVariableReaction() { }
        public ChangeVariableReaction(NumericVariable<T> variable, ChangeType change, T value) : base(variable, change)
        {
            Value = value;
        }

        protected override void OnSetValue()
        {
            // Every operation uses the stored Value and the variable id; the name is only for
            // display.
            Variables.Instance.SetVariable(VariableId, Value);
        }
        protected override void OnAddValue()
        {
            Variables.Instance.AddToVariable(VariableId, Value);
        }
        protected override void OnSubstractValue()
        {
            Variables.Instance.SubstractFromVariable(VariableId, Value);
        }
        protected override void OnMultiplyValue()
        {
            Variables.Instance.MultiplyVariable(VariableId, Value);
        }
        protected override void OnDivideValue()
        {
            Variables.Instance.DivideVariable(VariableId, Value);
        }
        protected override void OnNegateValue()
        {
            // Negation takes only the type argument, so Value is not used.
            Variables.Instance.NegateVariable<T>(VariableId);
        }

        public override string Desc
        {
            get
            {
                // With name X and value 5, negate gives "X = -X", set gives "X = 5" and add gives
                // "X = X + 5".
                if (Change == ChangeType.NegateValue)
                {
                    return string.Format("{0} = -{1}", VariableName, VariableName);
                }
                if (Change == ChangeType.SetValue)
                {
                    return string.Format("{0} {1} {2}", VariableName, VariableReactionBase.ChangeToString(Change), Value);
                }
                return string.Format("{0} = {1} {2} {3}", VariableName, VariableName, VariableReactionBase.ChangeToString(Change), Value);
            }
        }
    }

    [Serializable]
    public class ChangeBoolVariable : ChangeVariableReaction<bool>
    {
        public ChangeBoolVariable() { }
        public ChangeBoolVariable(BoolVariable boolVariable, ChangeType change, bool value) : base(boolVariable, change, value) { }

        public override string Desc
        {
            get
            {
                if (Change == ChangeType.NegateValue)
                {
                    return string.Format("{0} = !{1}", VariableName, VariableName);
                }
                else
                {
                    // Changes other than negation show the value as a translated true or false
                    // text, so SetValue on Flag gives "Flag = " followed by that text.
                    var value = Value ? Translation.Texts.UppercaseTrue : Translation.Texts.UppercaseFalse;
                    return string.Format("{0} {1} {2}", VariableName, VariableReactionBase.ChangeToString(Change), value);
                }
            }
        }
    }

    [Serializable]
    public class ChangeLongVariable : ChangeVariableReaction<long>
    {
        public ChangeLongVariable() { }
        public ChangeLongVariable(LongVariable longVariable, ChangeType change, long value) : base(longVariable, change, value) { }
    }

    [Serializable]
    public class ChangeDoubleVariable : ChangeVariableReaction<double>
    {
        public ChangeDoubleVariable() { }
        public ChangeDoubleVariable(DoubleVariable doubleVariable, ChangeType change, double value) : base(doubleVariable, change, value) { }
    }

    [Serializable]
    public abstract class AlterVariableBase : VariableReactionBase
    {
        public AlterVariableBase() { }
        /// <summary>
        /// The second source is optional; when it is null its id stays 0 and HasSecondSource is
        /// false.
        /// </summary>
        public AlterVariableBase(NumericVariableBase target, ChangeType change, NumericVariableBase firstSource, NumericVariableBase secondSource) : base(target, change)
        {
            FirstSourceId = firstSource.Id;
            FirstSourceName = firstSource.Name;
            if (secondSource != null)
            {
                SecondSourceId = secondSource.Id;
                SecondSourceName = secondSource.Name;
            }
        }

        public long FirstSourceId { get; set; }
        public string FirstSourceName { get; set; }
        public long SecondSourceId { get; set; }
        public string SecondSourceName { get; set; }

        /// <summary>
        /// These aliases are excluded from XML so the target is serialized once, through VariableId
        /// and VariableName.
        /// </summary>
        [XmlIgnore]
        public long TargetId { get => VariableId; set => VariableId = value; }
        [XmlIgnore]
        public string TargetName { get => VariableName; set => VariableName = value; }
        /// <summary>
        /// Any id of 0 or below counts as no second source.
        /// </summary>
        [XmlIgnore]
        public bool HasSecondSource => (SecondSourceId > 0);

        /// <summary>
        /// Matches when the variable is the target or either source.
        /// </summary>
        public override bool Contains(long variableId)
        {
            return (TargetId == variableId || FirstSourceId == variableId || SecondSourceId == variableId);
        }
        public override bool Update(NumericVariableBase variable)
        {
            // The branches are exclusive, so if one id is both the target and a source, only the
            // target name is refreshed.
            if (TargetId == variable.Id)
            {
                if (TargetName != variable.Name)
                {
                    TargetName = variable.Name;
                    return true;
                }
            }
            else if (FirstSourceId == variable.Id)
            {
                if (FirstSourceName != variable.Name)
                {
                    FirstSourceName = variable.Name;
                    return true;
                }
            }
            else if (SecondSourceId == variable.Id)
            {
                if (SecondSourceName != variable.Name)
                {
                    SecondSourceName = variable.Name;
                    return true;
                }
            }
            return false;
        }
        public override string Desc
        {
            get
            {
                // With target T and sources A and B, negate gives "T = -A", set gives "T = A", a
                // single source gives "T = T + A" and two sources give "T = A + B".
                if (Change == ChangeType.NegateValue)
                {
                    return string.Format("{0} = -{1}", TargetName, FirstSourceName);
                }
                else if (Change == ChangeType.SetValue)
                {
                    return string.Format("{0} {1} {2}", TargetName, VariableReactionBase.ChangeToString(Change), FirstSourceName);
                }
                else if (!HasSecondSource)
                {
                    return string.Format("{0} = {1} {2} {3}", TargetName, TargetName, VariableReactionBase.ChangeToString(Change), FirstSourceName);
                }
                return string.Format("{0} = {1} {2} {3}", TargetName, FirstSourceName, VariableReactionBase.ChangeToString(Change), SecondSourceName);
            }
        }
    }
}
