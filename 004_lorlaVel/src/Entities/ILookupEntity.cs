/*
 * An entity that can be looked up by an external id or by a code.
 */
namespace lorlaVel.Entities;

public interface ILookupEntity: IEntity
{
    string ExternalId { get; set; }
    string Code { get; set; }
}
