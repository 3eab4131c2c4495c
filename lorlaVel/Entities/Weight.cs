/*
 * Immutable weight in pounds or kilograms. Binary operators convert the right operand into the
 * left operand's unit, so every result keeps the left unit. Equality converts the other weight
 * into this unit and compares decimals, and hashing uses the pounds value.
 */
using System;
using System.Text.Json.Serialization;

namespace lorlaVel.Entities
{
    [System.Diagnostics.DebuggerDisplay("{Value} {Unit}")]
    public struct Weight : IEquatable<Weight>
    {
        /// <summary>
        /// 1 kg converts to 2.2046 lb; 10 lb converts to 10 / 2.2046, about 4.536 kg.
        /// </summary>
        public static readonly decimal PoundsPerKilogram = 2.2046M;
        public decimal Value { get; }
        public WeightUnit Unit { get; }

        /// <summary>
        /// Zero pounds; since results take the left unit, a sum started from it totals in pounds.
        /// </summary>
        public static readonly Weight Identity = new Weight(decimal.Zero, WeightUnit.Pounds);

        /// <summary>
        /// System.Text.Json binds the value and unit parameters to the getter-only Value and Unit
        /// properties by name; Unit defaults to Pounds when it is absent.
        /// </summary>
        [JsonConstructor]
        public Weight(decimal value, WeightUnit unit = WeightUnit.Pounds)
        {
            this.Value = value;
            this.Unit = unit;
        }

        /// <summary>
        /// Convert.ToDecimal throws OverflowException for NaN, infinity or a double beyond
        /// decimal's range.
        /// </summary>
        public Weight(double value, WeightUnit unit = WeightUnit.Pounds) : this(Convert.ToDecimal(value), unit) { }

        public static Weight operator +(Weight w1, Weight w2)
        {
            // For example, 2 kg + 2.2046 lb converts the right side to 1 kg, giving 3 kg.
            return new Weight(w1.Value + w2.ConvertTo(w1.Unit), w1.Unit);
        }

        public static Weight operator -(Weight w1, Weight w2)
        {
            return new Weight(w1.Value - w2.ConvertTo(w1.Unit), w1.Unit);
        }

        public static Weight operator +(Weight w1, decimal w2)
        {
            return new Weight(w1.Value + w2, w1.Unit);
        }

        public static Weight operator -(Weight w1, decimal w2)
        {
            return new Weight(w1.Value - w2, w1.Unit);
        }

        public static Weight operator *(Weight w1, decimal scalar)
        {
            return new Weight(w1.Value * scalar, w1.Unit);
        }

        public static Weight operator +(Weight w1, Weight? w2)
        {
            // A null right operand leaves w1 unchanged.
            if (!w2.HasValue)
                return w1;

            return w1 + w2.Value;
        }

        public Weight AsPounds()
        {
            return this.As(WeightUnit.Pounds);
        }
        public Weight AsKilograms()
        {
            return this.As(WeightUnit.Kilograms);
        }
        public Weight As(WeightUnit unit)
        {
            var value = this.ConvertTo(unit);
            return new Weight(value, unit);
        }

        private decimal ConvertTo(WeightUnit unit)
        {
            if (unit == this.Unit)
                return this.Value;

            switch (unit)
            {
                case WeightUnit.Kilograms:
                    return this.Value / PoundsPerKilogram;
                case WeightUnit.Pounds:
                    return this.Value * PoundsPerKilogram;
                default:
                    // Reached for a target unit that is neither Kilograms nor Pounds and differs
                    // from this weight's unit.
                    throw new InvalidOperationException("Unit not specified.");
            }
        }

        public bool Equals(Weight other)
        {
            // For example, 1 kg equals 2.2046 lb, since 2.2046 lb converts to exactly 1 kg.
            var weightInOtherUnit = other.ConvertTo(this.Unit);
            return this.Value == weightInOtherUnit;
        }

        public override bool Equals(Object obj)
        {
            //Check for null and compare run-time types.
            if (obj == null)
                return false;

            return obj is Weight other && this.Equals(other);
        }

        public override int GetHashCode()
        {
            // Hashing in pounds gives equal weights in different units the same hash, such as 1 kg
            // and 2.2046 lb.
            return this.ConvertTo(WeightUnit.Pounds).GetHashCode();
        }


        public static bool operator ==(Weight left, Weight right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Weight left, Weight right)
        {
            return !(left == right);
        }
    }
}
