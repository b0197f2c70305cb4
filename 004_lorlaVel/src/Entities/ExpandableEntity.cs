using System.Collections.Generic;

namespace lorlaVel.Entities
{
    /// <summary>
    /// Base of entities that carry free-form custom fields beside their typed properties.
    /// </summary>
    public abstract class ExpandableEntity
    {
        public Dictionary<string, object> CustomFields { get; set; } = new Dictionary<string, object>();
    }
}
