/*
 * Refers to an entity by integer id, uid, code and optional revision, together with a collection
 * of external system ids.
 */
namespace lorlaVel.Entities
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using lorlaVel.Entities.Converters;
    using System;
    using System.Text.Json.Serialization;
    public class EntityReference : ExpandableEntity, IEntityReference
    {
        public int Id { get; set; }

        public Guid Uid { get; set; }

        public string Code { get; set; }

        public long? Revision { get; set; }

        /// <summary>
        /// ExternalIds
        /// </summary>
        public ICollection<SystemExternalId> ExternalIds { get; set; }

        public EntityReference()
        {
            // Starts as an empty list so callers can add ids without a null check.
            ExternalIds = new List<SystemExternalId>();
        }
    }
}
