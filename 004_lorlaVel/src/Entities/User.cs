/*
 * Plain user record holding an identity Guid, name and email strings, a UserType value, an owning
 * client Guid and an optional edition Guid.
 */
using System;

namespace lorlaVel.Entities
{
    public class User
    {
        public Guid Uid { get; set; }

        public string Username { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public UserType UserType { get; set; }

        public Guid ClientUid { get; set; }

        public Guid? EditionUid { get; set; }
    }
}
