/*
 * Kinds of back-office connector. The external connector is 10, leaving a gap after 3.
 */
namespace lorlaVel.Connectors;

public enum BackofficeConnectorType
{
    None = 0,
    GridDataSyncConnector = 1,
    GridDatabaseConnector = 2,
    GridFileConnector = 3,
    ExternalBackofficeConnector = 10,
}
