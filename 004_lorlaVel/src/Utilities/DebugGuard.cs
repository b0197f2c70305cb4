/*
 * Argument and state checks that exist only in DEBUG builds; each throws when its condition fails.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace lorlaVel.Utilities
{
    public static class DebugGuard
    {
        /// <summary>
        /// Conditional("DEBUG") drops every call, together with its argument expressions, from
        /// callers compiled without DEBUG, so release builds skip these checks entirely.
        /// </summary>
        [DebuggerStepThrough]
        [Conditional("DEBUG")]
        public static void NotNull(object value, string parameter)
        {
            if (value == null)
                throw new ArgumentNullException(parameter, $"Parameter '{parameter}' cannot be null.");
        }

        [DebuggerStepThrough]
        [Conditional("DEBUG")]
        public static void NotNullOrWhitespace(string value, string parameter)
        {
            NotNull(value, parameter);

            // After the null check, text made only of whitespace, such as "  ", throws
            // ArgumentException.
            if (value.Trim().Length == 0)
                throw new ArgumentException($"Parameter '{parameter}' cannot be null.", parameter);
        }


		[DebuggerStepThrough]
		[Conditional("DEBUG")]
		public static void Assert(bool value, string message = null, [CallerMemberName] string caller = "", [CallerLineNumber] int lineNumber = 0)
		{
			if (value)
				return;

			throw new Exception($"{message ?? "Assertion failed"} Caller: {caller}, Line: {lineNumber}");
		}

		[DebuggerStepThrough]
		[Conditional("DEBUG")]
		public static void Fail(string message = null, [CallerMemberName] string caller = "", [CallerLineNumber] int lineNumber = 0)
		{
			throw new Exception($"{message ?? "Failure"} Caller: {caller}, Line: {lineNumber}");
		}

	}
}
