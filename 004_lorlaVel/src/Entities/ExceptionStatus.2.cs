/*
 * States for handling an exception record, from Pending at 0 through Retry, Hold, Ignore,
 * Processed and Failed at 5.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

public enum ExceptionStatus
{
	[OriginalName("ExceptionStatus_Pending")]
	Pending = 0,

	[OriginalName("ExceptionStatus_Retry")]
	Retry = 1,

	[OriginalName("ExceptionStatus_Hold")]
	Hold = 2,

	[OriginalName("ExceptionStatus_Ignore")]
	Ignore = 3,

	[OriginalName("ExceptionStatus_Processed")]
	Processed = 4,


	[OriginalName("ExceptionStatus_Failed")]
	Failed = 5
}
