/*
 * Argument checks that throw when a value breaks a rule: null objects, blank strings, zero,
 * negative or out-of-range ints and decimals, empty Guid keys and false flags. Each check first
 * passes its parameter name to DebugGuard.NotNullOrWhitespace, then tests the value. On failure it
 * throws an exception naming the parameter: ArgumentNullException for null, ArgumentException
 * otherwise. A message from the caller replaces the default text, which is built from the
 * parameter name. The combined checks call the single checks in turn, so the first rule broken
 * decides which exception and text the caller sees.
 */
using System;
using System.Diagnostics;

namespace lorlaVel.Utilities
{
    public static class Guard
    {
        #region Object Checks
        /// <summary>
        /// DebuggerStepThrough tells the debugger to step over the method instead of into it; every
        /// check below carries it too.
        /// </summary>
        [DebuggerStepThrough]
        public static void NotNull(object value, string parameter, string message = null)
        {
            DebugGuard.NotNullOrWhitespace(parameter, nameof(parameter));

            if (value == null)
            {
                // Only a null message is replaced, so a caller passing an empty string gets that
                // empty string as the exception message.
                if(message == null) message = $"Parameter '{parameter}' cannot be null.";
                // ArgumentNullException takes the parameter name first and the message second, the
                // reverse order of the ArgumentException calls below.
                throw new ArgumentNullException(parameter, message);
            }
        }
        #endregion

        #region String Checks
        [DebuggerStepThrough]
        public static void NotNullOrWhitespace(string value, string parameter, string message = null)
        {
            DebugGuard.NotNullOrWhitespace(parameter, nameof(parameter));

            // The null test has to come first, because calling Trim on a null value would throw
            // NullReferenceException instead of ArgumentNullException.
            NotNull(value, parameter, message); // & Not Whitespace
            // Trim strips white space from both ends, so "   " trims to length 0 and is rejected,
            // while " a " trims to "a" and passes.
            if (value.Trim().Length == 0)
            {
                if (message == null) message = $"Parameter '{parameter}' cannot be empty.";
                throw new ArgumentException(message, parameter);
            }
        }
        #endregion

        #region Integer Checks
       
        [DebuggerStepThrough]
        public static void NotZero(int value, string parameter, string message = null)
        {
            DebugGuard.NotNullOrWhitespace(parameter, nameof(parameter));

            if (value == 0)
            {
                if (message == null) message = $"Parameter '{parameter}' cannot be zero.";
                throw new ArgumentException(message, parameter);
            }
        }

        [DebuggerStepThrough]
        public static void NotNegative(int value, string parameter, string message = null)
        {
            DebugGuard.NotNullOrWhitespace(parameter, nameof(parameter));

            // Zero passes this check; only values below zero throw.
            if (value < 0)
            {
                if (message == null) message = $"Parameter '{parameter}' cannot be negative.";
                throw new ArgumentException(message, parameter);
            }
        }

        [DebuggerStepThrough]
        public static void NotZeroOrNegative(int value, string parameter, string message = null)
        {
            // The order sets the exception text: 0 fails NotZero with "cannot be zero", while -3
            // passes NotZero and then fails NotNegative with "cannot be negative". A custom
            // message is handed to both checks.
            NotZero(value, parameter, message);
            NotNegative(value, parameter, message);
        }

        [DebuggerStepThrough]
        public static void LessThan(int value, int comparisonValue, string parameter, string message = null)
        {
            DebugGuard.NotNullOrWhitespace(parameter, nameof(parameter));

            // Throws when value is greater than or equal to comparisonValue. LessThan(4, 5, ...) passes
            // and LessThan(5, 5, ...) throws.
            if (value >= comparisonValue)
            {
                // The default text embeds comparisonValue, so LessThan(7, 5, "count") reports 5 in
                // its message.
                if (message == null) message = $"Parameter '{parameter}' cannot great than or equal to {comparisonValue}.";
                throw new ArgumentException(message, parameter);
            }
        }

        [DebuggerStepThrough]
        public static void IsZero(int value, string parameter, string message = null)
        {
            DebugGuard.NotNullOrWhitespace(parameter, nameof(parameter));

            // IsZero is the inverse of NotZero: any non-zero value, positive or negative, throws.
            if (value != 0)
            {
                if (message == null) message = $"Parameter '{parameter}' must be zero.";
                throw new ArgumentException(message, parameter);
            }
        }

        #endregion

        #region Decimal Checks
        [DebuggerStepThrough]
        public static void NotZero(decimal value, string parameter, string message = null)
        {
            DebugGuard.NotNullOrWhitespace(parameter, nameof(parameter));

            // Decimal equality ignores scale, so 0.00m equals 0 and is rejected here.
            if (value == 0)
            {
                if (message == null) message = $"Parameter '{parameter}' cannot be zero.";
                throw new ArgumentException(message, parameter);
            }
        }

        [DebuggerStepThrough]
        public static void NotNegative(decimal value, string parameter, string message = null)
        {
            DebugGuard.NotNullOrWhitespace(parameter, nameof(parameter));
            if (value < 0)
            {
                if (message == null) message = $"Parameter '{parameter}' cannot be negative.";
                throw new ArgumentException(message, parameter);
            }
        }

        [DebuggerStepThrough]
        public static void NotZeroOrNegative(decimal value, string parameter, string message = null)
        {
            // Same order as the int overload: 0m fails as zero and -0.5m fails as negative.
            NotZero(value, parameter, message);
            NotNegative(value, parameter, message);
        }

        [DebuggerStepThrough]
        public static void LessThan(decimal value, decimal comparisonValue, string parameter, string message = null)
        {
            DebugGuard.NotNullOrWhitespace(parameter, nameof(parameter));

            // Equal values throw; only a value below comparisonValue passes, e.g. 4.99m against 5m.
            if (value >= comparisonValue)
            {
                if (message == null) message = $"Parameter '{parameter}' cannot great than or equal to {comparisonValue}.";
                throw new ArgumentException(message, parameter);
            }
        }

        [DebuggerStepThrough]
        public static void IsZero(decimal value, string parameter, string message = null)
        {
            DebugGuard.NotNullOrWhitespace(parameter, nameof(parameter));

            if (value != 0)
            {
                if (message == null) message = $"Parameter '{parameter}' must be zero.";
                throw new ArgumentException(message, parameter);
            }
        }
        #endregion

        #region GUID Checks
        [DebuggerStepThrough]
        public static void NotEmpty(Guid key, string parameter, string message = null)
        {
            DebugGuard.NotNullOrWhitespace(parameter, nameof(parameter));
            if (key.IsEmpty())
            {
                // The default text reuses the "cannot be empty" wording of the blank-string check.
                if (message == null) message = $"Parameter '{parameter}' cannot be empty.";
                throw new ArgumentException(message, parameter);
            }
        }
        #endregion

        #region Boolean Checks
        [DebuggerStepThrough]
        public static void IsTrue(bool value, string parameter, string message = null)
        {
            DebugGuard.NotNullOrWhitespace(parameter, nameof(parameter));
            // Only false throws, so any condition the caller can reduce to a bool can be checked
            // this way, with the parameter name attached to the exception.
            if (!value)
            {
                if (message == null) message = $"Parameter '{parameter}' must be true.";
                throw new ArgumentException(message, parameter);
            }
        }
        #endregion
    }
}
