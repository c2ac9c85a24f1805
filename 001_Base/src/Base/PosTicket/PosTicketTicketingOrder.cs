/*
 * A ticketing order placed on a ticket, with reseller, voucher, payment totals and administration
 * data, and order lines that each carry VAT, prices, discounts, attributes and ticket details. All
 * data sits in public fields, which Json.NET serializes like writable properties. Totals and
 * amounts are stored as given; nothing here computes them from the lines.
 */
using System.Collections.Generic;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;

namespace Alvono.Base.PosTicket
{
    public class PosTicketTicketingOrder : PosTicketObject
    {
        public string ExternalReference;
        public string VoucherBarcode;
        public List<PosTicketTicketingOrderLine> Orderlines;
        public int? BookingId;
        public int PaymentStatus;
        public int ResellerId;
        public string ResellerName;
        public string Remark;
        public decimal TotalOrderValue;
        public decimal TotalAmount;
        public decimal PaidAmount;
        public decimal OpenAmount;
        public VoucherTypes VoucherType;
        public ResellerTypes ResellerType;
        public bool? SendToERP;
        public int AdministrationId;
        public string AdministrationCode;
        public string SourceId;
        public string SourceDescription;
        public int ResellerNumber;
        public int? OrderId;
        public bool Modified;
        public bool PrintOnlineGroupData;
        
        public List<PosTicketTicketingOrderAttribute> OrderAttributes;

        /// <summary>
        /// Fixes the object type and name reported by the base class for every order.
        /// </summary>
        public PosTicketTicketingOrder() : base(TicketObjectTypes.TicketingOrder, "TicketingOrder") { }

        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no named member.
        /// </summary>
        public enum VoucherTypes
        {
            OtherType = 1,
            OnlinePrePaid,
            OnlineFullyPaid,
            PaperPrePaid,
            PaperFullyPaid,
            OnlineGroup
        }

        /// <summary>
        /// Also numbered from 1, so 0 matches no named member.
        /// </summary>
        public enum ResellerTypes
        {
            None = 1,
            PreOnline,
            PostOnline,
            PreOffline,
            PostOffline,
            ShopInShop,
            ITB,
            KAS
        }
    }

    /// <summary>
    /// One order line; quantity, unit price, discount, VAT and line totals are stored values, not
    /// derived from one another here.
    /// </summary>
    public class PosTicketTicketingOrderLine
    {
        public long ItemId;
        public string ExternalItemId;
        public string LineReference;
        public int Qty;
        public string Description;
        public int VatId;
        public decimal VatPercentage;
        public decimal VatAmount;
        public decimal UnitPrice;
        public decimal UnitDiscount;
        public decimal LineAmount;
        public decimal LineValue;
        public decimal LineDiscountAmount;

        /// <summary>
        /// Per-line key-value data, serialized through its dictionary.
        /// </summary>
        public PosTicketAttributes Attributes;

        public string ExtraFields;

        public PosTicketTicketDetails TicketDetails;
        public decimal UnitCommission;
        public int? LineId;
        public string LineAttributes;
    }

    /// <summary>
    /// A name/value pair with a display label, used for order-level attributes.
    /// </summary>
    public class PosTicketTicketingOrderAttribute
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string DisplayName { get; set; }
    }
}
