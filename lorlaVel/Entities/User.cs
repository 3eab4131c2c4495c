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
        /// <summary>
        /// UserType is the protobuf enum defined in LorlaVelTypes: Standard, Pro and Enterprise.
        /// </summary>
        public UserType UserType { get; set; }
        public Guid ClientUid { get; set; }
        public Guid? EditionUid { get; set; }
    }
}
