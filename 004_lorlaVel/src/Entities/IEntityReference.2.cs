/*
 * Reference to an IEntity by Id and Code, with a nullable Revision.
 */
namespace lorlaVel.Entities;

public interface IEntityReference : IEntity
{
	int Id { get; set; }
	string Code { get; set; }

	long? Revision { get; set; }
}
