/*
 * Holds one line of a sale as a bindable model: item identity, pricing, VAT, kitchen routing,
 * ticket and timeslot data, and per-unit detail records. Each setter returns early when the value
 * is unchanged. Otherwise it raises change notifications for itself and for the computed
 * properties that read it, such as Amount, Description and the margins. Qty and SaleLineDetails
 * are coupled: for non-weight items the Qty setter keeps one SaleLineDetail per whole unit, and
 * weight items carry none. Discounts live on those details: Discount sums them, Amount subtracts
 * them, and SetSaleLineDetails followed by FillDiscountValues turns them into text per benefit
 * type.
 */
using Alvono.Base;
using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;
using Alvono.Base.PosTicket;
using Alvono.Base.SaleModel;
using VeltaZa.Common.Models.VeltaZa.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvono.SaleModel
{
    /// <summary>
    /// Bindable supplies RaisePropertyChanged. Every computed property here only updates in the UI
    /// when some setter names it explicitly, so a new derived property must be added to the
    /// notifications of each input it reads.
    /// </summary>
    public class SaleLine : Bindable
    {
        /// <summary>
        /// Starting value of the maxQty field. The Qty setter clamps against the MaxQty property,
        /// not this constant, so changing MaxQty on an instance moves the ceiling for that line
        /// only.
        /// </summary>
        private const int MaxQtyConst = 9999;

        private string productTitle;
        public string ProductTitle
        {
            get { return productTitle; }
            set
            {
                if (string.Equals(productTitle, value))
                {
                    return;
                }

                productTitle = value;
                // Description and DescriptionMaxQty both embed the title, so they are raised
                // before the title itself.
                this.RaisePropertyChanged(nameof(Description));
                this.RaisePropertyChanged(nameof(DescriptionMaxQty));
                this.RaisePropertyChanged(nameof(ProductTitle));
            }
        }

        /// <summary>
        /// Formatted quantity, then " x ", then the title. It is refreshed from the ProductTitle
        /// and Qty setters.
        /// </summary>
        public string Description => Qty.FormatNumberString(2, true) + " x " + ProductTitle;

        /// <summary>
        /// Formatted quantity, "/", formatted MaxQty, " - ", then the title. It is refreshed by the
        /// ProductTitle, Qty and MaxQty setters.
        /// </summary>
        public string DescriptionMaxQty => Qty.FormatNumberString(2, true) + "/" + MaxQty.FormatNumberString(2, true) + " - " + ProductTitle;

        private string itemDescription;
        public string ItemDescription
        {
            get { return itemDescription; }
            set
            {
                if (string.Equals(itemDescription, value)) return;

                itemDescription = value;
                this.RaisePropertyChanged(nameof(ItemDescription));
            }
        }

        private string description2;
        public string Description2
        {
            get { return description2; }
            set
            {
                if (string.Equals(description2, value)) return;
                description2 = value;
                this.RaisePropertyChanged(nameof(Description2));
            }
        }

        private string notes;
        public string Notes
        {
            get { return notes; }
            set
            {
                if (string.Equals(notes, value)) return;
                notes = value;
                // NotesIsVisible is derived from Notes, so it must be raised whenever Notes
                // changes.
                this.RaisePropertyChanged(nameof(NotesIsVisible));
                this.RaisePropertyChanged(nameof(Notes));
            }
        }

        private string barcode;
        public string Barcode
        {
            get { return barcode; }
            set
            {
                if (string.Equals(barcode, value)) return;
                barcode = value;
                this.RaisePropertyChanged(nameof(Barcode));
            }
        }

        private long itemId;
        public long ItemId
        {
            get { return itemId; }
            set
            {
                if (itemId == value) return;
                itemId = value;
                this.RaisePropertyChanged(nameof(ItemId));
            }
        }

        private string itemNumber;
        public string ItemNumber
        {
            get { return itemNumber; }
            set
            {
                if (string.Equals(itemNumber, value)) return;
                itemNumber = value;
                this.RaisePropertyChanged(nameof(ItemNumber));
            }
        }

        private long? itemVariantId;
        public long? ItemVariantId
        {
            get { return itemVariantId; }
            set
            {
                // Nullable comparison uses lifted equality: null against null counts as equal and
                // returns early, while null against any value counts as different and stores it.
                if (ItemVariantId == value) return;
                itemVariantId = value;
                this.RaisePropertyChanged(nameof(ItemVariantId));
            }
        }

        private string variantCode;
        public string VariantCode
        {
            get { return variantCode; }
            set
            {
                if (string.Equals(variantCode, value)) return;
                variantCode = value;
                this.RaisePropertyChanged(nameof(VariantCode));
            }
        }

        private string variantDescription;
        public string VariantDescription
        {
            get { return variantDescription; }
            set
            {
                if (string.Equals(variantDescription, value)) return;
                variantDescription = value;
                this.RaisePropertyChanged(nameof(VariantDescription));
            }
        }

        private int itemGroupId;
        public int ItemGroupId
        {
            get { return itemGroupId; }
            set
            {
                if (itemGroupId == value) return;
                itemGroupId = value;
                this.RaisePropertyChanged(nameof(ItemGroupId));
            }
        }

        private int itemSubGroupId;
        public int ItemSubGroupId
        {
            get { return itemSubGroupId; }
            set
            {
                if (itemSubGroupId == value) return;
                itemSubGroupId = value;
                this.RaisePropertyChanged(nameof(ItemSubGroupId));
            }
        }

        private int? itemBrandId;
        public int? ItemBrandId
        {
            get { return itemBrandId; }
            set
            {
                if (ItemBrandId == value) return;
                itemBrandId = value;
                this.RaisePropertyChanged(nameof(ItemBrandId));
            }
        }

        private int saleLineIndex;
        public int SaleLineIndex
        {
            get { return saleLineIndex; }
            set
            {
                if (saleLineIndex == value) return;
                saleLineIndex = value;
                this.RaisePropertyChanged(nameof(SaleLineIndex));
            }
        }

        private bool allowDiscount;
        public bool AllowDiscount
        {
            get { return allowDiscount; }
            set
            {
                if (allowDiscount == value) return;
                allowDiscount = value;
                this.RaisePropertyChanged(nameof(AllowDiscount));
            }
        }

        private bool refunded;
        public bool Refunded
        {
            get { return refunded; }
            set
            {
                if (refunded == value) return;
                refunded = value;
                this.RaisePropertyChanged(nameof(Refunded));
            }
        }


        private bool returned;
        public bool Returned
        {
            get { return returned; }
            set
            {
                if (returned == value) return;
                returned = value;
                this.RaisePropertyChanged(nameof(Returned));
            }
        }

        private bool locked;
        public bool Locked
        {
            get { return locked; }
            set
            {
                if (locked == value) return;
                locked = value;
                // Both this line and OnLockedChanged raise IsNotLocked, so bound listeners see
                // IsNotLocked update before Locked itself.
                this.RaisePropertyChanged(nameof(IsNotLocked));
                this.OnLockedChanged();
                this.RaisePropertyChanged(nameof(Locked));
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                this.RaisePropertyChanged(nameof(IsSelected));
            }
        }

        private bool askWeight;
        public bool AskWeight
        {
            get { return askWeight; }
            set
            {
                if (askWeight == value) return;
                askWeight = value;
                this.RaisePropertyChanged(nameof(AskWeight));
            }
        }

        private ItemType itemType;
        public ItemType ItemType
        {
            get { return itemType; }
            set
            {
                if (itemType == value) return;
                itemType = value;
                this.RaisePropertyChanged(nameof(ItemType));
            }
        }

        private bool sendToKitchenScreen;
        public bool SendToKitchenScreen
        {
            get { return sendToKitchenScreen; }
            set
            {
                if (sendToKitchenScreen == value) return;
                sendToKitchenScreen = value;
                this.RaisePropertyChanged(nameof(SendToKitchenScreen));
            }
        }

        private int? kitchenGroupId;
        public int? KitchenGroupId
        {
            get { return kitchenGroupId; }
            set
            {
                if (KitchenGroupId == value) return;
                kitchenGroupId = value;
                this.RaisePropertyChanged(nameof(KitchenGroupId));
            }
        }

        /// <summary>
        /// List-valued setters compare with object.Equals, which for List is reference equality.
        /// Adding or removing items in place raises no notification; only assigning a different
        /// list instance does, even one with identical contents.
        /// </summary>
        private List<int> kitchenDeviceIds = new List<int>();
        public List<int> KitchenDeviceIds
        {
            get { return kitchenDeviceIds; }
            set
            {
                if (Equals(KitchenDeviceIds, value)) return;
                kitchenDeviceIds = value;
                this.RaisePropertyChanged(nameof(KitchenDeviceIds));
            }
        }

        private int? packageDepositId;
        public int? PackageDepositId
        {
            get { return packageDepositId; }
            set
            {
                if (PackageDepositId == value) return;
                packageDepositId = value;
                this.RaisePropertyChanged(nameof(PackageDepositId));
            }
        }

        private decimal? printPrice;
        public decimal? PrintPrice
        {
            get { return printPrice; }
            set
            {
                if (PrintPrice == value) return;
                printPrice = value;
                this.RaisePropertyChanged(nameof(PrintPrice));
            }
        }

        private string priceDescription;
        public string PriceDescription
        {
            get { return priceDescription; }
            set
            {
                if (string.Equals(priceDescription, value)) return;
                priceDescription = value;
                this.RaisePropertyChanged(nameof(PriceDescription));
            }
        }

        private decimal? originalPrice;
        public decimal? OriginalPrice
        {
            get { return originalPrice; }
            set
            {
                if (OriginalPrice == value) return;
                originalPrice = value;
                // OriginalPriceText formats OriginalPrice, so it is raised together with it.
                this.RaisePropertyChanged(nameof(OriginalPriceText));
                this.RaisePropertyChanged(nameof(OriginalPrice));
            }
        }

        private bool blockPrintPrice;
        public bool BlockPrintPrice
        {
            get { return blockPrintPrice; }
            set
            {
                if (blockPrintPrice == value) return;
                blockPrintPrice = value;
                this.RaisePropertyChanged(nameof(BlockPrintPrice));
            }
        }

        /// <summary>
        /// Called by the Locked setter after the field changes, so IsNotLocked already reads the
        /// new value.
        /// </summary>
        protected void OnLockedChanged()
        {
            this.RaisePropertyChanged(nameof(IsNotLocked));
        }

        /// <summary>
        /// Inverse of Locked; it has no field of its own and is kept current only by the Locked
        /// setter's notifications.
        /// </summary>
        public bool IsNotLocked => !Locked;

        private decimal _qty;
        /// <summary>
        /// Changing the quantity also resizes SaleLineDetails, because non-weight lines keep one
        /// detail per whole unit. Assigning Qty can therefore drop details and the discounts stored
        /// on them.
        /// </summary>
        public decimal Qty
        {
            get => _qty;
            set
            {
                try
                {
                    if (_qty == value) return;
                    // Weight lines never carry details: the list is replaced with an empty one and
                    // the value is stored without the MaxQty clamp.
                    if (AskWeight)
                    {
                        SaleLineDetails = new List<SaleLineDetail>();
                        _qty = value;
                    }else
                    {
                        // Only an upper bound is applied. With MaxQty 10, setting 15 stores 10,
                        // while -15 passes through unchanged.
                        if (value > MaxQty) value = MaxQty;
                        // The detail count follows the whole part of the absolute quantity.
                        // Casting truncates toward zero, so 2.7 gives 2 and -3 gives 3. A sign
                        // change from 3 to -3 leaves the count at 3.
                        var currentQty = (int)Math.Abs(_qty);
                        var nevQty = (int)Math.Abs(value);
                        if (nevQty > currentQty)
                        {
                            // Growing appends to the existing list in place, so the
                            // SaleLineDetails setter does not run on this path and its Discount
                            // and HasDiscount notifications are not raised. Going from 2 to 5
                            // appends three empty details and keeps the first two with their
                            // discounts.
                            SaleLineDetails.AddRange(Enumerable.Range(0, nevQty - currentQty).Select(r => new SaleLineDetail()));
                        }
                        else
                        {
                            // Shrinking keeps the first nevQty details and assigns a new list
                            // through the setter. Going from 5 to 2 keeps details 0 and 1, and any
                            // discounts on the other three are gone.
                            SaleLineDetails = SaleLineDetails.Take(nevQty).ToList();
                        }
                        _qty = value;
                    }

                    // These derived values multiply or print Qty, so they are raised before Qty
                    // itself.
                    this.RaisePropertyChanged(nameof(Description));
                    this.RaisePropertyChanged(nameof(DescriptionMaxQty));
                    this.RaisePropertyChanged(nameof(LineMargin));
                    this.RaisePropertyChanged(nameof(TotalContent));
                    this.RaisePropertyChanged(nameof(Amount));
                    this.RaisePropertyChanged(nameof(AmountText));
                    
                    this.RaisePropertyChanged(nameof(Qty));
                }
                catch (Exception )
                {
                }
            }
        }

        private decimal price;
        public decimal Price
        {
            get { return price; }
            set
            {
                // decimal.Equals compares numeric value and ignores scale. Setting 1.00 when 1.0
                // is stored returns early and keeps the stored 1.0.
                if (decimal.Equals(price, value)) return;
                price = value;
                this.RaisePropertyChanged(nameof(UnitMargin));
                this.RaisePropertyChanged(nameof(LineMargin));
                this.RaisePropertyChanged(nameof(PriceText));
                this.RaisePropertyChanged(nameof(Amount));
                this.RaisePropertyChanged(nameof(AmountText));
                this.RaisePropertyChanged(nameof(Price));
            }
        }

        private decimal? purchasePrice;
        public decimal? PurchasePrice
        {
            get { return purchasePrice; }
            set
            {
                if (PurchasePrice == value) return;
                purchasePrice = value;
                this.RaisePropertyChanged(nameof(UnitMargin));
                this.RaisePropertyChanged(nameof(LineMargin));
                this.RaisePropertyChanged(nameof(PurchasePrice));
            }
        }

        /// <summary>
        /// Lifted arithmetic: a null PurchasePrice gives a null margin. With Price 5.00 and
        /// PurchasePrice 3.20 the result is 1.80; with Qty 4 LineMargin is 7.20.
        /// </summary>
        public decimal? UnitMargin => Price - PurchasePrice;

        public decimal? LineMargin => UnitMargin * Qty;

        public string PriceText => Price.FormatCurrencyString(2);

        /// <summary>
        /// For non-weight lines the count matches the whole part of |Qty|, and each entry carries
        /// the discounts for one unit. Weight lines keep this list empty.
        /// </summary>
        private List<SaleLineDetail> _saleLineDetails = new List<SaleLineDetail>();
        public List<SaleLineDetail> SaleLineDetails
        {
            get { return _saleLineDetails; }
            set
            {
                // The check is by reference, so reassigning the same list instance raises nothing.
                // Edits to the discounts inside existing details need RefreshSaleLine to reach the
                // UI.
                if (Equals(SaleLineDetails, value)) return;
                _saleLineDetails = value;
                this.RaisePropertyChanged(nameof(Discount));
                this.RaisePropertyChanged(nameof(DiscountText));
                this.RaisePropertyChanged(nameof(HasDiscount));
                this.RaisePropertyChanged(nameof(Amount));
                this.RaisePropertyChanged(nameof(AmountText));
                this.RaisePropertyChanged(nameof(SaleLineDetails));
            }
        }

        private List<SaleItemComponent> saleLineComponents = new List<SaleItemComponent>();
        public List<SaleItemComponent> SaleLineComponents
        {
            get { return saleLineComponents; }
            set
            {
                if (Equals(SaleLineComponents, value)) return;
                saleLineComponents = value;
                this.RaisePropertyChanged(nameof(SaleLineComponents));
            }
        }

        private List<long> itemTagIds = new List<long>();
        public List<long> ItemTagIds
        {
            get { return itemTagIds; }
            set
            {
                if (Equals(ItemTagIds, value)) return;
                itemTagIds = value;
                this.RaisePropertyChanged(nameof(ItemTagIds));
            }
        }

        /// <summary>
        /// Attributes, FormData and FormDataPerUnit are plain public fields with no change
        /// notifications. Nothing bound to them sees mutations or reassignments.
        /// </summary>
        public Dictionary<string, string> Attributes = new Dictionary<string, string>();

        public List<PosTicketFormData> FormData = new List<PosTicketFormData>();

        /// <summary>
        /// Holds a separate form-data list for each entry. Unlike SaleLineDetails, the Qty setter
        /// does not resize it.
        /// </summary>
        public List<List<PosTicketFormData>> FormDataPerUnit = new List<List<PosTicketFormData>>();


        private string contentType;
        public string ContentType
        {
            get { return contentType; }
            set
            {
                if (string.Equals(contentType, value)) return;
                contentType = value;
                // HasContent depends only on ContentType being non-empty, so it is raised here
                // rather than from the Content setter.
                this.RaisePropertyChanged(nameof(HasContent));
                this.RaisePropertyChanged(nameof(ContentType));
            }
        }

        private decimal content;
        public decimal Content
        {
            get { return content; }
            set
            {
                if (decimal.Equals(content, value)) return;
                content = value;
                this.RaisePropertyChanged(nameof(TotalContent));
                this.RaisePropertyChanged(nameof(Content));
            }
        }

        /// <summary>
        /// Content per unit times quantity; for example, Content 0.33 with Qty 6 gives 1.98. Both
        /// the Content and Qty setters raise it.
        /// </summary>
        public decimal TotalContent => Content * Qty;

        public bool HasContent => !String.IsNullOrEmpty(ContentType);

        /// <summary>
        /// Raises notifications for values derived from data that can change without any setter
        /// running, such as discounts edited inside existing SaleLineDetails or details appended by
        /// the Qty growth path. Call it after such in-place changes.
        /// </summary>
        public void RefreshSaleLine()
        {
            this.RaisePropertyChanged(nameof(HasDiscount));
            this.RaisePropertyChanged(nameof(DiscountText));
            this.RaisePropertyChanged(nameof(AmountText));
            this.RaisePropertyChanged(nameof(Remark));
            this.RaisePropertyChanged(nameof(RemarkIsVisible));
            this.RaisePropertyChanged(nameof(NotesIsVisible));
            this.RaisePropertyChanged(nameof(Notes));
        }

        /// <summary>
        /// Both timestamps are taken when the instance is constructed. Created uses local time and
        /// CreatedUtc uses UTC.
        /// </summary>
        private DateTime created = DateTime.Now;
        private DateTime createdUtc = DateTime.UtcNow;

        /// <summary>
        /// Sum of the per-unit discounts, which is zero for an empty list, the state the Qty setter
        /// and SetSaleLineDetails give weight lines.
        /// </summary>
        public decimal Discount => SaleLineDetails.Sum(d => d.Discount);

        /// <summary>
        /// Yields an empty string rather than a formatted zero when there is no discount, so
        /// nothing is displayed.
        /// </summary>
        public string DiscountText => Discount == 0 ? "" : Discount.FormatCurrencyString(2);

        public bool HasDiscount => Discount != 0;

        private int timeslotId;
        public int TimeslotId
        {
            get => timeslotId;
            set
            {
                if (timeslotId == value) return;
                timeslotId = value;
                this.RaisePropertyChanged(nameof(TimeslotId));
            }
        }

        private int ticketCategoryId;
        public int TicketCategoryId
        {
            get { return ticketCategoryId; }
            set
            {
                if (ticketCategoryId == value) return;
                ticketCategoryId = value;
                this.RaisePropertyChanged(nameof(TicketCategoryId));
            }
        }

        private SaleTimeslot timeslot;
        public SaleTimeslot Timeslot
        {
            get { return timeslot; }
            set
            {
                if (Equals(timeslot, value)) return;
                timeslot = value;
                this.RaisePropertyChanged(nameof(Timeslot));
            }
        }

        private SaleAgeGroup ageGroup;
        public SaleAgeGroup AgeGroup
        {
            get { return ageGroup; }
            set
            {
                if (Equals(ageGroup, value)) return;
                ageGroup = value;
                this.RaisePropertyChanged(nameof(SetForAge));
                this.RaisePropertyChanged(nameof(AgeGroup));
            }
        }

        /// <summary>
        /// Null when no age group is assigned; it is refreshed from the AgeGroup setter.
        /// </summary>
        public int? SetForAge => AgeGroup?.Age;

        public string AmountText => Amount.FormatCurrencyString(2);

        /// <summary>
        /// The null-conditional operator leaves the text null when OriginalPrice is null.
        /// </summary>
        public string OriginalPriceText => OriginalPrice?.FormatCurrencyString(2);

        /// <summary>
        /// A fresh Guid is generated for each instance. ToString prints it with Created.
        /// </summary>
        private Guid guid = Guid.NewGuid();
        public Guid Guid
        {
            get { return guid; }
            set
            {
                if (guid == value) return;
                guid = value;
                this.RaisePropertyChanged(nameof(Guid));
            }
        }

        // calculated values
        public decimal Amount
        {
            get
            {
                try
                {
                    // Gross price minus the summed unit discounts. For example, Price 2.50 and Qty
                    // 3 with Discount 1.00 give 6.50, and a negative Qty gives a negative amount.
                    // If the decimal arithmetic throws, for example on overflow, the catch returns
                    // 0.
                    return Price * Qty - Discount;
                }
                catch
                {
                    return 0;
                }
            }
        }

        public bool NotesIsVisible => !String.IsNullOrEmpty(Notes);

        public bool RemarkIsVisible => !String.IsNullOrEmpty(Remark);

        private decimal vatPerc;
        public decimal VatPerc
        {
            get { return vatPerc; }
            set
            {
                if (decimal.Equals(vatPerc, value)) return;
                vatPerc = value;
                this.RaisePropertyChanged(nameof(VatPerc));
            }
        }

        private int vatId;
        public int VatId
        {
            get { return vatId; }
            set
            {
                if (vatId == value) return;
                vatId = value;
                this.RaisePropertyChanged(nameof(VatId));
            }
        }

        private string vatGroupNumber;
        public string VatGroupNumber
        {
            get { return vatGroupNumber; }
            set
            {
                if (string.Equals(vatGroupNumber, value)) return;
                vatGroupNumber = value;
                this.RaisePropertyChanged(nameof(VatGroupNumber));
            }
        }

        /// <summary>
        /// Backing fields for the properties below. Their initial values apply before any setter
        /// runs: maxQty starts at 9999 and allowRefund starts true.
        /// </summary>
        private bool isNewItem;
        private string amountCurrencyDiscount;
        private string percentageDiscount;
        private string priceAfterDiscount;
        private SaleLine relatedSaleLine;
        private bool isRelatedSaleLine;
        private PosTicketTicketDetails ticketDetails;
        private string remark;
        private decimal maxQty = MaxQtyConst;
        private long? itemGroupNumber;
        private long? itemSubgroupNumber;
        private long? itemBrandNumber;
        private SaleLinePriceSource priceSource;
        private SaleItem item;
        private bool allowRefund = true;
        private bool earnLoyaltyPoints;
        private int? companyId;

        /// <summary>
        /// The backing field unitType is declared at the end of the class. Setting an equal value
        /// returns early, as in the other setters.
        /// </summary>
        public UnitType UnitType { get => unitType; set {
                if (unitType == value) return;
                unitType = value;
                this.RaisePropertyChanged(nameof(UnitType));
            } }

        public bool IsNewItem
        {
            get => isNewItem;
            set
            {
                if (isNewItem == value) return;
                isNewItem = value;
                this.RaisePropertyChanged(nameof(IsNewItem));
            }
        }

        /// <summary>
        /// AmountCurrencyDiscount, PercentageDiscount and PriceAfterDiscount are text filled by
        /// FillDiscountValues. They are not recomputed when the details change, so they stay stale
        /// until that method runs again.
        /// </summary>
        public string AmountCurrencyDiscount
        {
            get { return amountCurrencyDiscount; }
            set
            {
                if (string.Equals(amountCurrencyDiscount, value)) return;
                amountCurrencyDiscount = value;
                this.RaisePropertyChanged(nameof(AmountCurrencyDiscount));
            }
        }

        public string PercentageDiscount
        {
            get { return percentageDiscount; }
            set
            {
                if (string.Equals(percentageDiscount, value)) return;
                percentageDiscount = value;
                this.RaisePropertyChanged(nameof(PercentageDiscount));
            }
        }

        public string PriceAfterDiscount
        {
            get { return priceAfterDiscount; }
            set
            {
                if (string.Equals(priceAfterDiscount, value)) return;
                priceAfterDiscount = value;
                this.RaisePropertyChanged(nameof(PriceAfterDiscount));
            }
        }

        /// <summary>
        /// Replaces the per-unit details and then refreshes the discount text. Its preconditions
        /// mirror the Qty setter so the details and the quantity stay consistent.
        /// </summary>
        public void SetSaleLineDetails(List<SaleLineDetail> saleLineDetails)
        {
            // Non-weight lines need exactly |Qty| entries, compared as decimals; for example, Qty
            // -2 requires 2 entries. Any other count throws before anything is assigned.
            if (saleLineDetails.Count != Math.Abs(Qty) && !AskWeight) throw new InvalidOperationException("qty should match");
            // Weight lines accept only an empty list, matching the Qty setter, which clears their
            // details.
            if (saleLineDetails.Count > 0 && AskWeight) throw new InvalidOperationException("Weight item should have zero line details");
            SaleLineDetails = saleLineDetails;
            // Runs after the assignment so the discount text is read from the new details.
            FillDiscountValues();
        }

        /// <summary>
        /// Each text property gets the summed unit discounts of one benefit type: Perc feeds
        /// PercentageDiscount, Amount feeds AmountCurrencyDiscount, and ForAmount feeds
        /// PriceAfterDiscount. A type with no discounts yields an empty string.
        /// </summary>
        public void FillDiscountValues()
        {
            PercentageDiscount = GetDiscountValue(BenefitTypes.Perc);
            AmountCurrencyDiscount = GetDiscountValue(BenefitTypes.Amount);
            PriceAfterDiscount = GetDiscountValue(BenefitTypes.ForAmount);
        }

        public SaleLine RelatedSaleLine
        {
            get { return relatedSaleLine; }
            set
            {
                if (Equals(relatedSaleLine, value)) return;
                relatedSaleLine = value;
                // HasRelatedSaleLine is derived from the reference, so it is raised alongside it.
                this.RaisePropertyChanged(nameof(HasRelatedSaleLine));
                this.RaisePropertyChanged(nameof(RelatedSaleLine));
            }
        }

        public bool IsRelatedSaleLine
        {
            get { return isRelatedSaleLine; }
            set
            {
                if (isRelatedSaleLine == value) return;
                isRelatedSaleLine = value;
                this.RaisePropertyChanged(nameof(IsRelatedSaleLine));
            }
        }

        public bool HasRelatedSaleLine => RelatedSaleLine != null;

        public DateTime Created
        {
            get { return created; }
            set
            {
                if (DateTime.Equals(created, value)) return;
                created = value;
                this.RaisePropertyChanged(nameof(Created));
            }
        }

        public DateTime CreatedUtc
        {
            get { return createdUtc; }
            set
            {
                if (DateTime.Equals(createdUtc ,value)) return;
                createdUtc = value;
                this.RaisePropertyChanged(nameof(CreatedUtc));
            }
        }

        public PosTicketTicketDetails TicketDetails
        {
            get { return ticketDetails; }
            set
            {
                if (Equals(ticketDetails, value)) return;
                ticketDetails = value;
                this.RaisePropertyChanged(nameof(TicketDetails));
            }
        }

        public string Remark
        {
            get { return remark; }
            set
            {
                if (string.Equals(remark, value)) return;
                remark = value;
                this.RaisePropertyChanged(nameof(RemarkIsVisible));
                this.RaisePropertyChanged(nameof(Remark));
            }
        }

        public decimal MaxQty
        {
            get { return maxQty; }
            set
            {
                // Changing MaxQty only refreshes DescriptionMaxQty and does not re-clamp the
                // current Qty. A quantity above a lowered ceiling stays until Qty is set again.
                if (decimal.Equals(maxQty, value)) return;
                maxQty = value;
                this.RaisePropertyChanged(nameof(DescriptionMaxQty));
                this.RaisePropertyChanged(nameof(MaxQty));
            }
        }

        public long? ItemGroupNumber
        {
            get { return itemGroupNumber; }
            set
            {
                if (ItemGroupNumber == value) return;
                itemGroupNumber = value;
                this.RaisePropertyChanged(nameof(ItemGroupNumber));
            }
        }

        public long? ItemSubgroupNumber
        {
            get { return itemSubgroupNumber; }
            set
            {
                if (ItemSubgroupNumber == value) return;
                itemSubgroupNumber = value;
                this.RaisePropertyChanged(nameof(ItemSubgroupNumber));
            }
        }

        public long? ItemBrandNumber
        {
            get { return itemBrandNumber; }
            set
            {
                if (ItemBrandNumber == value) return;
                itemBrandNumber = value;
                this.RaisePropertyChanged(nameof(ItemBrandNumber));
            }
        }

        public SaleLinePriceSource PriceSource
        {
            get { return priceSource; }
            set
            {
                if (priceSource == value) return;
                priceSource = value;
                this.RaisePropertyChanged(nameof(PriceSource));
            }
        }

        /// <summary>
        /// Newtonsoft.Json skips Item when serializing and deserializing, so a deserialized line
        /// has a null Item.
        /// </summary>
        [JsonIgnore]
        public SaleItem Item
        {
            get { return item; }
            set
            {
                if (Equals(item, value)) return;
                item = value;
                this.RaisePropertyChanged(nameof(Item));
            }
        }

        public bool AllowRefund
        {
            get { return allowRefund; }
            set
            {
                if (allowRefund == value) return;
                allowRefund = value;
                this.RaisePropertyChanged(nameof(AllowRefund));
            }
        }

        public bool EarnLoyaltyPoints
        {
            get { return earnLoyaltyPoints; }
            set
            {
                if (earnLoyaltyPoints == value) return;
                earnLoyaltyPoints = value;
                this.RaisePropertyChanged(nameof(EarnLoyaltyPoints));
            }
        }

        public int? CompanyId
        {
            get { return companyId; }
            set
            {
                if (CompanyId == value) return;
                companyId = value;
                this.RaisePropertyChanged(nameof(CompanyId));
            }
        }

        public SaleLine()
        {
        }

        /// <summary>
        /// The properties are set one by one through their setters, so each assignment raises its
        /// notifications and the order of the assignments matters.
        /// </summary>
        public SaleLine(long itemId, int itemGroupId, int itemSubGroupId, int? brandId, decimal qty, decimal price, int saleLineIndex, bool allowDiscount, List<long> tagIds, decimal vatPerc, int vatId, bool askWeight)
        {
            this.ItemId = itemId;
            this.ItemGroupId = itemGroupId;
            // Qty is assigned before AskWeight, so this setter call always runs the non-weight
            // branch and clamps to MaxQty. The block at the end rebuilds the details for the real
            // AskWeight value.
            this.Qty = qty;
            this.Price = price;
            this.SaleLineIndex = saleLineIndex;
            this.AllowDiscount = allowDiscount;
            this.ItemSubGroupId = itemSubGroupId;
            this.ItemBrandId = brandId;
            this.ItemTagIds = tagIds;
            this.VatPerc = vatPerc;
            this.VatId = vatId;
            this.AskWeight = askWeight;
            // A null tag list is replaced by an empty one so later reads need no null check.
            if (ItemTagIds == null) ItemTagIds = new List<long>();
            
            if (AskWeight)
            {
                SaleLineDetails = new List<SaleLineDetail>();
            }
            else
            {
                // Abs of the truncated quantity gives the same count as the Qty setter; for
                // example, qty -2.5 becomes -2 and then 2 details. This overwrites whatever the
                // earlier Qty assignment produced.
                SaleLineDetails = Enumerable.Range(0, Math.Abs((int)Qty)).Select(r => new SaleLineDetail()).ToList();
            }
        }


        /// <summary>
        /// Identifies the line by its Guid and local creation time, for example in logs or debugger
        /// views.
        /// </summary>
        public override string ToString() => $"{Guid} -- {Created}";

        private string GetDiscountValue(BenefitTypes benefit)
        {
            var discountValue = string.Empty;
            // Flattens the discounts of every unit's detail and keeps only the requested benefit
            // type. The query is deferred and is enumerated twice, once by Any and once by Sum.
            var discounts = SaleLineDetails.SelectMany(x => x.SaleLineDiscounts).Where(x => x.BenefitType == benefit);

            if (discounts.Any())
            {
                // Adds up UnitDiscount over all matching discounts on all units. For example, two
                // units each carrying an Amount discount of 0.50 give 1.00 before formatting.
                discountValue = discounts.Sum(x => x.UnitDiscount).FormatNumberString(2, false);
            }

            return discountValue;
        }

        /// <summary>
        /// Backing field for the UnitType property; its default is the enum's zero value until the
        /// setter assigns something.
        /// </summary>
        private UnitType unitType;
    }
}
