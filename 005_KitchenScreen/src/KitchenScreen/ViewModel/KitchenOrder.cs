/*
 * Holds one order as a kitchen-screen tile: Update, run once from the constructor, rebuilds the
 * lines, heading, remark and text spans from the till's dto. Tapping the tile runs ItemSelected,
 * which picks lines, writes their next kitchen state into each dto line and raises StateChanged.
 * The order's own State changes only through ChangeState, Update or MoveToOtherCommand. The other
 * two events ask the owner to remove the tile or open its detail.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Alvono.Base;
using Alvono.Base.Base.Enums;
using KitchenScreen.Enums;
using QuabeZo.Shared.Models.Orders;
using Xamarin.Forms;

namespace KitchenScreen.ViewModel
{
    /// <summary>An order tile: its lines, its state (the lines' states together) and the time it has been waiting.</summary>
    public class KitchenOrder : BindableBase
    {
        /// <summary>
        /// Starts at New; Update only moves it to Refunded or Stopped, so a fresh order stays New
        /// until ChangeState runs.
        /// </summary>
        private ItemProcessingState _state = ItemProcessingState.New;
        private TimeSpan _miliseconds;
        private IEnumerable<KitchenOrderLine> _items;
        private ObservableCollection<Controls.Span> _spans = new ObservableCollection<Controls.Span>();
        private string _description;
        private string _remark;

        public KitchenOrder(KitchenOrderDto order)
        {
            // Does nothing on a closed or read-only tile. On a New order only New lines are taken,
            // so the first tap starts them; on any other state every line not closed is taken.
            // Example: lines New, Preparing, Closed on a Preparing order gives the first two.
            ItemSelected = new Command(() =>
            {
                if (State == ItemProcessingState.Closed || IsReadOnly)
                    return;
                HandleItemsStatesChanges(Items.Where(x => x.State != ItemProcessingState.Closed && (State != ItemProcessingState.New || x.State == ItemProcessingState.New)).ToList());
            });
            // The tile is marked Removed before the event, which gets a copied list of the lines.
            MoveToOtherCommand = new Command(() =>
            {
                State = ItemProcessingState.Removed;
                RemoveOrderRequested?.Invoke(this, Items.ToList());
            });
            ShowAsModalCommand = new Command(() => OpenDetailRequested?.Invoke(this, EventArgs.Empty));
            // Update sets Order, which SaleGuid and OrderId read.
            Update(order);
        }

        /// <summary>
        /// Raised with the lines whose dto state was just changed, never with an empty list.
        /// </summary>
        public event EventHandler<IEnumerable<KitchenOrderLine>> StateChanged;
        public event EventHandler<IEnumerable<KitchenOrderLine>> RemoveOrderRequested;
        public event EventHandler OpenDetailRequested;

        public KitchenOrderDto Order { get; private set; }
        public Guid SaleGuid => Order.SaleGuid;
        public long OrderId => Order.OrderId;
        public DateTime Start { get; set; }
        public DateTime? Finished { get; set; }
        public bool IsReadOnly { get; set; }
        public ICommand ItemSelected { get; }
        public ICommand MoveToOtherCommand { get; }
        public ICommand ShowAsModalCommand { get; }

        public ItemProcessingState State { get => _state; set { if (_state == value) return; _state = value; RaisePropertyChanged(); } }
        public TimeSpan Miliseconds { get => _miliseconds; set { _miliseconds = value; RaisePropertyChanged(); } }
        public IEnumerable<KitchenOrderLine> Items { get => _items; private set { _items = value; RaisePropertyChanged(); } }
        public ObservableCollection<Controls.Span> Spans { get => _spans; private set { _spans = value; RaisePropertyChanged(); } }
        public string Description { get => _description; private set { _description = value; RaisePropertyChanged(); } }
        /// <summary>
        /// Also notifies ShowRemark, which is derived from Remark.
        /// </summary>
        public string Remark { get => _remark; private set { _remark = value; RaisePropertyChanged(); RaisePropertyChanged(nameof(ShowRemark)); } }
        public bool ShowRemark => !string.IsNullOrWhiteSpace(Remark);

        /// <summary>Takes the till's new version of the order: its lines, or its refund or stop.</summary>
        public void Update(KitchenOrderDto order)
        {
            Order = order;
            // Example: number 12 with table T4 gives "#12 T4"; with no table name, "#12".
            Description = string.IsNullOrEmpty(order.TableName) ? $"#{order.OrderNumber}" : $"#{order.OrderNumber} {order.TableName}";
            Remark = order.Remark;
            // Lines are rebuilt on every call. Form data of all units is flattened into one list,
            // each entry's values joined by a comma and space; a null FormDataPerUnit gives none.
            Items = order.OrderLines.Select(line => new KitchenOrderLine
            {
                Line = line,
                Parent = this,
                ItemDescription = line.ItemDescription,
                ItemGuid = line.ItemGuid,
                Qty = line.Qty,
                State = MapLineState(line.State),
                ItemsFormData = (line.FormDataPerUnit ?? new List<List<Alvono.Base.PosTicket.PosTicketFormData>>())
                    .SelectMany(unit => unit).Select(f => new PosTicketItemsFormDataUI { Name = f.Name, Value = string.Join(", ", f.Data.Values) }).ToList()
            }).ToList();
            // Any other order state leaves State as it was.
            if (order.OrderState == OrderState.closed_refund)
                State = ItemProcessingState.Refunded;
            else if (order.OrderState == OrderState.stopped)
                State = ItemProcessingState.Stopped;
            // Finished takes the current UTC time on every Update while the order is Refunded or
            // Stopped, even if it already was.
            if (State == ItemProcessingState.Refunded || State == ItemProcessingState.Stopped)
                Finished = DateTime.UtcNow;
            CreateImage();
        }

        /// <summary>Each line carries the state it is to take (the cloud starts the lines set Preparing and finishes those set Ready).</summary>
        public void HandleItemsStatesChanges(List<KitchenOrderLine> lines)
        {
            // Only the dto line changes: a New line goes to Preparing, any other to Ready; the
            // view-model line's State is left as it was.
            foreach (var line in lines)
                line.Line.State = line.State == ItemProcessingState.New ? PosTicketOrderKitchenState.Preparing : PosTicketOrderKitchenState.Ready;
            if (lines.Any())
                StateChanged?.Invoke(this, lines);
        }

        /// <summary>The order's state follows its lines: closed when all are, preparing when one is started.</summary>
        public void ChangeState()
        {
            // With no lines All is true, so an empty order closes. If all lines are New, State is
            // left unchanged.
            if (Items.All(x => x.State == ItemProcessingState.Closed))
            {
                State = ItemProcessingState.Closed;
                Order.OrderState = OrderState.Finished;
            }
            else if (Items.Any(x => x.State != ItemProcessingState.New))
                State = ItemProcessingState.Preparing;
        }

        /// <summary>The tile's text: a line per item with its quantity, coloured by its state, and its form data.</summary>
        public void CreateImage()
        {
            var spans = new ObservableCollection<Controls.Span>();
            foreach (var line in Items)
            {
                var color = line.State == ItemProcessingState.Closed ? System.Drawing.Color.Gray
                    : line.State == ItemProcessingState.Preparing ? System.Drawing.Color.DarkOrange : System.Drawing.Color.Black;
                // The 0.## format drops needless decimals: quantity 2 gives "2 x", 1.5 gives "1.5
                // x".
                spans.Add(new Controls.Span { Text = $"{line.Qty:0.##} x {line.ItemDescription}\n", Color = color });
                foreach (var data in line.ItemsFormData)
                    spans.Add(new Controls.Span { Text = $"   {data.Name}: {data.Value}\n", Color = color });
            }
            // A new collection is assigned in one step, so the binding sees a single change.
            Spans = spans;
        }

        /// <summary>
        /// Preparing and InProgress show as Preparing; Done, Ready and Closed as Closed; every
        /// other value as New.
        /// </summary>
        private static ItemProcessingState MapLineState(PosTicketOrderKitchenState state)
        {
            switch (state)
            {
                case PosTicketOrderKitchenState.Preparing:
                case PosTicketOrderKitchenState.InProgress:
                    return ItemProcessingState.Preparing;
                case PosTicketOrderKitchenState.Done:
                case PosTicketOrderKitchenState.Ready:
                case PosTicketOrderKitchenState.Closed:
                    return ItemProcessingState.Closed;
                default:
                    return ItemProcessingState.New;
            }
        }
    }
}
