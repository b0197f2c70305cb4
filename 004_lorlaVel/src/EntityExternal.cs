/*
 * Entity with a numeric Id, a Guid Uid and an external id, built on ExpandableEntity.
 */
using System;
using lorlaVel.Entities;

namespace lorlaVel
{
    public class EntityExternal : ExpandableEntity, IbLoyalEntityExternal
    {
        public int Id { get; set; }

        public Guid Uid { get; set; }

        public string ExternalId { get; set; }
    }
}
