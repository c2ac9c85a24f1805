using System.Collections.Generic;

namespace QuabeZo.Shared.Models
{
    /// <summary>A user as the back office exports it: with its roles and the POS access codes of each role.</summary>
    public class User
    {
        public List<UserRole> UserRoles { get; set; }
    }

    public class UserRole
    {
        public Role Role { get; set; }
    }

    public class Role
    {
        public List<RolePosAccessCode> RolePosAccessCodes { get; set; }
    }

    public class RolePosAccessCode
    {
        public int PosAccessCodeId { get; set; }
    }
}
