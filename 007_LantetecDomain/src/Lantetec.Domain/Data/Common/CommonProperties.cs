/*
 * Audit fields shared by entities: nullable creation, modification and deletion timestamps, each
 * paired with the nullable id of the user who acted.
 */
using System;

namespace Lantetec.Domain.Data.Common
{
    public class CommonProperties : ICommonProperties
    {
        public DateTime? CreatedOn { get; set; }

        public int? CreatedBy { get; set; }

        public DateTime? ModifiedOn { get; set; }

        public int? ModifiedBy { get; set; }

        public DateTime? DeletedOn { get; set; }

        public int? DeletedBy { get; set; }
    }
}
