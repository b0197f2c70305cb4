/*
 * Pairs a User with its session key and usage identifier.
 */
namespace lorlaVel.Entities
{
    public class UserSession
    {
        public User User { get; set; }

        public string SessionKey { get; set; }

        public string UsageId { get; set; }
    }
}
