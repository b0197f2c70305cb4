/*
 * Contract for a queued command entity that tracks its CommandStatus, a status message and a retry
 * count.
 */
namespace lorlaVel.Commands;

public interface IQueuedCommand : ICommand, IEntity
{
    CommandStatus Status { get; set; }
    string StatusMessage { get; set; }
    int RetryCount { get; set; }
}
