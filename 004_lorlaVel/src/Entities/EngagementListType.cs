/*
 * Kinds of engagement list. CustomerList is 0, so it is also the default value.
 */
namespace lorlaVel.Entities;

/// <summary>
///Enum to determine which type of engaggement list
/// </summary>
public enum EngagementListType {
  CustomerList = 0,
  SubscriberGroup = 1,
  Club = 2,
  LoyaltyProgram = 3,
}
