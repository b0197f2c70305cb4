using System.Collections.Generic;

namespace lorlaVel.Connectors.Grid.ServiceIntegration
{
    /// <summary>
    /// Which fields of an entity a connector maps, as shown by the webhook of that name.
    /// </summary>
    public class EntityFieldMappingInfo
    {
        public string EntityName { get; set; }
        public List<string> FieldNames { get; set; }
    }
}
