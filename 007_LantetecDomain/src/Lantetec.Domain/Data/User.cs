/*
 * POS user row keyed by Id, with Email and PinCode indexed for lookup; access codes are kept as
 * one comma-separated string that HasAccess checks.
 */
using System;
using System.Linq;
using SQLite;

namespace Lantetec.Domain.Data
{
    public class User
    {
        [PrimaryKey]
        public int Id { get; set; }

        public long Number { get; set; }

        [Indexed]
        public string Email { get; set; }

        public string PasswordHash { get; set; }

        public bool IsDisabled { get; set; }

        public string Name { get; set; }

        [Indexed]
        public string PinCode { get; set; }

        public string PosAccessCodes { get; set; }

        public int CompanyId { get; set; }

        public override string ToString()
        {
            return $"{this.Number} - {this.Name}";
        }

        /// <summary>
        /// Splits on commas and needs an exact match, so "A, B" grants "A" but not "B" because of
        /// the space; null or blank codes deny everything.
        /// </summary>
        public bool HasAccess(string code)
        {
            if (string.IsNullOrWhiteSpace(this.PosAccessCodes))
                return false;

            return this.PosAccessCodes.Split(',').Contains(code);
        }
    }
}
