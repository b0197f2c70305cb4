/*
 * Flag set of payment methods, one bit each; CreditCard | PayPal is 1 + 8 = 9.
 */
using System;

namespace lorlaVel.Entities;
[Flags]
public enum PaymentType
{
	Undefined = 0,

	CreditCard = 1,

	GiftCard = 2,

	ElectronicFunds = 4,

	PayPal = 8,

	ACH = 16,

	LoyaltyCard = 32

}
