/*
 * IEntity exposes a read-only integer Id. ICommonProperties groups nullable creator, modifier and
 * deleter ids with their times, so an unset value stays null rather than zero.
 */
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;

namespace Lantetec.Domain.Data.Common
{
    using System;

    public interface IEntity
    {
        Int32 Id { get; }
    }

    public interface ICommonProperties
    {
        Nullable<int> CreatedBy { get; set; }
        Nullable<DateTime> CreatedOn { get; set; }
        Nullable<int> DeletedBy { get; set; }
        Nullable<DateTime> DeletedOn { get; set; }
        Nullable<int> ModifiedBy { get; set; }
        Nullable<DateTime> ModifiedOn { get; set; }
    }
}
