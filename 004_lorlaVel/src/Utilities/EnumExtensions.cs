using System;

namespace lorlaVel.Utilities
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Case-sensitive, unlike the lenient versions. Numeric strings parse even if no member has
        /// that value; null yields null.
        /// </summary>
        public static TEnum? TryParse<TEnum>(this string value) where TEnum : struct
        {
            TEnum result;

            if (!Enum.TryParse<TEnum>(value, out result))
                return null;

            return result;
        }

        public static TEnum TryParse<TEnum>(this string value, TEnum @default) where TEnum : struct
        {
            return value.TryParse<TEnum>() ?? @default;
        }

        // Version of Enum.Parse that attempts to deal with underscores in the text contained in 'value'
        public static object ParseLenient(Type enumType, string value)
        {
            try
            {
                // The underscore-free retry runs only when the first parse throws
                // ArgumentException and the text has '_', e.g. "NOT_READY" then "NOTREADY". Other
                // failures propagate.
                return Enum.Parse(enumType, value, true);
            }

            catch (ArgumentException) when (value != null && value.IndexOf('_') >= 0)
            {
                return Enum.Parse(enumType, value.Replace("_", string.Empty), true);
            }
        }

        // Version of Enum.Parse that attempts to deal with underscores in the text contained in 'value'
        public static bool TryParseLenient<TEnum>(string value, out TEnum result) where TEnum : struct
        {
            // Tries the text as given first so names that really contain underscores still match.
            if (Enum.TryParse<TEnum>(value, true, out result))
                return true;

            if (value != null && value.IndexOf('_') >= 0)
                return Enum.TryParse<TEnum>(value.Replace("_", string.Empty), true, out result);

            return false;
        }
    }
}
