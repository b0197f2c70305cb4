/*
 * Reserved option labels numbered implicitly from zero, so reordering members changes stored
 * values.
 */
namespace lorlaVel.Entities
{
    public enum ReservedLineOptionLabels
    {
        DirectorModuleId,
        CopyFromLoginDomain,
        ProvisionKey,
        ClubMemberPreferences,
        RepeatDelivery,
        EGiftMessage,
        EGiftCardDetails,
    }
}
