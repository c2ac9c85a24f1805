using Alvono.Base.Base.Enums;
using Alvono.Base.PosTicket.Enums;
using System;

namespace Alvono.Base.SaleModel
{
    public class PaymentType
    {
        public PaymentType()
        {
        }

        public PaymentType(
            int id,
            string name,
            PaymentTypeCategory paymentTypeCategory,
            Func<string, string> toLocalize = null,
            FontIconEnum icon = FontIconEnum.None,
            bool canCombine = true,
            TicketTypeEnum bookAs = TicketTypeEnum.Sale,
            bool canRefund = true,
            string symbol = "",
            EftProviderType eftProviderType = EftProviderType.None,
            string eftConfiguration = null)
            : this()
        {
            Id = id;
            PaymentTypeCategory = paymentTypeCategory;
            Name = DisplayName = name;
            if (toLocalize != null)
            {
                DisplayName = toLocalize(Name);
            }
            Icon = icon;
            CanCombine = canCombine;
            BookAs = bookAs;
            CanRefund = canRefund;
            Symbol = symbol;
            EftProviderType = eftProviderType;
            EftConfiguration = eftConfiguration;
        }

        public int Id { get; set; }

        public PaymentTypeCategory PaymentTypeCategory { get; set; }

        public string Name { get; set; }

        public Guid Guid { get; set; }

        public string DisplayName { get; set; }

        public bool CanReverse { get; set; }

        public bool OpenDrawer { get; set; }

        public bool OpenDrawerRefund { get; set; }

        public string Symbol { get; set; }

        public int CurrencyId { get; set; }

        public string CurrencyISO { get; set; }

        public EftProviderType? EftProviderType { get; set; }

        public string EftConfiguration { get; set; }

        public bool IsFixedAmount
        {
            get { return FixedAmount.HasValue; }
        }

        public bool PayWithPinPad
        {
            get { return PaymentTypeCategory == PaymentTypeCategory.Eft; }
        }

        public bool IsForCustomer
        {
            get { return CustomerMode == CustomerModeEnum.CustomerNeeded; }
        }

        public bool NeedLoyaltyCard
        {
            get
            {
                return CustomerMode == CustomerModeEnum.LoyaltyCardNeeded;
            }
        }

        public int CompanyId { get; set; }

        public string Number { get; set; }

        public int MenuOrder { get; set; }

        public bool CanCombine { get; set; } = true;

        public TicketTypeEnum BookAs { get; set; } = TicketTypeEnum.Sale;

        public bool IsRefundable { get; set; } = true;

        public bool CanRefund { get; set; } = true;

        public RefundModeEnum RefundMode { get; set; }

        public CustomerModeEnum CustomerMode { get; set; }

        public bool BurnPoints { get; set; }

        public decimal? FixedAmount { get; set; }

        public AskRemarkModeEnum AskRemarkMode { get; set; }

        public string AskRemarkComment { get; set; }

        public bool IsActive { get; set; } = true;

        public OptionsModeEnum OptionsMode { get; set; }

        public string OptionName { get; set; }

        public int? OptionId { get; set; }

        public string OptionNumber { get; set; }

        public FontIconEnum Icon { get; set; }

        public bool SymbolIsVisible
        {
            get { return !String.IsNullOrEmpty (Symbol); }
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
