/*
 * Comparison operators numbered 1 to 5, so zero, the unset default, matches no member.
 */
namespace lorlaVel.Entities
{
	public enum ScalarOperator
	{
		/// <summary>
		/// ==
		/// </summary>
		EQ = 1,
		/// <summary>
		/// <
		/// </summary>
		LT = 2,
		/// <summary>
		/// >
		/// </summary>
		GT = 3,
		/// <summary>
		/// <=
		/// </summary>
		LE = 4,
		/// <summary>
		/// >=
		/// </summary>
		GE = 5,
	}
}
