using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

/// <summary>Ace-layer integration: how a dimension's value is computed at query time.</summary>
public enum DimensionBehavior
{
	/// <summary>
	/// Zero is the unset default; Standard must be chosen explicitly.
	/// </summary>
	[OriginalName("DimensionBehavior_Unspecified")]
	Unspecified = 0,
	[OriginalName("DimensionBehavior_Standard")]
	Standard = 1,
	/// <summary>Value comes from caller-supplied filter parameters.</summary>
	[OriginalName("DimensionBehavior_Parameterized")]
	Parameterized = 2,
	/// <summary>Value is computed inside the data source (no user-supplied source required).</summary>
	[OriginalName("DimensionBehavior_Computed")]
	Computed = 3,
	/// <summary>Value is a foreign-key reference to another entity.</summary>
	[OriginalName("DimensionBehavior_EntityReference")]
	EntityReference = 4
}
