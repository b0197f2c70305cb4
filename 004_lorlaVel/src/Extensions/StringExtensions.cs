/*
 * Extension forms of string.IsNullOrWhiteSpace; they work on a null string, as extension calls
 * allow.
 */
namespace lorlaVel.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

        public static bool IsNotNullOrWhiteSpace(this string value) => !string.IsNullOrWhiteSpace(value);
    }
}
