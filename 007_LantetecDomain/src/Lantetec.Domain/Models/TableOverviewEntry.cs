/*
 * Bindable entry for one table on the floor overview. It pairs a FloorObject with the parked order
 * whose table id matches, if one does, and exposes status flags, amount, text and sale Guid for
 * binding. The constructor scans the orders, keeps the first match and marks the table Used with
 * that order's amount, or Unused otherwise. Each setter also raises the names of the computed
 * properties that read its field, so bindings on those refresh together.
 */
using Alvono.Base;
using Alvono.Base.Common.Enums;
using Lantetec.Domain.Data;
using Lantetec.Domain.Enums;
using System;
using System.Collections.Generic;
using Alvono.Base.PosTicket;
using QuabeZo.Shared.Models.Orders;

namespace Lantetec.Domain.Models
{
    public class TableOverviewEntry : BindableBase{
        #region Fields

        private decimal _totalAmount;
        private FloorObject _floorObject;
        private TableStatusEnum _tableStatus;
        private ParkedOrderDto _order;

        #endregion

        #region Properties

        public decimal TotalAmount {
            get => _totalAmount;
            set{
                // Decimal equality is by value, so 1.0m and 1.00m count as unchanged and raise
                // nothing.
                if (decimal.Equals(_totalAmount, value)){
                    return;
                }

                _totalAmount = value;

                RaisePropertyChanged(nameof(IsVisibleTotalAmount));
                RaisePropertyChanged(nameof(TotalAmountText));
                RaisePropertyChanged(nameof(TotalAmount));
            }
        }

        /// <summary>
        /// A total of zero or less hides the amount.
        /// </summary>
        public bool IsVisibleTotalAmount => TotalAmount > 0;

        public bool IsUsedStatus => TableStatus == TableStatusEnum.Used;

        public bool IsUnusedStatus => TableStatus == TableStatusEnum.Unused;

        public bool IsActiveStatus => TableStatus == TableStatusEnum.Active;

        /// <summary>
        /// Guid.Empty when no order is attached.
        /// </summary>
        public Guid Guid => Order?.SaleGuid ?? System.Guid.Empty;

        public FloorObject FloorObject {
            get => _floorObject;
            set{
                if (Equals(_floorObject, value)){
                    return;
                }

                _floorObject = value;

                RaisePropertyChanged(nameof(Text));
                RaisePropertyChanged(nameof(FloorObject));
            }
        }

        public TableStatusEnum TableStatus {
            get => _tableStatus;
            set{
                if (_tableStatus == value){
                    return;
                }

                _tableStatus = value;

                RaisePropertyChanged(nameof(IsUsedStatus));
                RaisePropertyChanged(nameof(IsUnusedStatus));
                RaisePropertyChanged(nameof(IsActiveStatus));
                RaisePropertyChanged(nameof(TableStatus));
            }
        }

        public string Text {
            get {
                if (!string.IsNullOrWhiteSpace(Order?.Remark)){
                    // Remark 'Window' and table text 'T4' give 'Window (T4)'; a null FloorObject
                    // gives 'Window ()'.
                    return Order?.Remark + " (" + FloorObject?.Text + ")";
                }

                return FloorObject?.Text;
            }
        }

        public string TotalAmountText => TotalAmount.FormatCurrencyString(2);

        public ParkedOrderDto Order{
            get => _order;
            // The setter is private, so only the constructor assigns an order.
            private set{
                if (Equals(_order, value))
                {
                    return;
                }

                _order = value;

                RaisePropertyChanged(nameof(Guid));
                RaisePropertyChanged(nameof(Text));
                RaisePropertyChanged(nameof(Order));
            }
        }

        #endregion

        #region Constructor

        public TableOverviewEntry()
        {
        }

        public TableOverviewEntry(FloorObject floorObject, IList<ParkedOrderDto> orders, int deviceId, Guid currentSaleGuid)
        {
            FloorObject = floorObject;

            // A null orders list throws; a null floorObject throws only when some order has both a
            // room id and a table id.
            foreach (var order in orders){
                PosTicketTableInfo posTicketTableInfo = null;

                // An order needs both RoomId and TableId to be considered; the room id itself is
                // never compared.
                if (order.RoomId.HasValue){
                    if (order.TableId.HasValue) {
                        posTicketTableInfo = new PosTicketTableInfo{
                            RoomId = order.RoomId.Value,
                            TableId = order.TableId.Value,
                            RoomName = order.RoomName,
                            TableName = order.TableName
                        };
                    }
                }

                // The first match wins: with order table ids 3, 7, 7 and floor object id 7, the
                // second order is kept.
                if (posTicketTableInfo != null && posTicketTableInfo.TableId == floorObject.Id){
                    Order = order;
                    break;
                }
            }

            if (Order != null){
                // Setting status and amount through their setters also raises the status flag,
                // visibility and text notifications.
                TableStatus = TableStatusEnum.Used;
                TotalAmount = Order.Amount;
            }
            else{
                TableStatus = TableStatusEnum.Unused;
            }
        }

        #endregion
    }
}
