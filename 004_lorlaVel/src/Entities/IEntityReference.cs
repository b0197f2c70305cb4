/*
 * Points to an entity by integer id and consumer-defined code, with a nullable revision number.
 */
namespace lorlaVel.Entities;

public interface IEntityReference : IEntity
{
    int Id { get; set; } 
    // consumer defined field for lookup (use case could be store Code on customer record)
    string Code { get; set; } 
    long? Revision { get; set; } 

}
