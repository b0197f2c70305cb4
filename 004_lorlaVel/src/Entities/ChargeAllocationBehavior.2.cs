/*
 * Chooses how a charge is allocated: natively, per line, per account, or as a product; Undefined
 * at 0 means no choice is set.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

public enum ChargeAllocationBehavior
{
	[OriginalName("ChargeAllocationBehavior_Undefined")]
	Undefined = 0,
	
	[OriginalName("ChargeAllocationBehavior_Native")]
	Native = 1,

	[OriginalName("ChargeAllocationBehavior_Line")] 
	Line = 2,

	[OriginalName("ChargeAllocationBehavior_Account")]
	Account = 3,

	[OriginalName("ChargeAllocationBehavior_AsProduct")]
	AsProduct = 4
}
