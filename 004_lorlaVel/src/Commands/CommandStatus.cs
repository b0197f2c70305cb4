/*
 * Lifecycle states of a command. Each state has an explicit integer, so Processing stays 4 even
 * though it is listed last.
 */
namespace lorlaVel.Commands;

public enum CommandStatus
{
    Pending = 0,
    Succeeded = 1,
    Failed = 2,
    Reversed = 3,   // compensated — the command was undone/rolled back. Distinct from
                    //  Failed (the command itself errored)
    Processing = 4, // when a queued command is being dequeued we move it to a QDATA
                    //  record with this status
}
