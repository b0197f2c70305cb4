/*
 * Sets a column's sort direction; None is 0, Descending 1 and Ascending 2.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;
public enum ColumnSortOrder
{
	[OriginalName("ColumnSortOrder_None")]
	None = 0,

	[OriginalName("ColumnSortOrder_Descending")]
	Descending = 1,

	[OriginalName("ColumnSortOrder_Ascending")]
	Ascending = 2
}
