using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Condition for user idle events.
    /// </summary>
    [Serializable]
    public class IdleCondition : TriggerConditionBase
    {
        /// <summary>
        /// User id.
        /// </summary>
        public long IdUser{get;set;}

        /// <summary>
        /// Wheater we are looking for idle or non idle state.
        /// </summary>
        public bool IdleState { get; set; }

        /// <summary>
        /// Parameterless constructor kept for serialization.
        /// </summary>
        public IdleCondition() { }
        public IdleCondition(long user, bool val) 
        {
            IdUser = user;
            IdleState = val;
        }


        /// <summary>
        /// IdleContext expected.
        /// </summary>
        /// <param name="triggerContext"></param>
        /// <returns>True if given TriggerContext is IdleContext and user id matches,otherwise <c>False</c> .</returns>
        public override bool CanUseContext(TriggerContextBase triggerContext)
        {
            var context = triggerContext as IdleContext;

            if (context == null)
                return false;
            return IdUser == context.Id;
        }

        public override void SetContext(TriggerContextBase triggerContext)
        {
            var ic = (IdleContext)triggerContext;
            ChangeStateValue(ic.Value);
        }
        
        /// <summary>
        /// Active is true when the reported idle state equals IdleState. Returns true only when
        /// that differs from the previous evaluation. For example, a run of false, true, true gives
        /// changed, changed, unchanged.
        /// </summary>
        public bool ChangeStateValue(bool value)
        {
            Active = IdleState == value;
            var oldS = LastActive;
            var e = Active;

            var conditionStateChanged = !(oldS == e);
            LastActive = Active;
            return conditionStateChanged;
        }

       public override void ResetContext(TriggerContextBase triggerContext)
        {
            Active = false;
        }

        /// <summary>
        /// Casts <c>other</c> to IdleCondition and compares user id's.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override bool Equals(ConditionToken other)
        {
            if (other == null)
                return false;

            if (!(other is IdleCondition))
                return false;
            var v = (IdleCondition)other;
            return IdUser == v.IdUser;
        }
    }
}
