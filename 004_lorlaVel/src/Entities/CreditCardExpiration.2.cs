/*
 * Represents a card expiration as a year and month, stored as a Date pinned to the first day of
 * the month so that comparison, equality and hashing all work at month granularity. Values come
 * from a year and month, a Date or DateTime, serialized year and month integers, or strings read
 * by TryParse, which Parse and the implicit string conversion wrap, each with its own exception.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace lorlaVel.Entities
{
    public struct CreditCardExpiration : IComparable, IFormattable, ISerializable, IComparable<CreditCardExpiration>, IEquatable<CreditCardExpiration>
    {
        /// <summary>
        /// Every constructor sets day 1, so two values with the same year and month are equal.
        /// </summary>
        private readonly Date _date;

        /// <summary>
        /// January of year 1, taken from DateTime.MinValue; NullOnUndefined turns exactly this
        /// value into null.
        /// </summary>
        public static readonly CreditCardExpiration Undefined = new CreditCardExpiration(DateTime.MinValue);

        public int Year => _date.Year;
        public int Month => _date.Month;

        [Newtonsoft.Json.JsonConstructor]
        public CreditCardExpiration(int year, int month)
        {
            _date = new Date(year, month, 1);
        }

        public CreditCardExpiration(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentException(nameof(info));

            // Reads the same "year" and "month" keys that GetObjectData writes.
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
            return expiration._date;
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
            // Blank input yields default(CreditCardExpiration) instead of throwing; malformed
            // input throws InvalidDataException, whereas Parse throws ArgumentException.
            if (string.IsNullOrWhiteSpace(value))
                return default(CreditCardExpiration);

            var result = TryParse(value);
            if (!result.HasValue)
                throw new InvalidDataException("CreditCardExpiration should be MM/yyyy as a string.");

            return result.Value;
        }

        public int CompareTo(object obj)
        {
            if (obj is CreditCardExpiration)
            {
                return CompareTo((CreditCardExpiration)obj);
            }

            if (obj is Date)
            {
                // Date and DateTime arguments are cut back to their first day, so the 31st of
                // March 2027 compares equal to an expiration of March 2027.
                return _date.CompareTo(new Date(((Date)obj).Year, ((Date)obj).Month, 1));
            }

            if (obj is DateTime)
            {
                return _date.CompareTo(new Date(((DateTime)obj).Year, ((DateTime)obj).Month, 1));
            }

            throw new ArgumentException("Cannot compare to object of type " + obj.GetType().FullName + ".");
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("year", _date.Year);
            info.AddValue("month", _date.Month);
        }

        public int CompareTo(CreditCardExpiration other)
        {
            return _date.CompareTo(other._date);
        }

        public bool Equals(CreditCardExpiration other)
        {
            return _date.Equals(other._date);
        }

        public static bool Equals(CreditCardExpiration x, CreditCardExpiration y)
        {
            return x._date.Equals(y._date);
        }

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
            if (!result.HasValue)
                throw new ArgumentException("Expiration string must be in format mmyy or mmyyyy. Separator ('/', '.', or '-') may be present between month and year.");

            return result.Value;
        }

        public static CreditCardExpiration? TryParse(string s, CreditCardExpiration? @default = null)
        {
            var separatorPresent = false;

            // Accepts only 4 to 7 characters: "0327" and "032027" carry no separator, while odd
            // lengths such as "03/27" or "03-2027" must have '/', '-' or '.' at index 2. Each
            // failure returns @default, which is null unless a default is given.
            if (s == null || s.Length < 4 || s.Length > 7)
                return @default;

            if (s.Length % 2 == 1)
            {
                if (s[2] != '/' && s[2] != '-' && s[2] != '.')
                    return @default;

                separatorPresent = true;
            }

            if (!int.TryParse(s.Substring(0, 2), out var month))
                return @default;

            if (month < 1 || month > 12)
                return @default;

            // The year is everything after the month and optional separator; an even-length string
            // with a separator, such as "03/202", fails here because "/202" is not a number.
            if (!int.TryParse(s.Substring(2 + (separatorPresent ? 1 : 0)), out var year))
                return @default;

            // Two-digit years take the current century: in any year from 2000 to 2099, "03/27"
            // becomes March 2027.
            if (year < 100)
                year += (DateTime.Today.Year / 100) * 100;

            CreditCardExpiration result = new CreditCardExpiration(year, month);
            return result;
        }

        /// <summary>
        /// The arithmetic runs on the day-1 date and the constructor pins the result to day 1
        /// again.
        /// </summary>
        public CreditCardExpiration AddMonths(int value) => new CreditCardExpiration(_date.AddMonths(value));

        public CreditCardExpiration AddYears(int value) => new CreditCardExpiration(_date.AddYears(value));

        public CreditCardExpiration? NullOnUndefined()
        {
            // Only a value equal to Undefined becomes null; every other value is returned
            // unchanged.
            return this == Undefined ? (CreditCardExpiration?)null : this;
        }
    }
}
