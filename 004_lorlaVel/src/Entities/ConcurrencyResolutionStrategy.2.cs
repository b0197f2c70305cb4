/*
 * Selects how conflicting writes are resolved; OptimisticConcurrency is 0 and so the default, and
 * Custom jumps to 10.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

public enum ConcurrencyResolutionStrategy
{
	[OriginalName("ConcurrencyResolutionStrategy_OptimisticConcurrency")]
	OptimisticConcurrency = 0,

	[OriginalName("ConcurrencyResolutionStrategy_LastWriterWins")]
	LastWriterWins = 1,

	[OriginalName("ConcurrencyResolutionStrategy_Custom")]
	Custom = 10
}
