/*
 * Declares an abstract, serializable generic base that holds one protected value of type T. Every
 * read, write and arithmetic operation on that value is left to subclasses, while the constructors
 * only seed it.
 */
using System;

namespace Calsavex.NIS.Common
{
    //###################################################################################################################

    [Serializable]
    public abstract class AtomicBase<T>
    {
        #region Members

        /// <summary>
        /// Backing storage shared by all subclass operations; with the parameterless constructor it
        /// starts as default(T), such as 0 for int or null for a reference type.
        /// </summary>
        protected T _value;

        //===============================================================================================================

        public abstract T Value { get; set; }

        public abstract bool SetValue(T newValue, out T oldValue);

        public abstract bool Add(T value, out T result);
        public abstract bool Substract(T value, out T result);
        public abstract bool Multiply(T value, out T result);
        public abstract bool Divide(T value, out T result);

        public abstract T Negate();

        /// <summary>
        /// These take both operands as arguments, whereas Add and its siblings take only one.
        /// </summary>
        public abstract bool SetSum(T value0, T value1, out T result);
        public abstract bool SetDifference(T value0, T value1, out T result);
        public abstract bool SetProduct(T value0, T value1, out T result);
        public abstract bool SetQuotient(T value0, T value1, out T result);

        #endregion // Members

        #region Constructors

        protected AtomicBase()
        {

        }

        protected AtomicBase(T value)
        {
            _value = value;
        }

        #endregion // Constructors
    }

    //###################################################################################################################
}
