/*
 * Holds an API error's context key, message and detail strings; both constructors start ErrorList
 * empty, so callers can add details without a null check.
 */
using System.Collections.Generic;

namespace lorlaVel
{
    public class ApiError
    {
        public string ContextKey { get; set; }

        public string Message { get; set; }

        public ICollection<string> ErrorList { get; set; }

        public ApiError()
        {
            ErrorList = new List<string>();
        }

        public ApiError(string contextKey, string message)
        {
            ErrorList = new List<string>();
            ContextKey = contextKey;
            Message = message;
        }
    }
}
