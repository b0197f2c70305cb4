/*
 * Kind of operation an exception concerns; Command is 0 and thus the default.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

public enum ExceptionType
{
	[OriginalName("ExceptionType_Command")]
	Command = 0,

	[OriginalName("ExceptionType_Modify")]
	Modify = 1,

	[OriginalName("ExceptionType_Delete")]
	Delete = 2
}
