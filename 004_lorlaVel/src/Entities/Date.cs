/*
 * Wraps a DateTime whose time is always midnight. The public constructor builds one from year,
 * month and day; the private constructor, used by every arithmetic and conversion path, truncates
 * with .Date. Equality, hashing and ordering all compare the wrapped DateTime, so two Dates built
 * from different times of the same day are equal.
 */
using System;
using System.Globalization;

namespace lorlaVel.Entities
{
    /// <summary>
    /// A calendar date without a time of day. The default value is 0001-01-01. It converts
    /// implicitly to DateTime (midnight) and explicitly from DateTime (the time is dropped).
    /// </summary>
    public struct Date : IComparable, IComparable<Date>, IEquatable<Date>, IFormattable
    {
        private readonly DateTime _value;

        public Date(int year, int month, int day)
        {
            // Invalid parts, such as month 13 or day 30 of February, throw
            // ArgumentOutOfRangeException from DateTime.
            _value = new DateTime(year, month, day);
        }

        private Date(DateTime value)
        {
            _value = value.Date;
        }

        public int Year => _value.Year;
        public int Month => _value.Month;
        public int Day => _value.Day;

        public static implicit operator DateTime(Date date) => date._value;
        public static explicit operator Date(DateTime dateTime) => new Date(dateTime);

        public Date AddDays(int value) => new Date(_value.AddDays(value));
        /// <summary>
        /// DateTime clamps the day, so day 31 plus one month lands on the last day of a shorter
        /// month.
        /// </summary>
        public Date AddMonths(int value) => new Date(_value.AddMonths(value));
        public Date AddYears(int value) => new Date(_value.AddYears(value));

        public int CompareTo(Date other) => _value.CompareTo(other._value);

        public int CompareTo(object obj)
        {
            // Null sorts before every Date, matching how DateTime compares to null.
            if (obj == null) return 1;
            if (obj is Date date) return CompareTo(date);
            throw new ArgumentException("Object must be of type Date.");
        }

        public bool Equals(Date other) => _value == other._value;
        public override bool Equals(object obj) => obj is Date date && Equals(date);
        public override int GetHashCode() => _value.GetHashCode();
        public static bool operator ==(Date left, Date right) => left.Equals(right);
        public static bool operator !=(Date left, Date right) => !left.Equals(right);
        public static bool operator <(Date left, Date right) => left._value < right._value;
        public static bool operator >(Date left, Date right) => left._value > right._value;

        /// <summary>
        /// ISO form, yyyy-MM-dd.
        /// </summary>
        public override string ToString() => ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        public string ToString(string format) => ToString(format, null);
        /// <summary>
        /// ToString(format) passes a null provider, so the current culture applies; only the
        /// parameterless form uses the invariant culture.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider) => _value.ToString(format ?? "yyyy-MM-dd", formatProvider);

        /// <summary>
        /// Reads any date text DateTime reads in the invariant culture; a time part is dropped.
        /// </summary>
        public static bool TryParse(string s, out Date result)
        {
            // With DateTimeStyles.None, text carrying an offset or Z is converted to local time
            // before the time is dropped, so the day can differ from the one in the text.
            var ok = DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var value);
            result = ok ? new Date(value) : default;
            return ok;
        }

        public static Date Parse(string s)
        {
            if (!TryParse(s, out var result)) throw new FormatException("Not a date: '" + s + "'.");
            return result;
        }
    }
}
