/*
 * An entity that carries a nullable revision number, the same shape as IEntityReference's
 * Revision.
 */
namespace lorlaVel.Entities;

public interface IRevisionEntity: IEntity
{
    long? Revision { get; set; } 

}
