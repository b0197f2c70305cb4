/*
 * Null and empty checks and fallbacks for Guid and Guid?. Guid.Empty is treated like a missing
 * value, so callers can swap it for a default or turn it into null.
 */
using System;

namespace lorlaVel
{
    public static class GuidExtensions
    {
        public static bool IsEmpty(this Guid guid)
        {
            return Guid.Empty.Equals(guid);
        }

        public static bool IsNotEmpty(this Guid guid)
        {
            return !Guid.Empty.Equals(guid);
        }

        public static bool IsNullOrEmpty(this Guid? guid)
        {
            if (!guid.HasValue) return true;
            return IsEmpty(guid.Value);
        }

        public static bool IsNotNullOrEmpty(this Guid? guid)
        {
            if (!guid.HasValue) return false;
            return IsNotEmpty(guid.Value);
        }

        public static Guid OnEmpty(this Guid guid, Guid value)
        {
            if (guid.Equals(Guid.Empty)) return value;
            return guid;
        }

        public static Guid? OnNullOrEmpty(this Guid? guid, Guid? value)
        {
            if (!guid.HasValue) return value;
            // With an empty guid and a null fallback this returns Guid.Empty, not null. For
            // example, OnNullOrEmpty(Guid.Empty, (Guid?)null) yields Guid.Empty, while a null guid
            // with a null fallback yields null.
            if (guid.Value.Equals(Guid.Empty)) return value ?? guid.Value;
            return guid;
        }

        /// <summary>
        /// In this non-null fallback overload, any null or empty input yields value, so the result
        /// is a plain Guid.
        /// </summary>
        public static Guid OnNullOrEmpty(this Guid? guid, Guid value)
        {
            if (!guid.HasValue) return value;
            if (guid.Value.Equals(Guid.Empty)) return value;
            return guid.Value;
        }

        public static Guid? NullOnEmpty(this Guid guid)
        {
            if (guid.Equals(Guid.Empty)) return null;
            return guid;
        }

        public static Guid? NullOnEmpty(this Guid? guid)
        {
            if (!guid.HasValue) return null;
            if (guid.Equals(Guid.Empty)) return null;
            return guid;
        }
    }
}
