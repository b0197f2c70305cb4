using System;

namespace lorlaVel
{
    public interface IbLoyalEntity : IEntity
    {
        int Id { get; set; }
        DateTime? Created { get; set; }
        DateTime? CreatedLocal { get; set; }
        DateTime? Updated { get; set; }
        DateTime? UpdatedLocal { get; set; }
        long? Revision { get; set; }
    }

    public interface IbLoyalReferenceEntity : IbLoyalEntity
    {
        string Code { get; set; }
    }

    /// <summary>
    /// Keys of an entity known both to the platform (Uid) and to an outside system (ExternalId).
    /// </summary>
    public interface IbLoyalEntityExternal : IEntity
    {
        string ExternalId { get; set; }
    }
}
