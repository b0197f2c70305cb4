/*
 * Kinds of engagement list; with no explicit values, CustomerList is 0 through LoyaltyProgram at
 * 3.
 */
namespace lorlaVel.Entities;

public enum EngagementListType
{
    CustomerList,

    SubscriberGroup,

    Club,

    LoyaltyProgram
}
