/*
 * Decides whether a customer record carries at least one identifier it could be looked up by,
 * checking deterministic keys first, then email, phone and card or device values.
 */
using lorlaVel.Entities.Customers;
using lorlaVel.Extensions;

namespace lorlaVel.Entities.Customers
{
    public static class CustomerResolutionExtensions
    {
		/// <summary>
		/// A null customer gives false; otherwise the first group with any non-blank value returns
		/// true, so a record holding only Phone2 resolves just as one with a Uid does.
		/// </summary>
		public static bool IsResolvable(this ICustomerResolutionIds customer)
        {
            if (customer == null)
                return false;

            // Deterministic identifiers
            if (customer.Uid.IsNotEmpty() || customer.ExternalId.IsNotNullOrWhiteSpace())
                return true;

            if (customer.Code.IsNotNullOrWhiteSpace())
                return true;

            // Email-based lookup
            if (customer.EmailAddress.IsNotNullOrWhiteSpace() ||
                customer.EmailAddress2.IsNotNullOrWhiteSpace())
                return true;

            // Phone-based lookup
            if (customer.MobilePhone.IsNotNullOrWhiteSpace() ||
                customer.Phone1.IsNotNullOrWhiteSpace() ||
                customer.Phone2.IsNotNullOrWhiteSpace())
                return true;

            // Device- / card-based lookup
            if (customer.LoyaltyCardNumber.IsNotNullOrWhiteSpace() ||
                customer.MobileDeviceId.IsNotNullOrWhiteSpace() ||
                customer.RegisteredCard.IsNotNullOrWhiteSpace())
                return true;

            // Reached only when Uid is empty and every listed string is null or whitespace.
            return false;
        }
	}
}
