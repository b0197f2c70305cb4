using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;
/// <summary>
/// Describes the result of a batch clearing action; i.e., whether it was successful or
/// a failure; this is also used for undoing point transactions
/// </summary>
public enum BatchResult
{
	/// <summary>
	/// Unknown is zero, so a result that was never set reads as Unknown rather than Success.
	/// </summary>
	[OriginalName("BatchResult_Unknown")]
	Unknown = 0,

	[OriginalName("BatchResult_Success")]
	Success = 1,

	[OriginalName("BatchResult_PartialSuccess")]
	PartialSuccess = 2,

	[OriginalName("BatchResult_Canceled")]
	Canceled = 3,

	/// <summary>
	/// Numeric values are persisted; keep them stable when adding results.
	/// </summary>
	[OriginalName("BatchResult_Failed")]
	Failed = 4,

}
