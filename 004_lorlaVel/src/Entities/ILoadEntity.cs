/*
 * Lets an implementing type copy its values from an ExpandableEntity source.
 */
namespace lorlaVel.Entities;

/// <summary>
/// used in Binder mapping 
/// </summary>
public interface ILoadEntity
{
    void LoadFrom( ExpandableEntity source);
}
