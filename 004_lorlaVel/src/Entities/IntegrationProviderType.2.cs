/*
 * Kinds of integration provider; None at 0 is the default, three Grid connectors take 1 to 3, and
 * ExternalBackofficeConnector is 4.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;
public enum IntegrationProviderType
{
	[OriginalName("IntegrationProviderType_None")]
	None = 0,

    [OriginalName("IntegrationProviderType_GridDatabaseConnector")]
	GridDatabaseConnector = 1,

	[OriginalName("IntegrationProviderType_GridFileConnector")]
	GridFileConnector = 2,

	[OriginalName("IntegrationProviderType_GridBackofficeConnector")]
	GridBackofficeConnector = 3,

	[OriginalName("IntegrationProviderType_ExternalBackofficeConnector")]
	ExternalBackofficeConnector = 4
}
