/*
 * Empty marker interfaces that group engagement events and message content kinds; none declares
 * members.
 */
namespace lorlaVel.Entities.Engagement
{
    public interface IEngagementEvent
    {
    }

    public interface ILegacyEngagementEvent
    {
    }

    public interface ISerializedEngagementEvent
    {
    }

    public interface ITextMessageContent
    {
    }

    public interface IEmailMessageContent
    {
    }
}
