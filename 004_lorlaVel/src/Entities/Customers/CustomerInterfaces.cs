/*
 * Declares customer-related interfaces. All of them except ICustomerResolutionIds have no members,
 * so implementing them adds no obligations. ICustomerResolutionIds exposes only getters, so the
 * interface alone gives no way to change an identifier.
 */
using System;

namespace lorlaVel.Entities.Customers
{
    public interface IPartySummary
    {
    }

    public interface IContact
    {
    }

    public interface ISegmentIdentifier
    {
    }

    /// <summary>
    /// The identifiers a customer can be looked up by.
    /// </summary>
    public interface ICustomerResolutionIds
    {
        Guid Uid { get; }
        string ExternalId { get; }
        string Code { get; }
        string EmailAddress { get; }
        string EmailAddress2 { get; }
        string MobilePhone { get; }
        string Phone1 { get; }
        string Phone2 { get; }
        string LoyaltyCardNumber { get; }
        string MobileDeviceId { get; }
        string RegisteredCard { get; }
    }

    public interface ICustomerSummary
    {
    }

    public interface IPhoneNumbers
    {
    }
}
