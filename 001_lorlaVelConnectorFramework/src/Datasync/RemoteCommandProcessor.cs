/*
 * Fetches the pending remote commands from the grid service, asks the subclass for each command's
 * result text, and saves the results back in one call. Any failure while fetching or saving is
 * logged and swallowed, and the finish message is logged either way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using lorlaVel.Connectors.Grid.Batches;

namespace lorlaVel.ConnectorFramework.Datasync
{
    public abstract class RemoteCommandProcessor: IRemoteCommandProcessor
    {
        public RemoteCommandProcessor()
        {
        }

        public async Task ProcessRemoteCommandsAsync(IConnectorContext context)
        {
            try
            {
                context.Logger.LogInfo("Processing Remote Commands.");

                var remoteCommands = await context.GridService.RemoteCommandResource.GetRemoteCommandsAsync().ConfigureAwait(true);

                var processedCommands = new List<RemoteCommand>();

                // A null command list counts as empty, so an empty result list is still saved.
                foreach (var command in remoteCommands ?? Enumerable.Empty<RemoteCommand>())
                {
                    try
                    {
                        // A command that throws here is logged and left out of the saved list, and
                        // the loop moves on to the next command.
                        command.Results = await GetRemoteCommandResultsAsync(command.Command).ConfigureAwait(false);
                        processedCommands.Add(command);
                    }
                    catch (Exception e) 
                    { 
                        context.Logger.LogErrorEx(e, "Unable to Get RemoteCommand result from the Connector. Command: " + command.Command + "."); 
                    }
                }

                await context.GridService.RemoteCommandResource.SaveRemoteCommandResultsAsync(new SaveRemoteCommandResultsCommand { ProcessedRemoteCommands = processedCommands }).ConfigureAwait(true);
            }
            catch (Exception e)
            {
                context.Logger.LogErrorEx(e, "Unable to complete Remote Command Process.");
            }
            context.Logger.LogInfo("Finished Processing Remote Commands.");
        }

        /// <summary>
        /// Subclasses turn a command string into the result text stored on that command.
        /// </summary>
        protected abstract Task<string> GetRemoteCommandResultsAsync(string remoteCommand);

    }
}
