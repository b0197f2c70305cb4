/*
 * An IEntity carrying an ExternalId and a Code, both settable strings.
 */
namespace lorlaVel.Entities;

public interface ILookupEntity : IEntity
{
	string ExternalId { get; set; }
	string Code { get; set; }
}
