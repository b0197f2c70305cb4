/*
 * Flag set of card brands, one bit each; Visa | MasterCard is 1 + 4 = 5.
 */
using System;

namespace lorlaVel.Entities;

[Flags]
public enum CreditCardType
{
	Undefined = 0,

	Visa = 1,

	Discover = 2,

	MasterCard = 4,

	AmericanExpress = 8

}
