/*
 * Thread-safe number holders for int, long and double, built on the _value field that AtomicBase
 * declares. Plain reads and writes use volatile access. Integer Add and Substract use a single
 * Interlocked.Add. Multiply, divide, negate and all double arithmetic use a retry loop: it reads
 * Value, computes the result and stores it with CompareExchange only if no other thread changed
 * the field in between. Most operations return whether the stored value changed. A zero divisor
 * does not throw; the result saturates to the type's maximum or minimum by the dividend's sign,
 * and the double holder also replaces NaN and infinities with finite values.
 */
using System;
using System.Threading;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AtomicInt : AtomicBase<int>
    {
        public AtomicInt()
        {
        }

        public AtomicInt(int value) : base(value)
        {
        }

        public override int Value
        {
            get =>Thread.VolatileRead(ref _value);
            set => Thread.VolatileWrite(ref _value, value);
        }

        /// <summary>
        /// Exchange returns the previous value, so the result is true only when newValue differs
        /// from what was stored; storing 5 over 5 gives false.
        /// </summary>
        public override bool SetValue(int newValue, out int oldValue)
        {
            oldValue = Interlocked.Exchange(ref _value, newValue);
            return oldValue != newValue;
        }

        public override bool Add(int value, out int result)
        {
            // Interlocked.Add returns the sum. A nonzero addend always changes a two's-complement
            // value, even when it wraps, so value != 0 reports the change.
            result = Interlocked.Add(ref _value, value);
            return value != 0;
        }

        public override bool Substract(int value, out int result)
        {
            result = Interlocked.Add(ref _value, -value);
            return value != 0;
        }

        public override bool Multiply(int value, out int result)
        {
            int v, vOld;
            int v1;
            // CompareExchange writes v1 only if the field still holds v, and returns what it
            // found. If another thread wrote in between, vOld differs and the product is
            // recomputed from the fresh value.
            do
            {
                v = Value;
                v1 = v * value;

                vOld = Interlocked.CompareExchange(ref _value, v1, v);
            } while (v != vOld);

            result = v1;
            return v != v1;
        }

        public override bool Divide(int value, out int result)
        {
            int v, vOld;
            int v1;

            // A zero divisor saturates instead of throwing: 5 becomes int.MaxValue, -5 becomes
            // int.MinValue and 0 stays 0. The value is read once and the result is stored with
            // SetValue, whose return reports the change.
            if (value == 0)
            {
                v = Value;
                if (v > 0)
                    v1 = int.MaxValue;
                else if (v < 0)
                    v1 = int.MinValue;
                else
                    v1 = 0;

                result = v1;
                return SetValue(v1, out _);
            }

            do
            {
                v = Value;
                // Integer division truncates toward zero, so 7 by 2 stores 3 and -7 by 2 stores
                // -3.
                v1 = v / value;

                vOld = Interlocked.CompareExchange(ref _value, v1, v);
            } while (v != vOld);

            result = v1;
            return v != v1;
        }

        /// <summary>
        /// Returns the negated value itself, not a change flag.
        /// </summary>
        public override int Negate()
        {
            int v, vOld;
            int v1;
            do
            {
                v = Value;
                v1 = -v;

                vOld = Interlocked.CompareExchange(ref _value, v1, v);
            } while (v != vOld);

            return v1;
        }

        /// <summary>
        /// The Set methods ignore the current value: they compute from both operands, overwrite
        /// with SetValue and return whether the stored value differed.
        /// </summary>
        public override bool SetSum(int value0, int value1, out int result)
        {
            result = value0 + value1;
            return SetValue(result, out _);
        }

        public override bool SetDifference(int value0, int value1, out int result)
        {
            result = value0 - value1;
            return SetValue(result, out _);
        }

        public override bool SetProduct(int value0, int value1, out int result)
        {
            result = value0 * value1;
            return SetValue(result, out _);
        }

        public override bool SetQuotient(int value0, int value1, out int result)
        {
            // Saturates by value0's sign as Divide does, so SetQuotient(-7, 0) stores
            // int.MinValue.
            if (value1 == 0)
            {
                if (value0 > 0)
                    result = int.MaxValue;
                else if (value0 < 0)
                    result = int.MinValue;
                else
                    result = 0;
            }
            else
                result = value0 / value1;

            return SetValue(result, out _);
        }
    }

    /// <summary>
    /// The same operations as AtomicInt, over 64-bit values with long limits.
    /// </summary>
    [Serializable]
    public class AtomicLong : AtomicBase<long>
    {
        public AtomicLong() : base()
        {
        }

        public AtomicLong(long value) : base(value)
        {
        }

        public override long Value
        {
            get => Thread.VolatileRead(ref _value);
            set => Thread.VolatileWrite(ref _value, value);
        }

        public override bool SetValue(long newValue, out long oldValue)
        {
            oldValue = Interlocked.Exchange(ref _value, newValue);
            return oldValue != newValue;
        }

        public override bool Add(long value, out long result)
        {
            result = Interlocked.Add(ref _value, value);
            return value != 0;
        }

        public override bool Substract(long value, out long result)
        {
            result = Interlocked.Add(ref _value, -value);
            return value != 0;
        }

        public override bool Multiply(long value, out long result)
        {
            long v, vOld;
            long v1;
            do
            {
                v = Value;
                v1 = v * value;

                vOld = Interlocked.CompareExchange(ref _value, v1, v);
            } while (v != vOld);

            result = v1;
            // After the loop vOld equals v, so this compares the previous value with the product.
            return vOld != v1;
        }

        public override bool Divide(long value, out long result)
        {
            long v, vOld;
            long v1;

            if (value == 0)
            {
                v = Value;
                if (v > 0)
                    v1 = long.MaxValue;
                else if (v < 0)
                    v1 = long.MinValue;
                else
                    v1 = 0;

                result = v1;
                return SetValue(v1, out _);
            }

            do
            {
                v = Value;
                v1 = v / value;

                vOld = Interlocked.CompareExchange(ref _value, v1, v);
            } while (v != vOld);

            result = v1;
            return vOld != v1;
        }

        public override long Negate()
        {
            long v, vOld;
            long v1;
            do
            {
                v = Value;
                v1 = -v;

                vOld = Interlocked.CompareExchange(ref _value, v1, v);
            } while (v != vOld);

            return v1;
        }

        public override bool SetSum(long value0, long value1, out long result)
        {
            result = value0 + value1;
            return SetValue(result, out _);
        }

        public override bool SetDifference(long value0, long value1, out long result)
        {
            result = value0 - value1;
            return SetValue(result, out _);
        }

        public override bool SetProduct(long value0, long value1, out long result)
        {
            result = value0 * value1;
            return SetValue(result, out _);
        }

        public override bool SetQuotient(long value0, long value1, out long result)
        {
            if (value1 == 0)
            {
                if (value0 > 0)
                    result = long.MaxValue;
                else if (value0 < 0)
                    result = long.MinValue;
                else
                    result = 0;
            }
            else
                result = value0 / value1;

            return SetValue(result, out _);
        }
    }

    /// <summary>
    /// Interlocked.Add has no double overload, so Add and Substract here also use the
    /// compare-and-swap loop. Each arithmetic result goes through CoerceValue before it is stored.
    /// </summary>
    [Serializable]
    public class AtomicDouble : AtomicBase<double>
    {
        public AtomicDouble()
        {
        }

        /// <summary>
        /// Writes the coerced value straight into the field, so a NaN start value becomes 0.
        /// </summary>
        public AtomicDouble(double value)
        {
            _value = CoerceValue(value);
        }

        public override double Value
        {
            get => Volatile.Read(ref _value);
            set => Volatile.Write(ref _value, CoerceValue(value));
        }

        /// <summary>
        /// This path coerces too, so NaN or infinity passed here is stored as its finite substitute.
        /// </summary>
        public override bool SetValue(double newValue, out double oldValue)
        {
            newValue = CoerceValue(newValue);
            oldValue = Interlocked.Exchange(ref _value, newValue);
            return oldValue != newValue;
        }

        public override bool Add(double value, out double result)
        {
            double v, vOld;
            do
            {
                v = Value;
                // Coercion happens inside the loop, so an overflowing sum such as double.MaxValue
                // plus double.MaxValue is stored as double.MaxValue.
                result = CoerceValue(v + value);

                vOld = Interlocked.CompareExchange(ref _value, result, v);
            } while (v != vOld);

            // Once the loop ends vOld equals v, so this reports a real change; adding 1 to 1e20
            // leaves the value unchanged and returns false.
            return result != vOld;
        }

        public override bool Substract(double value, out double result)
        {
            double v, vOld;
            do
            {
                v = Value;
                result = CoerceValue(v - value);

                vOld = Interlocked.CompareExchange(ref _value, result, v);
            } while (v != vOld);

            return result != vOld;
        }

        public override bool Multiply(double value, out double result)
        {
            double v, vOld;
            do
            {
                v = Value;
                result = CoerceValue(v * value);

                vOld = Interlocked.CompareExchange(ref _value, result, v);
            } while (v != vOld);

            return result != vOld;
        }

        public override bool Divide(double value, out double result)
        {
            double v, vOld;
            do
            {
                v = Value;
                // DivideValue turns a zero divisor into an infinity that CoerceValue then
                // saturates, so 3 divided by 0 stores double.MaxValue.
                result = DivideValue(v, value);
                result = CoerceValue(result);

                vOld = Interlocked.CompareExchange(ref _value, result, v);
            } while (v != vOld);

            return result != vOld;
        }

        public override double Negate()
        {
            double v, vOld;
            double v1;
            do
            {
                v = Value;
                v1 = -v;

                vOld = Interlocked.CompareExchange(ref _value, v1, v);
            } while (v != vOld);

            return v1;
        }

        public override bool SetSum(double value0, double value1, out double result)
        {
            result = CoerceValue(value0 + value1);
            return SetValue(result, out _);
        }

        public override bool SetDifference(double value0, double value1, out double result)
        {
            result = CoerceValue(value0 - value1);
            return SetValue(result, out _);
        }

        public override bool SetProduct(double value0, double value1, out double result)
        {
            result = CoerceValue(value0 * value1);
            return SetValue(result, out _);
        }

        public override bool SetQuotient(double value0, double value1, out double result)
        {
            // 0 divided by 0 stores double.MaxValue here, while the integer holders store 0.
            result = DivideValue(value0, value1);
            result = CoerceValue(result);
            return SetValue(result, out _);
        }

        /// <summary>
        /// NaN becomes 0, negative infinity becomes double.MinValue (the most negative finite
        /// double) and positive infinity becomes double.MaxValue. Finite values pass unchanged.
        /// </summary>
        private double CoerceValue(double value)
        {
            if (double.IsNaN(value))
                return 0;

            if (double.IsNegativeInfinity(value))
                return double.MinValue;

            if (double.IsPositiveInfinity(value))
                return double.MaxValue;

            return value;
        }

        private static double DivideValue(double value0, double value1)
        {
            // Negative zero also matches. A negative dividend gives negative infinity; any other
            // dividend, including 0 and NaN, gives positive infinity.
            if (value1 == 0)
            {
                if (value0 < 0)
                    return double.NegativeInfinity;
                else
                    return double.PositiveInfinity;
            }

            return value0 / value1;
        }
    }
}
