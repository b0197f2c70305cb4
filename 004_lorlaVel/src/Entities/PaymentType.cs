/*
 * Payment methods; unlike most other lists here, it carries no wire names.
 */
using System;

namespace lorlaVel.Entities
{
	/// <summary>
	/// As bit flags, CreditCard | GiftCard gives 3.
	/// </summary>
	[Flags]
	public enum PaymentType
	{
		Undefined = 0,

		CreditCard = 1,
		GiftCard = 2,
		ElectronicFunds = 4,
		PayPal = 8,
		/// <summary>Automated Clearing House, which is one of the older but stlll prevalent means of electronic transfer of funds</summary>
		ACH = 16,
		LoyaltyCard = 32,
	}
}
