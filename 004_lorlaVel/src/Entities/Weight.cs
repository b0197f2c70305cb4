/*
 * Immutable decimal weight tagged with a unit, defaulting to pounds. Mixed-unit arithmetic and
 * equality pass the other operand through ConvertTo into the left or current unit, so results keep
 * the left operand's unit. Hashing converts every weight to pounds first.
 */
using System;
using System.Diagnostics;
using System.Text.Json.Serialization;

namespace lorlaVel.Entities
{
    /// <remarks>
    /// Inspired by series 8 of https://www.codeproject.com/Articles/37439/Units-of-Measure-Validation-Without-Frustration
    /// </remarks>]
    [DebuggerDisplay("{Value} {Unit}")]
    public struct Weight : IEquatable<Weight>
    {
        /// <summary>
        /// One factor serves both directions: kilograms are pounds divided by it, and pounds are
        /// kilograms multiplied by it.
        /// </summary>
        public static readonly decimal PoundsPerKilogram = 2.2046m;

        /// <summary>
        /// Zero pounds; because addition keeps the left unit, Identity + w yields w expressed in
        /// pounds.
        /// </summary>
        public static readonly Weight Identity = new Weight(decimal.Zero, WeightUnit.Pounds);
        /// <summary>
        /// weight denominated in the specified units.
        /// </summary>
        public decimal Value { get; }

        public WeightUnit Unit { get; }

        [JsonConstructorAttribute]
        public Weight(decimal value, WeightUnit unit = WeightUnit.Pounds)
        {
            Value = value;
            Unit = unit;
        }

        /// <summary>
        /// Convert.ToDecimal throws OverflowException for NaN, infinities or magnitudes beyond
        /// decimal's range.
        /// </summary>
        public Weight(double value, WeightUnit unit = WeightUnit.Pounds) : this(Convert.ToDecimal(value), unit)
        {
        }

        public static Weight operator +(Weight w1, Weight w2)
        {
            // The right operand is converted into w1's unit, so 1 kg + 2.2046 lb gives 2 kg.
            return new Weight(w1.Value + w2.ConvertTo(w1.Unit), w1.Unit);
        }

        public static Weight operator -(Weight w1, Weight w2)
        {
            return new Weight(w1.Value - w2.ConvertTo(w1.Unit), w1.Unit);
        }

        /// <summary>
        /// The decimal is taken as already being in w1's unit, and no conversion happens.
        /// </summary>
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

        /// <remarks>
        /// An identity override for nullable parameters.
        /// </remarks>
        public static Weight operator +(Weight w1, Weight? w2)
        {
            // A null weight leaves w1 unchanged instead of throwing.
            return w2.HasValue ? w1 + w2.Value : w1;
        }

        /// <summary>
        /// Convenience shortcut
        /// </summary>
        public Weight AsPounds()
        {
            return As(WeightUnit.Pounds);
        }

        /// <summary>
        /// Convenience shortcut
        /// </summary>
        public Weight AsKilograms()
        {
            return As(WeightUnit.Kilograms);
        }

        public Weight As(WeightUnit unit)
        {
            return new Weight(ConvertTo(unit), unit);
        }

        /// <summary>
        /// Example: 22.046 lb to kilograms gives 22.046 / 2.2046 = 10, and 10 kg to pounds gives
        /// 22.046.
        /// </summary>
        private decimal ConvertTo(WeightUnit unit)
        {
            decimal nativeValue;

            if (unit == Unit)
                nativeValue = Value;
            else
                switch (unit)
                {
                    case WeightUnit.Kilograms:
                        nativeValue = Value / PoundsPerKilogram;
                        break;
                    case WeightUnit.Pounds:
                        nativeValue = Value * PoundsPerKilogram;
                        break;
                    default:
                        // Reached only when the target differs from this unit and is neither
                        // Kilograms nor Pounds.
                        throw new InvalidOperationException("Unit not specified.");
                }

            return nativeValue;
        }

        #region IEquatable<Weight>

        /// <summary>
        /// Compares exactly after converting the other weight into this unit, so 1 kg equals 2.2046
        /// lb.
        /// </summary>
        public bool Equals(Weight other)
        {
            // ReSharper disable once ImpureMethodCallOnReadonlyValueField
            var otherNativeValue = other.ConvertTo(Unit);

            return Value == otherNativeValue;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is Weight && Equals((Weight)obj);
        }

        // ReSharper disable once NonReadonlyMemberInGetHashCode
        public override int GetHashCode()
        {
            // Uses the pounds equivalent, so the stored unit does not decide the hash.
            return ConvertTo(WeightUnit.Pounds).GetHashCode();
        }

        public static bool operator ==(Weight left, Weight right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Weight left, Weight right)
        {
            return !left.Equals(right);
        }

        #endregion
    }
}
