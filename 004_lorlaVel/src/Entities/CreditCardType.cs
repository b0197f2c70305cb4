/*
 * Card brands as bit flags, so one value can combine several; for example, Visa | MasterCard is 1
 * + 4 = 5.
 */
namespace lorlaVel.Entities;

/// <summary>
/// per tenderType
/// </summary>
[System.Flags]
public enum CreditCardType {
  Undefined = 0,
  Visa = 1,
  Discover = 2,
  MasterCard = 4,
  AmericanExpress = 8,
}
