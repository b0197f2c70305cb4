/*
 * Text match modes numbered 1 to 4; as in ScalarOperator, zero matches no member.
 */
namespace lorlaVel.Entities
{
	public enum TextMatchOperator
	{
		/// <summary>
		/// Exact match
		/// </summary>
		Matches = 1,
		/// <summary>
		/// text contains this
		/// </summary>
		Contains = 2,
		/// <summary>
		/// Text begins with this
		/// </summary>
		StartsWith = 3,
		/// <summary>
		/// Text ends with this
		/// </summary>
		EndsWith = 4,
	}
}
