namespace lorlaVel.Commands;

/// <summary>
/// Marker for a request that asks the platform to do something.
/// </summary>
public interface ICommand
{
}
