/*
 * Carries a user Guid, login domain, username and password as mutable properties.
 */
using System;

namespace lorlaVel.Entities
{
    public class UserSessionRequest
    {
        public Guid Uid { get; set; }

        public string LoginDomain { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
