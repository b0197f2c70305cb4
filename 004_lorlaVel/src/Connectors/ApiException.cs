using System.Net;

namespace lorlaVel.Connectors
{
    /// <summary>
    /// A failed call to a platform service: an HTTP error or an envelope with status "error".
    /// </summary>
    public class ApiException : lorlaVelException
    {
        public ApiException(HttpStatusCode statusCode, string code, string message) : this(code, message)
        {
            StatusCode = statusCode;
        }

        public ApiException(string code, string message) : this(code, message, null)
        {
        }

        public ApiException(string code, string message, string context) : base(message ?? code ?? "")
        {
            Code = code ?? "";
            Context = context;
        }

        public HttpStatusCode? StatusCode { get; }

        /// <summary>
        /// Never null; an envelope without a code gives "".
        /// </summary>
        public string Code { get; }

        public string Context { get; }
    }
}
