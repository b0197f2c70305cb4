namespace lorlaVel.Entities;

/// <summary>
/// Defines methods needed to load an entity from another... for example, to load
/// a lightweight entity from a heavily weighted ExpandableEntity
/// </summary>
public interface ILoadEntity
{
    /// <summary>
    /// Copies values from the given ExpandableEntity into this entity.
    /// </summary>
    void LoadFrom(ExpandableEntity source);
}
