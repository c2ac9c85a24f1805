/*
 * Stores serialized POS tickets as PosTicketRecord rows and keeps the ParkedOrder table in step
 * with them. AddPosTicket writes the record first, marked as not uploaded, and touches parked
 * orders only if that insert returns a record. A parked sale deletes its own parked order. An
 * item-edit ticket deletes the parked orders of any merged transactions, then either deletes or
 * upserts its own, depending on whether the ticket is finished.
 */
using System;
using System.Linq;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;

namespace GallaVel.Data
{
    public class PosTicketRecordRepository : OldPosticketRecordRepository, IPosTicketRecordRepository
    {
        public PosTicketRecordRepository(IPosTicketRecordsDatabaseService databaseService) : base(databaseService)
        {
        }

        public override PosTicketRecord AddPosTicket(PosTicket posTicket, Guid parentGuid)
        {
            var serializedPosTicket = posTicket.Serialize();

            var ticketRecord = new PosTicketRecord
            {
                SerializedPosTicket = serializedPosTicket,
                Guid = posTicket.Guid,
                Created = posTicket.TransactionDate,
                UserId = posTicket.UserId,
                ShiftId = posTicket.ShiftId,
                TicketNumber = posTicket.TicketNumber,
                TicketTypeEnum = posTicket.TicketTypeEnum,
                Reference = posTicket.Reference,
                IsUploaded = false,
                ParentGuid = parentGuid
            };

            // A null from the base add stops everything, so no parked-order change is made for a
            // ticket that was not stored.
            var record = base.Add(ticketRecord);

            if (record == null)
            {
                return null;
            }

            if (posTicket.TicketTypeEnum == TicketTypeEnum.ParkedSale)
            {
                RemoveParkedOrder(posTicket.Guid);
            }

            if (posTicket.TicketTypeEnum == TicketTypeEnum.ItemEdit)
            {
                // An item-edit ticket without a sale returns null even though its record has
                // already been added above.
                var sale = posTicket.GetFirstOfType<PosTicketSale>()?.Sale;
                if (sale == null)
                {
                    return null;
                }

                if (sale.MergedTransactions != null)
                {
                    // The parked orders of merged transactions are deleted before this ticket's
                    // own is handled.
                    sale.MergedTransactions.ToList().ForEach(t => RemoveParkedOrder(t.Guid));
                }

                if (posTicket.IsFinished)
                {
                    RemoveParkedOrder(posTicket.Guid);
                }
                else
                {
                    // An unfinished edit keeps a parked order current: it is inserted if no row
                    // has the ticket guid, and otherwise updated with the same fields.
                    var order = _connection.Table<ParkedOrder>().FirstOrDefault(o => o.Guid == posTicket.Guid);
                    if (order == null)
                    {
                        order = new ParkedOrder
                        {
                            Guid = posTicket.Guid,
                            Amount = sale.TotalAmount - sale.TotalPaid,
                            Created = sale.Created,
                            FirstItemName = sale.TransactionFirstSaleLineText,
                            Remark = sale.Remark,
                            RoomId = sale.FloorId, TableId = sale.FloorObjectId, RoomName = sale.TabInfo1,
                            TableName =
                                sale.TabInfo2
                        };
                        _connection.Insert(order);
                    }
                    else
                    {
                        // Amount is what remains unpaid: a sale totalling 50 with 20 paid is
                        // parked at 30.
                        order.Amount = sale.TotalAmount - sale.TotalPaid;
                        order.Created = sale.Created;
                        order.FirstItemName = sale.TransactionFirstSaleLineText;
                        order.Remark = sale.Remark;
                        order.RoomId = sale.FloorId;
                        order.TableId = sale.FloorObjectId;
                        order.RoomName = sale.TabInfo1;
                        order.TableName = sale.TabInfo2;
                        _connection.Update(order);
                    }
                }
            }

            return record;
        }

        /// <summary>
        /// Deletes by the guid's string form, and has no effect when no parked order matches.
        /// </summary>
        private void RemoveParkedOrder(Guid guid)
        {
            _connection.Execute("DELETE FROM ParkedOrder WHERE Guid = ?", guid.ToString());
        }
    }
}
