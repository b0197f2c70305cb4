/*
 * Represents a card expiry as a month and year, stored as a Date fixed to the first day of that
 * month, so equality, ordering and hashing ignore the day. Values come from a year and month, a
 * Date or DateTime, runtime serialization info, or a string read by TryParse, which accepts MMyy
 * or MMyyyy with an optional separator. The struct converts implicitly to Date and DateTime and
 * implicitly from strings: a blank string yields the default value and an unparseable one throws.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace lorlaVel.Entities
{
    public struct CreditCardExpiration : IComparable, IFormattable, ISerializable, IComparable<CreditCardExpiration>, IEquatable<CreditCardExpiration>
    {
        /// <summary>
        /// Month one of year one, taken from DateTime.MinValue. NullOnUndefined maps this value to
        /// null.
        /// </summary>
        public static readonly CreditCardExpiration Undefined = new CreditCardExpiration(DateTime.MinValue);
        private readonly Date _date;

        public int Year
        {
            get { return _date.Year; }
        }

        public int Month
        {
            get { return _date.Month; }
        }

        [JsonConstructor]
        public CreditCardExpiration(int year, int month)
        {
            // Every constructor pins the day to 1, so two expirations in the same month are always
            // equal.
            _date = new Date(year, month, 1);
        }

        public CreditCardExpiration(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw new ArgumentException("info");
            // Reads the same "year" and "month" keys that GetObjectData writes; both sides must
            // keep matching names to round-trip.
            _date = new Date(info.GetInt32("year"), info.GetInt32("month"), 1);
        }

        public CreditCardExpiration(Date date)
        {
            _date = new Date(date.Year, date.Month, 1);
        }

        public CreditCardExpiration(DateTime date)
        {
            _date = new Date(date.Year, date.Month, 1);
        }

        public static implicit operator Date(CreditCardExpiration expiration)
        {
            return expiration._date;
        }

        public static implicit operator DateTime(CreditCardExpiration expiration)
        {
            return (DateTime)expiration._date;
        }

        public static explicit operator CreditCardExpiration(Date date)
        {
            return new CreditCardExpiration(date.Year, date.Month);
        }

        public static explicit operator CreditCardExpiration(DateTime date)
        {
            return new CreditCardExpiration(date.Year, date.Month);
        }

        public static implicit operator CreditCardExpiration(string value)
        {
            // Blank or whitespace input gives default(CreditCardExpiration) instead of throwing.
            if (string.IsNullOrWhiteSpace(value)) return default(CreditCardExpiration);
            var result = TryParse(value);
            if (result == null) throw new InvalidDataException("CreditCardExpiration should be MM/yyyy as a string.");
            return result.Value;
        }

        public int CompareTo(object obj)
        {
            // A Date or DateTime argument is first reduced to the first of its month, so day 15
            // and day 1 of the same month both compare equal to that month's expiration. Any other
            // type is rejected.
            if (obj is CreditCardExpiration) return CompareTo((CreditCardExpiration)obj);
            if (obj is Date) return _date.CompareTo(new Date(((Date)obj).Year, ((Date)obj).Month, 1));
            if (obj is DateTime) return _date.CompareTo(new Date(((DateTime)obj).Year, ((DateTime)obj).Month, 1));
            throw new ArgumentException("Cannot compare to object of type " + obj.GetType().FullName + ".");
        }

        // ISerializable

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("year", _date.Year);
            info.AddValue("month", _date.Month);
        }

        // IComparable<CreditCardExpiration>

        public int CompareTo(CreditCardExpiration other)
        {
            return _date.CompareTo(other._date);
        }

        // IEquatable<CreditCardExpiration>

        public bool Equals(CreditCardExpiration other)
        {
            return _date.Equals(other._date);
        }

        public static bool Equals(CreditCardExpiration x, CreditCardExpiration y)
        {
            return x._date.Equals(y._date);
        }

        // Extensions

        public override bool Equals(object obj)
        {
            return obj is CreditCardExpiration && Equals((CreditCardExpiration)obj);
        }

        public static bool operator ==(CreditCardExpiration left, CreditCardExpiration right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(CreditCardExpiration left, CreditCardExpiration right)
        {
            return !left.Equals(right);
        }

        public override int GetHashCode()
        {
            return _date.GetHashCode();
        }

        public override string ToString()
        {
            return ToShortString();
        }

        public string ToShortString()
        {
            return _date.ToString("MMyy");
        }

        public string ToLongString()
        {
            return _date.ToString("MMyyyy");
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            return _date.ToString(format, formatProvider);
        }

        public static CreditCardExpiration Parse(string s)
        {
            var result = TryParse(s);
            if (result == null) throw new ArgumentException("Expiration string must be in format mmyy or mmyyyy. Separator ('/', '.', or '-') may be present between month and year.");
            return result.Value;
        }

        public static CreditCardExpiration? TryParse(string s, CreditCardExpiration? @default = null)
        {
            var hasSeparator = false;
            if (s == null || s.Length < 4 || s.Length > 7) return @default;
            if (s.Length % 2 == 1)
            {
                if (s[2] != '/' && s[2] != '-' && s[2] != '.') return @default;
                hasSeparator = true;
            }

            int month;
            if (!int.TryParse(s.Substring(0, 2), out month)) return @default;
            if (month < 1 || month > 12) return @default;

            int year;
            if (!int.TryParse(s.Substring(2 + (hasSeparator ? 1 : 0)), out year)) return @default;
            // Years below 100 take the century of today's date: Year / 100 * 100 drops its last
            // two digits.
            if (year < 100) year += DateTime.Today.Year / 100 * 100;

            return new CreditCardExpiration(year, month);
        }

        public CreditCardExpiration AddMonths(int value)
        {
            // The result goes through the Date constructor, which resets the day to 1.
            return new CreditCardExpiration(_date.AddMonths(value));
        }

        public CreditCardExpiration AddYears(int value)
        {
            return new CreditCardExpiration(_date.AddYears(value));
        }

        public CreditCardExpiration? NullOnUndefined()
        {
            return this == Undefined ? null : (CreditCardExpiration?)this;
        }
    }
}
