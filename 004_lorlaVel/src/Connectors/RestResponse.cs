/*
 * The envelope of every reply carries a status, code, message and context; the generic form adds
 * the typed Data payload.
 */
namespace lorlaVel.Connectors
{
    /// <summary>
    /// The reply envelope {"status":"success"|"error","code","message","context","data"}.
    /// </summary>
    public class RestResponse
    {
        public string Status { get; set; }
        public string Code { get; set; }
        public string Message { get; set; }
        public string Context { get; set; }
    }

    public class RestResponse<T> : RestResponse
    {
        public T Data { get; set; }
    }
}
