namespace lorlaVel.Commands;

/// <summary>
/// Base of the replies to commands.
/// </summary>
public class CommandResponse
{
}
