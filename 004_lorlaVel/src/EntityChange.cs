/*
 * Carries one change of type T to an entity, identified by Uid or external id, and the
 * acknowledgement sent back with its outcome status and error text.
 */
using System;

namespace lorlaVel
{
    public class EntityChange<T> where T:IEntity
    {
        public Guid? EntityUid { get; set; }

        public string ExternalId { get; set; }

        public EntityChangeType ChangeType { get; set; }

        public T Entity { get; set; }
    }

    public class EntityChangeAck
    {

        public Guid EntityUid { get; set; }

        public string ExternalId { get; set; }

        public string SourceExternalId { get; set; }

        public ChangeStatus Status { get; set; }

        public string Error { get; set; }
    }
}
