/*
 * Converts strings, DateTime and DateTime? into the Date type, yielding null when there is nothing
 * to convert.
 */
using System;
using lorlaVel.Entities;

namespace lorlaVel.Utilities
{
    public static class DateExtensions
    {
        public static Date ? AsDate(this string dt)
        {
            if (dt == null)
            {
                return null;
            }

            else
            {
                // try to convert
                lorlaVel.Entities.Date outdt;
                // Text that Date.TryParse rejects gives null, the same as a null string.
                var success = lorlaVel.Entities.Date.TryParse(dt, out outdt);

                if (success)
                    return outdt;
                else
                    return null;
            }
        }

        public static Date AsDate(this DateTime dt)
        {
            return (lorlaVel.Entities.Date)dt;
        }

        public static Date? AsDate(this DateTime? dt)
        {
            // new Date?() is the null Date?, so a null input stays null.
            return dt.HasValue ? dt.Value.AsDate() : new Date?();
        }
    }
}
