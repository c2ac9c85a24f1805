/*
 * Models one line of a sale as a bindable object. Each setter returns early on an unchanged value,
 * stores the new one, then raises change notifications for every computed property that depends on
 * it, usually before its own. Quantity drives a list of per-unit SaleLineDetail objects: counted
 * items keep one detail per whole unit of Qty, while weighed items (AskWeight) keep that list
 * empty. Discounts live on those details, so Discount, Amount and the three formatted discount
 * strings are all derived from the list. SetSaleLineDetails replaces the list after checking it,
 * and then refreshes the discount strings through FillDiscountValues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvono.Base;
using Alvono.Base.Common.Enums;
using Alvono.Base.PosTicket;
using Alvono.Base.SaleModel;
using Alvono.SaleModel.Common.Enums.SaleModel;
using VeltaZa.Common.Models.VeltaZa.Enums;
using Newtonsoft.Json;

namespace Alvono.SaleModel
{
	/// <summary>
	/// Change notifications come from Bindable.RaisePropertyChanged, which is called with a lambda
	/// that selects the property to announce.
	/// </summary>
	public class SaleLine : Bindable
	{
		#region properties

		private string _productTitle;
		public string ProductTitle
		{
			get { return _productTitle; }
			set
			{
				// The comparison is ordinal, so a change in letter case alone still counts as a
				// change and raises notifications.
				if (string.Equals(_productTitle, value, StringComparison.Ordinal))
					return;
				_productTitle = value;
				// Description and DescriptionMaxQty embed the title, so bindings to them are told
				// to refresh along with ProductTitle.
				RaisePropertyChanged(() => Description);
				RaisePropertyChanged(() => DescriptionMaxQty);
				RaisePropertyChanged(() => ProductTitle);
			}
		}

		/// <summary>
		/// Built from the quantity formatted by GlobalConstants.FormatNumberString, then " x ",
		/// then the title. Qty 3 with title "Cola" gives the formatted 3 followed by " x Cola".
		/// </summary>
		public string Description => $"{GlobalConstants.FormatNumberString(Qty, 2, true)} x {ProductTitle}";

		/// <summary>
		/// Shows the quantity against the limit: formatted Qty, "/", formatted MaxQty, " - ",
		/// title. The Qty, MaxQty and ProductTitle setters all raise it.
		/// </summary>
		public string DescriptionMaxQty => $"{GlobalConstants.FormatNumberString(Qty, 2, true)}/{GlobalConstants.FormatNumberString(MaxQty, 2, true)} - {ProductTitle}";

		private string _itemDescription;
		public string ItemDescription
		{
			get { return _itemDescription; }
			set
			{
				if (string.Equals(_itemDescription, value, StringComparison.Ordinal))
					return;
				_itemDescription = value;
				RaisePropertyChanged(() => ItemDescription);
			}
		}

		private string _description2;
		public string Description2
		{
			get { return _description2; }
			set
			{
				if (string.Equals(_description2, value, StringComparison.Ordinal))
					return;
				_description2 = value;
				RaisePropertyChanged(() => Description2);
			}
		}

		private string _notes;
		public string Notes
		{
			get { return _notes; }
			set
			{
				if (string.Equals(_notes, value, StringComparison.Ordinal))
					return;
				_notes = value;
				RaisePropertyChanged(() => NotesIsVisible);
				RaisePropertyChanged(() => Notes);
			}
		}

		private string _barcode;
		public string Barcode
		{
			get { return _barcode; }
			set
			{
				if (string.Equals(_barcode, value, StringComparison.Ordinal))
					return;
				_barcode = value;
				RaisePropertyChanged(() => Barcode);
			}
		}

		private long _itemId;
		public long ItemId
		{
			get { return _itemId; }
			set
			{
				if (_itemId == value)
					return;
				_itemId = value;
				RaisePropertyChanged(() => ItemId);
			}
		}

		private string _itemNumber;
		public string ItemNumber
		{
			get { return _itemNumber; }
			set
			{
				if (string.Equals(_itemNumber, value, StringComparison.Ordinal))
					return;
				_itemNumber = value;
				RaisePropertyChanged(() => ItemNumber);
			}
		}

		private long? _itemVariantId;
		public long? ItemVariantId
		{
			get { return _itemVariantId; }
			set
			{
				// Nullable values are compared through object.Equals, so null equals null and a
				// value never equals null. The other nullable ids below use the same pattern.
				if (Equals(ItemVariantId, value))
					return;
				_itemVariantId = value;
				RaisePropertyChanged(() => ItemVariantId);
			}
		}

		private string _variantCode;
		public string VariantCode
		{
			get { return _variantCode; }
			set
			{
				if (string.Equals(_variantCode, value, StringComparison.Ordinal))
					return;
				_variantCode = value;
				RaisePropertyChanged(() => VariantCode);
			}
		}

		private string _variantDescription;
		public string VariantDescription
		{
			get { return _variantDescription; }
			set
			{
				if (string.Equals(_variantDescription, value, StringComparison.Ordinal))
					return;
				_variantDescription = value;
				RaisePropertyChanged(() => VariantDescription);
			}
		}

		private int _itemGroupId;
		public int ItemGroupId
		{
			get { return _itemGroupId; }
			set
			{
				if (_itemGroupId == value)
					return;
				_itemGroupId = value;
				RaisePropertyChanged(() => ItemGroupId);
			}
		}

		private int _itemSubGroupId;
		public int ItemSubGroupId
		{
			get { return _itemSubGroupId; }
			set
			{
				if (_itemSubGroupId == value)
					return;
				_itemSubGroupId = value;
				RaisePropertyChanged(() => ItemSubGroupId);
			}
		}

		private int? _itemBrandId;
		public int? ItemBrandId
		{
			get { return _itemBrandId; }
			set
			{
				if (Equals(ItemBrandId, value))
					return;
				_itemBrandId = value;
				RaisePropertyChanged(() => ItemBrandId);
			}
		}

		private int _saleLineIndex;
		public int SaleLineIndex
		{
			get { return _saleLineIndex; }
			set
			{
				if (_saleLineIndex == value)
					return;
				_saleLineIndex = value;
				RaisePropertyChanged(() => SaleLineIndex);
			}
		}

		private bool _allowDiscount;
		public bool AllowDiscount
		{
			get { return _allowDiscount; }
			set
			{
				if (_allowDiscount == value)
					return;
				_allowDiscount = value;
				RaisePropertyChanged(() => AllowDiscount);
			}
		}

		private bool _refunded;
		public bool Refunded
		{
			get { return _refunded; }
			set
			{
				if (_refunded == value)
					return;
				_refunded = value;
				RaisePropertyChanged(() => Refunded);
			}
		}

		private bool _returned;
		public bool Returned
		{
			get { return _returned; }
			set
			{
				if (_returned == value)
					return;
				_returned = value;
				RaisePropertyChanged(() => Returned);
			}
		}

		private bool _locked;
		public bool Locked
		{
			get { return _locked; }
			set
			{
				if (_locked == value)
					return;
				_locked = value;
				// IsNotLocked is raised here and again inside OnLockedChanged, both before Locked
				// itself.
				RaisePropertyChanged(() => IsNotLocked);
				OnLockedChanged();
				RaisePropertyChanged(() => Locked);
			}
		}

		private bool _isSelected;
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				if (_isSelected == value)
					return;
				_isSelected = value;
				RaisePropertyChanged(() => IsSelected);
			}
		}

		private bool _askWeight;
		public bool AskWeight
		{
			get { return _askWeight; }
			set
			{
				if (_askWeight == value)
					return;
				_askWeight = value;
				RaisePropertyChanged(() => AskWeight);
			}
		}

		private ItemType _itemType;
		public ItemType ItemType
		{
			get { return _itemType; }
			set
			{
				if (_itemType == value)
					return;
				_itemType = value;
				RaisePropertyChanged(() => ItemType);
			}
		}

		private bool _sendToKitchenScreen;
		public bool SendToKitchenScreen
		{
			get { return _sendToKitchenScreen; }
			set
			{
				if (_sendToKitchenScreen == value)
					return;
				_sendToKitchenScreen = value;
				RaisePropertyChanged(() => SendToKitchenScreen);
			}
		}

		private int? _kitchenGroupId;
		public int? KitchenGroupId
		{
			get { return _kitchenGroupId; }
			set
			{
				if (Equals(KitchenGroupId, value))
					return;
				_kitchenGroupId = value;
				RaisePropertyChanged(() => KitchenGroupId);
			}
		}

		/// <summary>
		/// List-valued properties compare with Equals, which is reference equality for
		/// List&lt;T&gt;. Only assigning a different list instance raises a notification; adding or
		/// removing items in place raises nothing.
		/// </summary>
		private List<int> _kitchenDeviceIds = new List<int>();
		public List<int> KitchenDeviceIds
		{
			get { return _kitchenDeviceIds; }
			set
			{
				if (Equals(KitchenDeviceIds, value))
					return;
				_kitchenDeviceIds = value;
				RaisePropertyChanged(() => KitchenDeviceIds);
			}
		}

		private int? _packageDepositId;
		public int? PackageDepositId
		{
			get { return _packageDepositId; }
			set
			{
				if (Equals(PackageDepositId, value))
					return;
				_packageDepositId = value;
				RaisePropertyChanged(() => PackageDepositId);
			}
		}

		/// <summary>
		/// A protected hook that announces IsNotLocked. The Locked setter calls it on every actual
		/// change.
		/// </summary>
		protected void OnLockedChanged()
		{
			RaisePropertyChanged(() => IsNotLocked);
		}

		public bool IsNotLocked => !Locked;

		/// <summary>
		/// The default upper limit applied to Qty for items that are not weighed.
		/// </summary>
		private const int MaxQtyConst = 9999;
		private decimal _maxQty = MaxQtyConst;
		public decimal MaxQty
		{
			get { return _maxQty; }
			set
			{
				// A new MaxQty does not re-clamp a Qty that is already above it. The limit is
				// applied only inside the Qty setter.
				if (Equals(_maxQty, value))
					return;
				_maxQty = value;
				RaisePropertyChanged(() => DescriptionMaxQty);
				RaisePropertyChanged(() => MaxQty);
			}
		}

		private decimal _qty;
		public decimal Qty
		{
			get
			{
				return _qty;
			}
			set
			{
				try
				{
					if (_qty != value)
					{
						// For weighed items the value is kept as given, and the details list is
						// replaced with a new empty list. This matches the rule in
						// SetSaleLineDetails that weighed items carry no details.
						if (AskWeight)
						{
							_qty = value;
							SaleLineDetails = new List<SaleLineDetail>();
						}
						else
						{
							// Only an upper bound is applied. A negative value passes unchanged
							// and is sized below by its absolute value.
							if (value > MaxQty)
								value = MaxQty;

							// Both quantities become whole units by absolute value, with fractions
							// truncated. Going from 2 to 5 adds three new details, from 5 to 2
							// keeps the first two, and from -3 to 3 keeps all three.
							var oldQtyAbs = (int)Math.Abs(_qty);
							var newQytAbs = (int)Math.Abs(value);

							if (newQytAbs > oldQtyAbs)
							{
								// Growing the list mutates it in place, so existing details and
								// their discounts are kept. The SaleLineDetails setter, with its
								// Discount notifications, does not run on this path.
								SaleLineDetails.AddRange(Enumerable.Range(0, newQytAbs - oldQtyAbs).Select(r => new SaleLineDetail()));
							}
							else
							{
								// Shrinking builds a new list of the first newQytAbs details,
								// dropping trailing details together with any discounts on them.
								// Because the instance is new, the SaleLineDetails setter raises
								// its Discount and Amount notifications.
								SaleLineDetails = SaleLineDetails.Take(newQytAbs).ToList();
							}

							_qty = value;
						}

						// Every derived value that multiplies or formats Qty is refreshed before
						// Qty itself.
						RaisePropertyChanged(() => Description);
						RaisePropertyChanged(() => DescriptionMaxQty);
						RaisePropertyChanged(() => LineMargin);
						RaisePropertyChanged(() => TotalContent);
						RaisePropertyChanged(() => Amount);
						RaisePropertyChanged(() => AmountText);

						RaisePropertyChanged(() => Qty);
					}
				}
				catch (Exception)
				{
					
				}
				
			}
		}

		private decimal _price;
		public decimal Price
		{
			get { return _price; }
			set
			{
				if (Equals(_price, value))
					return;
				_price = value;
				// Price feeds the margins, PriceText and Amount, so all of them are announced
				// before Price.
				RaisePropertyChanged(() => UnitMargin);
				RaisePropertyChanged(() => LineMargin);
				RaisePropertyChanged(() => PriceText);
				RaisePropertyChanged(() => Amount);
				RaisePropertyChanged(() => AmountText);
				RaisePropertyChanged(() => Price);
			}
		}

		public string PriceText => GlobalConstants.FormatCurrencyString(Price);
		
		private string _remark;
		public string Remark
		{
			get { return _remark; }
			set
			{
				if (string.Equals(_remark, value, StringComparison.Ordinal))
					return;
				_remark = value;
				RaisePropertyChanged(() => RemarkIsVisible);
				RaisePropertyChanged(() => Remark);
			}
		}

		private decimal? _purchasePrice;
		public decimal? PurchasePrice
		{
			get { return _purchasePrice; }
			set
			{
				if (Equals(PurchasePrice, value))
					return;
				_purchasePrice = value;
				RaisePropertyChanged(() => UnitMargin);
				RaisePropertyChanged(() => LineMargin);
				RaisePropertyChanged(() => PurchasePrice);
			}
		}

		/// <summary>
		/// Lifted decimal arithmetic: when PurchasePrice is null, both this margin and LineMargin
		/// are null. Price 10 with PurchasePrice 6 gives 4 per unit, and 12 for Qty 3.
		/// </summary>
		public decimal? UnitMargin => Price - PurchasePrice;

		public decimal? LineMargin => UnitMargin * Qty;

		private List<SaleLineDetail> _saleLineDetails = new List<SaleLineDetail>();
		public List<SaleLineDetail> SaleLineDetails
		{
			get { return _saleLineDetails; }
			set
			{
				// Replacing the details changes Discount and everything derived from it, so those
				// are announced before SaleLineDetails.
				if (Equals(SaleLineDetails, value))
					return;
				_saleLineDetails = value;
				RaisePropertyChanged(() => Discount);
				RaisePropertyChanged(() => DiscountText);
				RaisePropertyChanged(() => HasDiscount);
				RaisePropertyChanged(() => Amount);
				RaisePropertyChanged(() => AmountText);
				RaisePropertyChanged(() => SaleLineDetails);
			}
		}

		private List<SaleItemComponent> _saleLineComponents = new List<SaleItemComponent>();
		public List<SaleItemComponent> SaleLineComponents
		{
			get { return _saleLineComponents; }
			set
			{
				if (Equals(SaleLineComponents, value))
					return;
				_saleLineComponents = value;
				RaisePropertyChanged(() => SaleLineComponents);
			}
		}

		private List<long> _itemTagIds = new List<long>();
		public List<long> ItemTagIds
		{
			get { return _itemTagIds; }
			set
			{
				if (Equals(ItemTagIds, value))
					return;
				_itemTagIds = value;
				RaisePropertyChanged(() => ItemTagIds);
			}
		}
		
		private string _contentType;
		public string ContentType
		{
			get { return _contentType; }
			set
			{
				if (string.Equals(_contentType, value, StringComparison.Ordinal))
					return;
				_contentType = value;
				RaisePropertyChanged(() => HasContent);
				RaisePropertyChanged(() => ContentType);
			}
		}

		private decimal _content;
		public decimal Content
		{
			get { return _content; }
			set
			{
				if (Equals(_content, value))
					return;
				_content = value;
				RaisePropertyChanged(() => TotalContent);
				RaisePropertyChanged(() => Content);
			}

		}

		/// <summary>
		/// Content 0.33 with Qty 6 gives 1.98. ContentType plays no part in the number; it only
		/// decides HasContent.
		/// </summary>
		public decimal TotalContent => Content * Qty;
		public bool HasContent => !string.IsNullOrEmpty(ContentType);

		/// <summary>
		/// Re-announces the discount, amount, remark and notes properties. Use it after details or
		/// discounts were edited in place, since the setters cannot detect such edits.
		/// </summary>
		public void RefreshSaleLine()
		{
			RaisePropertyChanged(() => HasDiscount);
			RaisePropertyChanged(() => DiscountText);
			RaisePropertyChanged(() => AmountText);
			RaisePropertyChanged(() => Remark);
			RaisePropertyChanged(() => RemarkIsVisible);
			RaisePropertyChanged(() => NotesIsVisible);
			RaisePropertyChanged(() => Notes);
		}

		/// <summary>
		/// The sum runs over every per-unit detail, so a weighed line with an empty list always has
		/// zero discount.
		/// </summary>
		public decimal Discount => SaleLineDetails.Sum(d => d.Discount);
		/// <summary>
		/// Gives an empty string instead of a formatted zero when there is no discount.
		/// </summary>
		public string DiscountText => Discount != 0 ? GlobalConstants.FormatCurrencyString(Discount) : "";
		public bool HasDiscount => Discount != 0;

		private int _timeslotId;
		public int TimeslotId
		{
			get { return _timeslotId; }
			set
			{
				if (_timeslotId == value)
					return;
				_timeslotId = value;
				RaisePropertyChanged(() => TimeslotId);
			}
		}

		private int _ticketCategoryId;
		public int TicketCategoryId
		{
			get { return _ticketCategoryId; }
			set
			{
				if (_ticketCategoryId == value)
					return;
				_ticketCategoryId = value;
				RaisePropertyChanged(() => TicketCategoryId);
			}

		}

		private SaleTimeslot _timeslot;
		public SaleTimeslot Timeslot
		{
			get { return _timeslot; }
			set
			{
				if (Equals(_timeslot, value))
					return;
				_timeslot = value;
				RaisePropertyChanged(() => Timeslot);
			}
		}

		private SaleAgeGroup _ageGroup;
		public SaleAgeGroup AgeGroup
		{
			get { return _ageGroup; }
			set
			{
				if (Equals(_ageGroup, value))
					return;
				_ageGroup = value;
				RaisePropertyChanged(() => AgeGroup);
			}
		}

		public string AmountText => GlobalConstants.FormatCurrencyString(Amount);

		/// <summary>
		/// Each instance gets a fresh Guid when it is created. Assigning another value replaces it.
		/// </summary>
		private Guid _guid = Guid.NewGuid();
		public Guid Guid
		{
			get { return _guid; }
			set
			{
				if (_guid == value)
					return;
				_guid = value;
				RaisePropertyChanged(() => Guid);
			}
		}

		/// <summary>
		/// Price 2.50, Qty 3 and detail discounts totalling 1.00 give 6.50. Any exception in the
		/// calculation, such as a decimal overflow, makes the amount 0.
		/// </summary>
		public decimal Amount
		{
			get
			{
				try
				{
					return Price * Qty - Discount;
				}
				catch
				{
					return 0;
				}
			}
		}

		public bool NotesIsVisible => !string.IsNullOrEmpty(Notes);
		public bool RemarkIsVisible => !string.IsNullOrEmpty(Remark);

		private decimal _vatPerc;
		public decimal VatPerc
		{
			get { return _vatPerc; }
			set
			{
				if (Equals(_vatPerc, value))
					return;
				_vatPerc = value;
				RaisePropertyChanged(() => VatPerc);
			}
		}

		private int _vatId;
		public int VatId
		{
			get { return _vatId; }
			set
			{
				if (_vatId == value)
					return;
				_vatId = value;
				RaisePropertyChanged(() => VatId);
			}
		}

		private string _vatGroupNumber;
		public string VatGroupNumber
		{
			get { return _vatGroupNumber; }
			set
			{
				if (string.Equals(_vatGroupNumber, value, StringComparison.Ordinal))
					return;
				_vatGroupNumber = value;
				RaisePropertyChanged(() => VatGroupNumber);
			}
		}

		private UnitType _unitType;
		public UnitType UnitType
		{
			get { return _unitType; }
			set
			{
				if (_unitType == value)
					return;
				_unitType = value;
				RaisePropertyChanged(() => UnitType);
			}
		}

		private bool _isNewItem;
		public bool IsNewItem
		{
			get { return _isNewItem; }
			set
			{
				if (_isNewItem == value)
					return;
				_isNewItem = value;
				RaisePropertyChanged(() => IsNewItem);
			}
		}

		private string _amountCurrencyDiscount;
		public string AmountCurrencyDiscount
		{
			get { return _amountCurrencyDiscount; }
			set
			{
				if (string.Equals(_amountCurrencyDiscount, value, StringComparison.Ordinal))
					return;
				_amountCurrencyDiscount = value;
				RaisePropertyChanged(() => AmountCurrencyDiscount);
			}
		}

		private string _percentageDiscount;
		public string PercentageDiscount
		{
			get { return _percentageDiscount; }
			set
			{
				if (string.Equals(_percentageDiscount, value, StringComparison.Ordinal))
					return;
				_percentageDiscount = value;
				RaisePropertyChanged(() => PercentageDiscount);
			}
		}

		private string _priceAfterDiscount;
		public string PriceAfterDiscount
		{
			get { return _priceAfterDiscount; }
			set
			{
				if (string.Equals(_priceAfterDiscount, value, StringComparison.Ordinal))
					return;
				_priceAfterDiscount = value;
				RaisePropertyChanged(() => PriceAfterDiscount);
			}
		}

		private SaleLine _relatedSaleLine;
		public SaleLine RelatedSaleLine
		{
			get { return _relatedSaleLine; }
			set
			{
				if (Equals(_relatedSaleLine, value))
					return;
				_relatedSaleLine = value;
				RaisePropertyChanged(() => HasRelatedSaleLine);
				RaisePropertyChanged(() => RelatedSaleLine);
			}
		}

		private bool _isRelatedSaleLine;
		public bool IsRelatedSaleLine
		{
			get { return _isRelatedSaleLine; }
			set
			{
				if (_isRelatedSaleLine == value)
					return;
				_isRelatedSaleLine = value;
				RaisePropertyChanged(() => IsRelatedSaleLine);
			}
		}

		public bool HasRelatedSaleLine => RelatedSaleLine != null;

		/// <summary>
		/// Created holds local time and CreatedUtc holds UTC. Both are captured when the instance
		/// is constructed unless they are later overwritten.
		/// </summary>
		private DateTime _created = DateTime.Now;
		public DateTime Created
		{
			get { return _created; }
			set
			{
				if (Equals(_created, value))
					return;
				_created = value;
				RaisePropertyChanged(() => Created);
			}
		}

		private DateTime _createdUtc = DateTime.UtcNow;
		public DateTime CreatedUtc
		{
			get { return _createdUtc; }
			set
			{
				if (Equals(_createdUtc, value))
					return;
				_createdUtc = value;
				RaisePropertyChanged(() => CreatedUtc);
			}
		}

		private PosTicketTicketDetails _ticketDetails;
		public PosTicketTicketDetails TicketDetails
		{
			get { return _ticketDetails; }
			set
			{
				if (Equals(_ticketDetails, value))
					return;
				_ticketDetails = value;
				RaisePropertyChanged(() => TicketDetails);
			}
		}

		private long? _itemGroupNumber;
		public long? ItemGroupNumber
		{
			get { return _itemGroupNumber; }
			set
			{
				if (Equals(ItemGroupNumber, value))
					return;
				_itemGroupNumber = value;
				RaisePropertyChanged(() => ItemGroupNumber);
			}
		}

		private long? _itemSubgroupNumber;
		public long? ItemSubgroupNumber
		{
			get { return _itemSubgroupNumber; }
			set
			{
				if (Equals(ItemSubgroupNumber, value))
					return;
				_itemSubgroupNumber = value;
				RaisePropertyChanged(() => ItemSubgroupNumber);
			}
		}

		private long? _itemBrandNumber;
		public long? ItemBrandNumber
		{
			get { return _itemBrandNumber; }
			set
			{
				if (Equals(ItemBrandNumber, value))
					return;
				_itemBrandNumber = value;
				RaisePropertyChanged(() => ItemBrandNumber);
			}
		}

		private SaleLinePriceSource _priceSource;
		public SaleLinePriceSource PriceSource
		{
			get { return _priceSource; }
			set
			{
				if (_priceSource == value)
					return;
				_priceSource = value;
				RaisePropertyChanged(() => PriceSource);
			}
		}

		private SaleItem _item;
		/// <summary>
		/// JsonIgnore keeps the referenced item out of Newtonsoft.Json serialization, while the
		/// plain properties such as ItemId and Price are still written.
		/// </summary>
		[JsonIgnore]
		public SaleItem Item
		{
			get { return _item; }
			set
			{
				if (Equals(_item, value))
					return;
				_item = value;
				RaisePropertyChanged(() => Item);
			}
		}

		/// <summary>
		/// Refunds are allowed by default, while the other flags start false.
		/// </summary>
		private bool _allowRefund = true;

		public bool AllowRefund
		{
			get { return _allowRefund; }
			set
			{
				if (_allowRefund == value)
					return;
				_allowRefund = value;
				RaisePropertyChanged(() => AllowRefund);
			}
		}

		private bool _earnLoyaltyPoints;
		public bool EarnLoyaltyPoints
		{
			get { return _earnLoyaltyPoints; }
			set
			{
				if (_earnLoyaltyPoints == value)
					return;
				_earnLoyaltyPoints = value;
				RaisePropertyChanged(() => EarnLoyaltyPoints);
			}
		}

		#endregion

		//Line details
		public Dictionary<string, string> Attributes = new Dictionary<string, string>();

		//Form
		public List<PosTicketFormData> FormData = new List<PosTicketFormData>();
		/// <summary>
		/// Unlike the properties above, these public fields raise no change notifications when they
		/// are replaced or edited.
		/// </summary>
		public List<List<PosTicketFormData>> FormDataPerUnit = new List<List<PosTicketFormData>>();

		#region constructor
		public SaleLine()
		{

		}

        /// <summary>
        /// Order matters here. Qty is assigned while AskWeight is still false, so the setter clamps
        /// it to MaxQty and sizes the details as for a counted item. The block at the end then
        /// rebuilds SaleLineDetails from AskWeight, leaving both kinds of item consistent.
        /// </summary>
        public SaleLine(long itemId, int itemGroupId, int itemSubGroupId, int? brandId, decimal qty, decimal price, int saleLineIndex, bool allowDiscount, List<long> tagIds, decimal vatPerc, int vatId, bool askWeight)
        {
            ItemId = itemId;
            ItemGroupId = itemGroupId;
            Qty = qty;
            Price = price;
            SaleLineIndex = saleLineIndex;
            AllowDiscount = allowDiscount;

            ItemSubGroupId = itemSubGroupId;
            ItemBrandId = brandId;
            // A null tagIds is accepted at this point and replaced with an empty list just below.
            ItemTagIds = tagIds;

            VatPerc = vatPerc;
            VatId = vatId;
            AskWeight = askWeight;

            if (ItemTagIds == null)
                ItemTagIds = new List<long>();

            if (AskWeight)
            {
                SaleLineDetails = new List<SaleLineDetail>();
            }
            else
            {
                // A qty of 3 or -3 gives three fresh details. A qty of 2.6 gives two, because the
                // cast truncates.
                SaleLineDetails = Enumerable.Range(0, Math.Abs((int)Qty)).Select(r => new SaleLineDetail()).ToList();
            }
        }
		#endregion

		/// <summary>
		/// Replaces the per-unit details only when they fit the line: counted items need exactly
		/// |Qty| entries, and weighed items need none.
		/// </summary>
		public void SetSaleLineDetails(List<SaleLineDetail> saleLineDetails)
		{
			// Count is compared with the decimal Math.Abs(Qty). A fractional Qty such as 2.5 on a
			// counted item never matches and always throws, and a null list fails on Count.
			if (saleLineDetails.Count != Math.Abs(Qty) && !AskWeight)
				throw new InvalidOperationException("qty should match");

			if (saleLineDetails.Count > 0 && AskWeight)
				throw new InvalidOperationException("Weight item should have zero line details");

			SaleLineDetails = saleLineDetails;
			// This runs after the assignment, so the discount strings are computed from the new
			// details.
			FillDiscountValues();
		}

		/// <summary>
		/// Fills one display string per benefit type. A type with no matching discounts gets an
		/// empty string.
		/// </summary>
		public void FillDiscountValues()
		{
			PercentageDiscount = GetDiscountValue(BenefitTypes.Perc);
			AmountCurrencyDiscount = GetDiscountValue(BenefitTypes.Amount);
			PriceAfterDiscount = GetDiscountValue(BenefitTypes.ForAmount);
		}

		private string GetDiscountValue(BenefitTypes benefit)
		{
			string value = string.Empty;
			// Flattens the discounts of every detail and keeps those of the given benefit type.
			// Two units, each with a Perc discount whose UnitDiscount is 10, give 20 before
			// formatting.
			var q = SaleLineDetails.SelectMany(x => x.SaleLineDiscounts).Where(x => x.BenefitType == benefit);
			if (q.Any())
			{
				// The sum is turned into text by GlobalConstants.FormatNumberString. The result
				// stays empty when nothing matched.
				value = GlobalConstants.FormatNumberString(q.Sum(x => x.UnitDiscount), 2, false);
			}
			return value;
		}
	}
}
