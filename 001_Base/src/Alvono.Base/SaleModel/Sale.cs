/*
 * Holds one open sale and computes its totals on demand from SaleLines and Payments, never storing
 * them. Both collections are assigned only through Observe. Observe subscribes the sale to each
 * collection's CollectionChanged, so any add, remove or reset raises a change for every name in
 * TotalNames. Sale raises nothing when a field of a line already in the collection changes;
 * RefreshTotals and RefreshHeader exist for that. AddSaleLine numbers, appends and selects a line,
 * then raises SaleLineAdded. Delta compares the live lines with the RestorationPoint snapshot,
 * which ToRestorationPoint produces and the caller assigns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alvono.Base;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Enums;
using Alvono.SaleModel.DiscountEngine;

namespace Alvono.SaleModel
{
    /// <summary>
    /// The open sale: its lines, payments, manual discounts and promotion triggers, the customer or loyalty card,
    /// and the totals computed from them. SaleConverter turns it into a PosTicket when it is finished.
    /// </summary>
    public class Sale : Bindable
    {
        /// <summary>
        /// Every computed property that reads SaleLines or Payments; RefreshTotals raises a change
        /// for each name, so a new total has to be listed here or bound views will not update.
        /// </summary>
        private static readonly string[] TotalNames =
        {
            nameof(TotalAmount), nameof(TotalQty), nameof(TotalDiscount), nameof(TotalSaleAmount), nameof(TotalRefundAmount),
            nameof(ReturnAmount), nameof(ReturnCount), nameof(DiscountCount), nameof(TotalPaid), nameof(TotalAmountText), nameof(TotalQtyText)
        };

        /// <summary>
        /// Backing fields of the two observed collections; written only by their setters so that
        /// Observe moves the CollectionChanged handler along.
        /// </summary>
        private ObservableCollection<SaleLine> saleLines;
        private ObservableCollection<Payment> payments;
        /// <summary>
        /// The one line whose IsSelected flag this sale set to true.
        /// </summary>
        private SaleLine selectedSaleLine;
        private Refund refund;
        /// <summary>
        /// The explicit refund flag; IsRefund is also true whenever Refund is set, whatever this
        /// field holds.
        /// </summary>
        private bool isRefund;

        /// <summary>
        /// Assigns through the setters, not the fields, so the new collections are subscribed
        /// before any line is added.
        /// </summary>
        public Sale()
        {
            SaleLines = new ObservableCollection<SaleLine>();
            Payments = new ObservableCollection<Payment>();
        }

        /// <summary>
        /// Chains to this() so the collections exist. A null guid gets a fresh Guid.NewGuid(),
        /// replacing the one the property initializer already made.
        /// </summary>
        public Sale(int ticketNumber, int userId, string userName, int shiftId, int locationId, int deviceId, long locationNumber, long userNumber,
            Guid? guid = null, bool restored = false, bool isRefund = false, bool useVat = true) : this()
        {
            TicketNumber = ticketNumber;
            UserId = userId;
            UserName = userName;
            ShiftId = shiftId;
            LocationId = locationId;
            DeviceId = deviceId;
            LocationNumber = locationNumber;
            UserNumber = userNumber;
            Guid = guid ?? Guid.NewGuid();
            Restored = restored;
            // Writes the field directly, so no property change is raised during construction.
            this.isRefund = isRefund;
            UseVat = useVat;
        }

        /// <summary>
        /// Raised by AddSaleLine after the line is in SaleLines and selected; RaiseSaleLineAdded
        /// lets other code raise it for a line added another way.
        /// </summary>
        public event EventHandler<SaleLine> SaleLineAdded;

        public int TicketNumber { get; set; }
        public Guid Guid { get; set; } = Guid.NewGuid();
        public TicketTypeEnum TicketTypeEnum { get; set; } = TicketTypeEnum.Sale;
        public DateTime Created { get; set; } = DateTime.Now;
        public DateTime CreatedUTC { get; set; } = DateTime.UtcNow;
        public DateTime TransactionDate { get; set; } = DateTime.Now;
        public DateTime TransactionDateUtc { get; set; } = DateTime.UtcNow;
        public int UserId { get; set; }
        public string UserName { get; set; }
        public long UserNumber { get; set; }
        public int ShiftId { get; set; }
        public int LocationId { get; set; }
        public long LocationNumber { get; set; }
        public int DeviceId { get; set; }
        public long DeviceNumber { get; set; }
        public int DeviceOrderNumber { get; set; }
        public string Status { get; set; }
        public bool IsFinished { get; set; }
        public bool Stopped { get; set; }
        public bool Restored { get; set; }
        public bool Locked { get; set; }
        public bool IsEnabled { get; set; } = true;
        public bool UseVat { get; set; } = true;
        public int? ReservationId { get; set; }
        public int? PriceLineId { get; set; }
        public string Remark { get; set; }
        public string Reference { get; set; }
        public string CustomerReference { get; set; }
        public string CustomerEmailAddress { get; set; }
        public string InvoiceNumber { get; set; }
        public string PiggyRewardId { get; set; }
        public int? FloorId { get; set; }
        public int? FloorObjectId { get; set; }
        public string TabInfo1 { get; set; }
        public string TabInfo2 { get; set; }
        public Dictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>();
        public List<PosTicketFormData> FormData { get; set; } = new List<PosTicketFormData>();
        public OfflineTransactionData OfflineTransactionData { get; set; }
        public PosTicketOrderInfo PosTicketOrderInfo { get; set; }
        public PosTicketFlightInfo PosTicketFlightInfo { get; set; }

        public bool HasFlightInfo => PosTicketFlightInfo != null;
        public Customer Customer { get; set; }
        public SaleDiscountEngineCard Card { get; set; }
        public PosTicketLoyaltyCard PosLoyaltyCard { get; set; }
        public ManualDiscountCollection ManualDiscounts { get; set; } = new ManualDiscountCollection();
        public ObservableCollection<SaleTrigger> Triggers { get; set; } = new ObservableCollection<SaleTrigger>();
        public List<TransactionInfo> MergedTransactions { get; set; } = new List<TransactionInfo>();

        /// <summary>The lines as they were when the sale was last sent to the kitchen (or parked).</summary>
        public List<SaleLine> RestorationPoint { get; set; } = new List<SaleLine>();

        public ObservableCollection<SaleLine> SaleLines
        {
            get => saleLines;
            // Observe detaches the old collection, attaches the new one and refreshes all totals,
            // because their source changed.
            set => saleLines = Observe(saleLines, value);
        }

        public ObservableCollection<Payment> Payments
        {
            get => payments;
            set => payments = Observe(payments, value);
        }

        public SaleLine SelectedSaleLine
        {
            get => selectedSaleLine;
            set
            {
                // Clears the flag on the previous line, so this setter leaves at most one line
                // marked selected.
                if (selectedSaleLine != null)
                    selectedSaleLine.IsSelected = false;
                selectedSaleLine = value;
                if (selectedSaleLine != null)
                    selectedSaleLine.IsSelected = true;
                // Raised even when the same line is assigned again.
                RaisePropertyChanged(nameof(SelectedSaleLine));
            }
        }

        /// <summary>Tells the views that the selected line changed (when it was set on the line instance itself).</summary>
        public void OnSelectedSaleLineChanged() => RaisePropertyChanged(nameof(SelectedSaleLine));

        /// <summary>The refunded transaction, when this sale refunds another one.</summary>
        public Refund Refund
        {
            get => refund;
            set
            {
                refund = value;
                // Only IsRefund is announced, because its value depends on this one; nothing here
                // raises a change for Refund itself.
                RaisePropertyChanged(nameof(IsRefund));
            }
        }

        public bool IsRefund
        {
            // Example: a sale built with isRefund false reports true as soon as a Refund is
            // assigned, and false again when Refund is set back to null.
            get => isRefund || Refund != null;
            set => isRefund = value;
        }

        public bool HasCustomer => Customer != null;
        public bool HasLoyaltyCard => Card != null;
        public bool HasPosLoyaltyCard => PosLoyaltyCard != null;
        /// <summary>
        /// Counts header data only, not lines; an empty Remark string counts as no remark.
        /// </summary>
        public bool HasAnyInfo => Customer != null || Card != null || Payments.Any() || Triggers.Any() || !string.IsNullOrEmpty(Remark) || FloorObjectId.HasValue || PosTicketFlightInfo != null;
        /// <summary>
        /// Example: a finished sale is never unfinished work; an open sale with no lines but a
        /// customer or a payment is.
        /// </summary>
        public bool HasUnfinishedWork => !IsFinished && (SaleLines.Any() || HasAnyInfo);
        /// <summary>The text of the first line, shown for a parked sale.</summary>
        public string TransactionFirstSaleLineText => SaleLines.FirstOrDefault()?.ProductTitle;
        /// <summary>
        /// Example: DeviceNumber 3 and DeviceOrderNumber 17 give "3-17".
        /// </summary>
        public string OrderNumber => $"{DeviceNumber}-{DeviceOrderNumber}";
        public (string key, string value) LogContext => ("Sale", Guid.ToString());

        /// <summary>
        /// Includes returned and refunded lines; TotalSaleAmount below leaves both out.
        /// </summary>
        public decimal TotalAmount => SaleLines.Sum(l => l.Amount);
        public decimal TotalQty => SaleLines.Sum(l => l.Qty);
        public string TotalAmountText => TotalAmount.FormatCurrencyString(2);
        /// <summary>
        /// Example: 2.5 prints as "2.5" and 3 as "3"; at most two decimals are shown.
        /// </summary>
        public string TotalQtyText => TotalQty.ToString("0.##");
        public decimal TotalDiscount => SaleLines.Sum(l => l.Discount);
        /// <summary>
        /// Example: lines of 10, 5 (Returned) and 3 (Refunded) give TotalAmount 18, TotalSaleAmount
        /// 10, ReturnAmount 5 and TotalRefundAmount 3. A line flagged both Returned and Refunded
        /// counts in both of those sums.
        /// </summary>
        public decimal TotalSaleAmount => SaleLines.Where(l => !l.Returned && !l.Refunded).Sum(l => l.Amount);
        public decimal TotalRefundAmount => SaleLines.Where(l => l.Refunded).Sum(l => l.Amount);
        public decimal ReturnAmount => SaleLines.Where(l => l.Returned).Sum(l => l.Amount);
        public int ReturnCount => SaleLines.Count(l => l.Returned);
        public int DiscountCount => SaleLines.Count(l => l.HasDiscount);
        public decimal TotalPaid => Payments.Where(p => p.IsSuccess).Sum(p => p.Amount);   // a declined card stays listed (007) but pays nothing

        /// <summary>Lines added or changed since the restoration point; a removed line comes back with a negative quantity.</summary>
        public List<SaleLine> Delta
        {
            // Lines are matched by Guid, and only Qty is compared, so a change of price or text on
            // a matched line is not reported. Changed and removed lines come back as copies, so
            // the live lines are not altered.
            get
            {
                var result = new List<SaleLine>();
                foreach (var line in SaleLines)
                {
                    // When the snapshot holds several lines with this Guid, the first one is
                    // compared.
                    var before = RestorationPoint.FirstOrDefault(r => r.Guid == line.Guid);
                    if (before == null)
                        result.Add(line);
                    else if (before.Qty != line.Qty)
                        result.Add(line.Copy().With(l => l.Qty = line.Qty - before.Qty));
                }
                // Example: B with Qty 1 in the snapshot and no longer in SaleLines is reported as
                // a copy with Qty -1.
                foreach (var removed in RestorationPoint.Where(r => SaleLines.All(l => l.Guid != r.Guid)))
                    result.Add(removed.Copy().With(l => l.Qty = -removed.Qty));
                return result;
            }
        }

        /// <summary>Adds the line as the last one, with the next free index, and selects it.</summary>
        public void AddSaleLine(SaleLine saleLine)
        {
            // The next index is the highest current index plus one, not the count. Example:
            // indexes 1, 2 and 4 give 5, and an empty sale starts at 1. Indexes stay unique among
            // the current lines. After the highest line is removed, its number is handed out
            // again.
            saleLine.SaleLineIndex = SaleLines.Any() ? SaleLines.Max(l => l.SaleLineIndex) + 1 : 1;
            // The Add raises CollectionChanged, so the totals are refreshed before the line is
            // selected.
            SaleLines.Add(saleLine);
            SelectedSaleLine = saleLine;
            // Raised last, so handlers see the line already indexed, listed and selected.
            RaiseSaleLineAdded(saleLine);
        }

        public void RaiseSaleLineAdded(SaleLine saleLine) => SaleLineAdded?.Invoke(this, saleLine);

        /// <summary>
        /// The snapshot holds what each line's Copy returns rather than the live instances, so
        /// Delta compares against those.
        /// </summary>
        public List<SaleLine> ToRestorationPoint() => SaleLines.Select(l => l.Copy()).ToList();

        /// <summary>Points the loyalty card earns on this sale: the amount of the lines that earn points times the ratio.</summary>
        public void CalculateEarnedLoyaltyPoints(decimal earnRatio)
        {
            // Without a card nothing is computed and EarnedPoints is left untouched.
            if (Card == null)
                return;
            // Example: earning lines of 20 and 10, a non-earning line of 5 and a ratio of 0.5 give
            // 15 points.
            Card.EarnedPoints = SaleLines.Where(l => l.EarnLoyaltyPoints).Sum(l => l.Amount) * earnRatio;
        }

        public string GetPrintableOrderNumber(OrderNumberPrintingEnum orderNumberPrinting)
        {
            // Without a positive order number there is nothing to print, whatever the mode.
            if (DeviceOrderNumber <= 0)
                return null;
            switch (orderNumberPrinting)
            {
                // Example: with DeviceNumber 3 and DeviceOrderNumber 17, Simple gives "17", Full
                // gives "3-17" and any other mode gives null.
                case OrderNumberPrintingEnum.Simple:
                    return DeviceOrderNumber.ToString();
                case OrderNumberPrintingEnum.Full:
                    return OrderNumber;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Customer, Card and Remark are plain auto-properties that raise nothing, so views bound
        /// to them update only when this is called.
        /// </summary>
        public void RefreshHeader()
        {
            RaisePropertyChanged(nameof(Customer));
            RaisePropertyChanged(nameof(Card));
            RaisePropertyChanged(nameof(Remark));
            RaisePropertyChanged(nameof(IsRefund));
        }

        public void RefreshTotals()
        {
            foreach (var name in TotalNames)
                RaisePropertyChanged(name);
        }

        /// <summary>
        /// Unsubscribes the replaced collection, so its later changes no longer touch the totals,
        /// then subscribes the new one.
        /// </summary>
        private ObservableCollection<T> Observe<T>(ObservableCollection<T> old, ObservableCollection<T> value)
        {
            if (old != null)
                old.CollectionChanged -= OnCollectionChanged;
            if (value != null)
                value.CollectionChanged += OnCollectionChanged;
            RefreshTotals();
            return value;
        }

        /// <summary>
        /// The handler shared by both collections; each kind of change leads to the same full
        /// refresh.
        /// </summary>
        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => RefreshTotals();
    }
}
