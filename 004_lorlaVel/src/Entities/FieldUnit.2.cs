using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

/// <summary>
/// Describes what kind of measurement a field represents, which determines
/// how it should be labeled and formatted in data exports.
/// </summary>
public enum FieldUnit
{
	/// <summary>
	/// Zero means no unit is set, so an export gives the field no unit-specific label or format.
	/// </summary>
	[OriginalName("FieldUnit_Unspecified")]
	Unspecified = 0,

	[OriginalName("FieldUnit_Count")]
	Count = 1,

	[OriginalName("FieldUnit_Money")]
	Money = 2,

	[OriginalName("FieldUnit_Duration")]
	Duration = 3,

	[OriginalName("FieldUnit_Percent")]
	Percent = 4,

	[OriginalName("FieldUnit_Average")]
	Average = 5,

	[OriginalName("FieldUnit_Rate")]
	Rate = 6,

	[OriginalName("FieldUnit_Ratio")]
	Ratio = 7
}
