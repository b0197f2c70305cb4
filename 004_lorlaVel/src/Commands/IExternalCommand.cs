/*
 * Contract for a command that is also an entity and carries an external identifier.
 */
namespace lorlaVel.Commands;

public interface IExternalCommand : ICommand, IEntity
{
    string ExternalId { get; set; }
}
