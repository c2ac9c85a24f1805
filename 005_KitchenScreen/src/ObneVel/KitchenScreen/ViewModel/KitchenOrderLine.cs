/*
 * A bindable view-model for one kitchen order line that wraps a KitchenOrderLineDto and keeps its
 * own ItemProcessingState beside it. Each setter returns early on an unchanged value and raises a
 * change notification otherwise. Tapping the line runs ItemSelected, which passes the line to its
 * parent order. ChangeState moves the local state one step forward and writes the mapped kitchen
 * state back onto the wrapped DTO.
 */
using System;
using System.Collections.Generic;
using Alvono.Base;
using Alvono.Base.Base.Enums;
using KitchenScreen.Enums;
using Xamarin.Forms;
using QuabeZo.Shared.Models.Orders;

namespace KitchenScreen.ViewModel
{
    public class KitchenOrderLine
    : BindableBase
    {
        KitchenOrderLineDto _line;
        KitchenOrder _parent;
        string _ItemDescription;
        List<PosTicketItemsFormDataUI> _itemsFormData;
        decimal _qty;
        Guid _itemGuid;
        /// <summary>
        /// A new line starts in New, which MapOrderState turns into Waiting.
        /// </summary>
        ItemProcessingState _state = ItemProcessingState.New;

        public KitchenOrderLineDto Line
        {
            get
            {
                return _line;
            }
            set
            {
                if (Equals(_line, value)) return;
                _line = value;
                RaisePropertyChanged();
            }
        }

        public KitchenOrder Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                if (Equals(_parent, value)) return;
                _parent = value;
                RaisePropertyChanged();
            }
        }

        public string ItemDescription
        {
            get
            {
                return _ItemDescription;
            }
            internal set
            {
                if (string.Equals(_ItemDescription, value,
                    StringComparison.Ordinal)) return;
                _ItemDescription = value;
                RaisePropertyChanged();
            }
        }

        public List<PosTicketItemsFormDataUI> ItemsFormData
        {
            get
            {
                return _itemsFormData;
            }
            internal set
            {
                // List equality here is by reference, so assigning a different list with the same
                // items still raises a notification.
                if (Equals(ItemsFormData, value)) return;
                _itemsFormData = value;
                RaisePropertyChanged();
            }
        }

        public decimal Qty
        {
            get
            {
                return _qty;
            }
            internal set
            {
                // Decimal equality ignores trailing zeros, so setting 2.00 when the value is 2
                // raises no notification.
                if (Equals(_qty, value)) return;
                _qty = value;
                RaisePropertyChanged();
            }
        }

        public Guid ItemGuid
        {
            get
            {
                return _itemGuid;
            }
            set
            {
                if (_itemGuid == value)
                    return;
                _itemGuid = value;
                RaisePropertyChanged();
            }
        }

        public ItemProcessingState State
        {
            get
            {
                return _state;
            }
            set
            {
                if (_state == value) return;
                _state = value;
                RaisePropertyChanged();
            }
        }

        public System.Windows.Input.ICommand ItemSelected
        {
            get;
        }

        public KitchenOrderLine()
        {
            // Closed lines ignore taps. Parent must be set before the command runs, or the call
            // below throws a NullReferenceException.
            ItemSelected = new Command(() =>
            {
                if (State == ItemProcessingState.Closed)
                {
                    return;
                }

                Parent.HandleItemsStatesChanges(new List<KitchenOrderLine>() { this });
            });
        }

        /// <summary>
        /// New goes to Preparing, and Preparing or Refunded go to Closed. Any other state stays as
        /// it is, but Line is still overwritten with the mapped state, so Line must not be null.
        /// </summary>
        public void ChangeState()
        {
            if (State == ItemProcessingState.New)
            {
                State = ItemProcessingState.Preparing;
            }
            else if (State == ItemProcessingState.Preparing
                || State == ItemProcessingState.Refunded)
            {
                State = ItemProcessingState.Closed;
            }

            Line.State = MapOrderState(this.State);
        }

        /// <summary>
        /// Four terminal states all collapse into Done: for example, Stopped becomes Done. Any
        /// value not listed falls through to All.
        /// </summary>
        public static PosTicketOrderKitchenState MapOrderState(ItemProcessingState processingState)
        {
            switch (processingState)
            {
                case ItemProcessingState.New:
                    return PosTicketOrderKitchenState.Waiting;
                case ItemProcessingState.Preparing:
                    return PosTicketOrderKitchenState.Preparing;
                case ItemProcessingState.Closed:
                case ItemProcessingState.Removed:
                case ItemProcessingState.Refunded:
                case ItemProcessingState.Stopped:
                    return PosTicketOrderKitchenState.Done;
                default:
                    return PosTicketOrderKitchenState.All;
            }
        }
    }
}
