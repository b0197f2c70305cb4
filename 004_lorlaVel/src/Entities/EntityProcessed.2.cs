/*
 * Processing outcome of an entity; Queued is the 0 default, and Pending sits at 8, apart from
 * Success and Failed.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;
public enum EntityProcessed
{
	[OriginalName("EntityProcessed_Queued")]
	Queued = 0,

	[OriginalName("EntityProcessed_Success")]
	Success = 1,

	[OriginalName("EntityProcessed_Failed")]
	Failed = 2,

	[OriginalName("EntityProcessed_Pending")]
	Pending = 8,
}
