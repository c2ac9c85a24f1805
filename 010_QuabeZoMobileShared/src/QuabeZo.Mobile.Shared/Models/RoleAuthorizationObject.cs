using Alvono.Base.Base.Enums;
using System;

namespace QuabeZo.Shared.Models
{
    /// <summary>
    /// Used to tie roles to authorization objects
    /// </summary>
    public class RoleAuthorizationObject
    {
        public int RoleId { get; set; }

        public AuthorizationObjectType AuthorizationObjectType { get; set; }

        /// <summary>
        /// Guid of the object, read in the kind given by AuthorizationObjectType.
        /// </summary>
        public Guid AuthorizationObjectGuid { get; set; }
    }
}
