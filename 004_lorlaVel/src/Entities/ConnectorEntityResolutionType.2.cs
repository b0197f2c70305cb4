/*
 * Picks whether a connector resolves entities by identifier, the 0 default, or from a specified
 * list.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;
public enum ConnectorEntityResolutionType
{
	[OriginalName("ConnectorEntityResolutionType_ResolveByIdentifier")]
	ResolveByIdentifier = 0,

	[OriginalName("ConnectorEntityResolutionType_SpecifiedList")]
	SpecifiedList = 1
}
