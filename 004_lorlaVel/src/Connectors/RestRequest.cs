namespace lorlaVel.Connectors
{
    /// <summary>
    /// A resource path relative to the RestClient's base URI.
    /// </summary>
    public class RestRequest
    {
        public RestRequest(string resource)
        {
            Resource = resource;
        }

        public string Resource { get; }
    }

    /// <summary>
    /// A request whose Entity is sent as the JSON body.
    /// </summary>
    public class RestRequest<T> : RestRequest
    {
        public RestRequest(string resource, T entity) : base(resource)
        {
            Entity = entity;
        }

        public T Entity { get; }
    }
}
