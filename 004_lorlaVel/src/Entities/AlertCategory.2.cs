/*
 * Defines alert categories for protobuf exchange; each OriginalName carries the AlertCategory_
 * prefix, and Unspecified at 0 is the C# default.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

public enum AlertCategory
{
    [OriginalName("AlertCategory_Unspecified")]
    Unspecified = 0,

    [OriginalName("AlertCategory_Informational")]
    Informational = 1,

    [OriginalName("AlertCategory_Confirmation")]
    Confirmation = 2,

    [OriginalName("AlertCategory_Problem")]
    Problem = 3
}
