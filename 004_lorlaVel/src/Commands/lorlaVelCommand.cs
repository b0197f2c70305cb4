namespace lorlaVel.Commands;

/// <summary>
/// Base of the platform's command types.
/// </summary>
public abstract class lorlaVelCommand : ICommand
{
}
