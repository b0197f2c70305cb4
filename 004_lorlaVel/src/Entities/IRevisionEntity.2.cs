namespace lorlaVel.Entities;

/// <summary>
/// Defines an entity that has a "Revision" attribute; the revision is a
/// special value like a "rowver" in SQL that helps us determine the progress
/// of data; we can check if an entity has been updated by revision.
/// This interface makes it easier to work with specific entities in lists
/// and collections where we have to know their revisions; without having
/// to cast to a specific entity type (like a Customer) first.
/// </summary>
public interface IRevisionEntity : IEntity
{
    /// <summary>
    /// Revision is nullable, so null means no revision is known and must not be compared as zero.
    /// </summary>
    long? Revision { get; set; }
}
