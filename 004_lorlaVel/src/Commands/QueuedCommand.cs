using System;

namespace lorlaVel.Commands;

/// <summary>
/// A command that the service queues and processes later; it starts Pending.
/// </summary>
public abstract class QueuedCommand : lorlaVelCommand, IQueuedCommand
{
    public Guid Uid { get; set; }
    public CommandStatus Status { get; set; }
    public string StatusMessage { get; set; }
    public int RetryCount { get; set; }
}
