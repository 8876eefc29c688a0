
/*
 * Turns a configured change on typed variables into calls on the shared Variables.Instance
 * registry, passing the target and source ids held by AlterVariableBase. For each kind of change,
 * the generic class checks HasSecondSource to choose one of two forms. Without a second source,
 * the change is applied in place to the target. With one, the result of the two sources is written
 * into the target. AlterBoolVariable, AlterLongVariable and AlterDoubleVariable fix the value type
 * and the variable types their constructors accept. AlterBoolVariable also builds a readable
 * description of the change.
 */
namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Every override forwards only ids, so the actual values are read and written inside
    /// Variables.Instance.
    /// </summary>
    [System.Serializable]
    public class AlterVariableReaction<T> : AlterVariableBase
    {
        #region types
        #endregion

        #region properties
        #endregion

        #region constructor

        /// <summary>
        /// Keeps the type constructible without arguments, next to the full constructor.
        /// </summary>
        public AlterVariableReaction() { }

        /// <summary>
        /// The base stores the target, the change kind and both sources. HasSecondSource, which the
        /// overrides below read, decides between the in-place form and the two-operand form.
        /// </summary>
        public AlterVariableReaction(NumericVariable<T> target, VariableReactionBase.ChangeType change, NumericVariable<T> firstSource, NumericVariable<T> secondSource) 
            : base(target, change, firstSource, secondSource)
        { }
        #endregion

        #region methods

        /////////////////////////////////////////////////////////////////////////////////////////////////
        protected override void OnSetValue()
        {
            // Setting uses only the first source; any second source is ignored here.
            Variables.Instance.SetVariable<T>(this.TargetId, this.FirstSourceId);
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        protected override void OnAddValue()
        {
            // The AddToVariable branch is the in-place form that Desc shows as "A = A op B". The
            // SetSum branch matches "A = B op C", so the target's old value takes no part.
            if (HasSecondSource == false)
                Variables.Instance.AddToVariable<T>(this.TargetId, this.FirstSourceId);
            else
                Variables.Instance.SetSum<T>(this.TargetId, this.FirstSourceId, this.SecondSourceId);
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        protected override void OnSubstractValue()
        {
            // Same split as addition; in the two-source form the first source is the left operand,
            // the order Desc prints.
            if (HasSecondSource == false)
                Variables.Instance.SubstractFromVariable<T>(this.TargetId, this.FirstSourceId);
            else
                Variables.Instance.SetDifference<T>(this.TargetId, this.FirstSourceId, this.SecondSourceId);
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        protected override void OnMultiplyValue()
        {
            if (HasSecondSource == false)
                Variables.Instance.MultiplyVariable<T>(this.TargetId, this.FirstSourceId);
            else
                Variables.Instance.SetProduct<T>(this.TargetId, this.FirstSourceId, this.SecondSourceId);
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        protected override void OnDivideValue()
        {
            // In the two-source form the first source is the dividend and the second the divisor,
            // following the same operand order.
            if (HasSecondSource == false)
                Variables.Instance.DivideVariable<T>(this.TargetId, this.FirstSourceId);
            else
                Variables.Instance.SetQuotient<T>(this.TargetId, this.FirstSourceId, this.SecondSourceId);
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        protected override void OnNegateValue()
        {
            // Negation takes one operand, so HasSecondSource is not consulted.
            Variables.Instance.SetNegatedVariable<T>(this.TargetId, this.FirstSourceId);
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        #endregion
    }
    /////////////////////////////////////////////////////////////////////////////////////////////////
    [System.Serializable]
    public class AlterBoolVariable : AlterVariableReaction<bool>
    {
        #region types
        #endregion

        #region properties
        /// <summary>
        /// Picks one of four layouts, with the operator text coming from ChangeToString. For target
        /// A, first B and second C: NegateValue gives "A = !B" and SetValue gives "A op B" with no
        /// added "=". Without a second source, other changes give "A = A op B"; with one, they give
        /// "A = B op C".
        /// </summary>
        public override string Desc
        {
            get
            {
                if (this.Change == ChangeType.NegateValue)
                    return string.Format("{0} = !{1}",
                        this.TargetName,
                        this.FirstSourceName);
                else if (this.Change == ChangeType.SetValue)
                    return string.Format("{0} {1} {2}",
                        this.TargetName, 
                        ChangeToString(this.Change), 
                        this.FirstSourceName);
                else if (this.HasSecondSource == false)
                    return string.Format("{0} = {1} {2} {3}",
                        this.TargetName,
                        this.TargetName,
                        ChangeToString(this.Change),
                        this.FirstSourceName);
                else
                    return string.Format("{0} = {1} {2} {3}",
                        this.TargetName,
                        this.FirstSourceName,
                        ChangeToString(this.Change),
                        this.SecondSourceName);
            }
        }
        #endregion

        #region constructor
        /// <summary>
        /// Argument-free form kept alongside the typed constructor.
        /// </summary>
        public AlterBoolVariable() { }
        /// <summary>
        /// Accepts only BoolVariable instances for target and sources.
        /// </summary>
        public AlterBoolVariable(BoolVariable target, VariableReactionBase.ChangeType change, BoolVariable fisrtSource, BoolVariable secondSource)
            : base(target, change, fisrtSource, secondSource) { }
        #endregion

        #region methods
        #endregion
    }
    /////////////////////////////////////////////////////////////////////////////////////////////////
    [System.Serializable]
    public class AlterLongVariable : AlterVariableReaction<long>
    {
        #region types
        #endregion

        #region properties
        #endregion

        #region constructor
        public AlterLongVariable() { }
        /// <summary>
        /// The target must be a LongVariable, but either source may be any
        /// NumericVariable&lt;long&gt;.
        /// </summary>
        public AlterLongVariable(LongVariable target, VariableReactionBase.ChangeType change, NumericVariable<long> firstSource, NumericVariable<long> secondSource)
            : base(target, change, firstSource, secondSource) { }
        #endregion
    }
    /////////////////////////////////////////////////////////////////////////////////////////////////
    [System.Serializable]
    public class AlterDoubleVariable : AlterVariableReaction<double>
    {
        #region types
        #endregion

        #region properties
        #endregion

        #region constructor
        public AlterDoubleVariable() { }
        /// <summary>
        /// Target and both sources must all be DoubleVariable instances.
        /// </summary>
        public AlterDoubleVariable(DoubleVariable target, VariableReactionBase.ChangeType change, DoubleVariable firstSource, DoubleVariable secondSource)
            : base(target, change, firstSource, secondSource) { }
        #endregion
    }
    /////////////////////////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////////////////////////////////////////////////////////////////
}
