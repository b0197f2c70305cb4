/*
 * Distinguishes transaction carts from order carts, with Undefined at 0 as the unset default.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum CartType
	{
		[OriginalName("CartType_Undefined")]
		Undefined = 0,

		[OriginalName("CartType_Transaction")]
		Transaction = 1,

		[OriginalName("CartType_Order")]
		Order = 2
	}
}
