/*
 * Session data, holding the user, a session key and a usage id, and a login request carrying
 * domain, user name and password.
 */
using System;

namespace lorlaVel.Entities
{
    public class UserSession
    {
        public User User { get; set; }
        public string SessionKey { get; set; }
        public string UsageId { get; set; }
    }

    public class UserSessionRequest
    {
        public Guid Uid { get; set; }
        public string LoginDomain { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
