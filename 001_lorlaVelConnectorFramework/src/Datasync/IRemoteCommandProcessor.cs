/*
 * Contract for running a connector's remote commands under a given context.
 */
using System.Threading.Tasks;

namespace lorlaVel.ConnectorFramework.Datasync
{
    public interface IRemoteCommandProcessor
    {
        Task ProcessRemoteCommandsAsync(IConnectorContext context);
    }
}
