using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;
using SQLite;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lantetec.Domain.Data
{
    /// <summary>
    /// SQLite row for a payment type. Its key is supplied by the caller rather than generated by
    /// the database.
    /// </summary>
    public class DbPaymentType
    {
        /// <summary>
        /// Id must be set before insert. A duplicate Id violates the primary key.
        /// </summary>
        [PrimaryKey]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }

        public int CompanyId { get; set; }
        public Guid Guid { get; set; }

        public PaymentTypeCategory Category { get; set; }

        public string Number { get; set; }

        public int MenuOrder { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// Flag that indicates whether the payment type allows other payment types to combine in the same transaction or not.
        /// </summary>
        public bool CanCombine { get; set; }

        public bool CanRefund { get; set; }
        public bool CanReverse { get; set; }
        public RefundModeEnum RefundMode { get; set; }
        public CustomerModeEnum CustomerMode { get; set; }

        public bool BurnPoints { get; set; }

        /// <summary>
        /// The type of eft provider to use, if the payment method is of type eft
        ///
        /// No value means no provider
        /// </summary>
        public EftProviderType? EftProviderType { get; set; }

        /// <summary>
        /// Specifies the amount to use for predefined number payment types
        /// </summary>
        public decimal? FixedAmount { get; set; }

        public AskRemarkModeEnum AskRemarkMode { get; set; }
        public string AskRemarkComment { get; set; }

        public OptionsModeEnum OptionsMode { get; set; }

        /// <summary>
        /// SQLite ignores this list, so options are not saved with the row. They live in their own
        /// table, are linked by PaymentTypeId and must be filled separately.
        /// </summary>
        [Ignore] public virtual List<PaymentTypeOption> PaymentTypeOptions { get; set; }

        public bool OpenDrawer { get; set; }
        public bool OpenDrawerRefund { get; set; }

    }

    /// <summary>
    /// Option of a payment type, linked to its parent only through PaymentTypeId.
    /// </summary>
    public class PaymentTypeOption
    {
        [PrimaryKey]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }

        /// <summary>
        /// Holds the Id of the parent DbPaymentType.
        /// </summary>
        public int PaymentTypeId { get; set; }

        public string Number { get; set; }

        public int MenuOrder { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// Specifies the amount to use for predefined number payment types
        /// </summary>
        public decimal? FixedAmount { get; set; }
    }
}
