/*
 * Chart kinds for display; the protobuf names are upper case, such as GraphType_BAR, while the C#
 * members are Pascal case.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

public enum GraphType
{
	[OriginalName("GraphType_Unspecified")]
	Unspecified = 0,

	[OriginalName("GraphType_BAR")]
	Bar = 1,

	[OriginalName("GraphType_CARD")]
	Card = 2,

	[OriginalName("GraphType_PIE")]
	Pie = 3,

	[OriginalName("GraphType_LINE")]
	Line = 4,


	[OriginalName("GraphType_TABLE")]
	Table = 5

}
