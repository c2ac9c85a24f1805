/*
 * Runs when a POS ticket is completed offline and rebuilds the tax lines of finished sale tickets
 * that carry items linked to a vmr group. Each item's discounted amount is summed per VAT id. For
 * items whose group has a rate, the vmr amount is taken out of the VAT base and gathered per group
 * into a PosTicketVmrInfo, and the total is then booked on a zero-rate tax line. When an order
 * info object is present, its own sale line is left out of that work, and the ticket's tax lines
 * are finally merged with the order's tax lines by tax id and rate.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Forms.ActionHandlers;
using Lantetec.Domain.Data;
using Lantetec.Domain.Repositories;
using Alvono.SaleEngine.Services;

namespace Lantetec.Domain.ActionHandlers
{
    public class FunTaxActionHandler : IActionHandler
    {
        private readonly IVmrGroupRepository _vmrGroupRepository;
        private readonly IVmrRateRepository _vmrRateRepository;

        public FunTaxActionHandler(IVmrGroupRepository vmrGroupRepository,
                                   IVmrRateRepository vmrRateRepository)
        {
            _vmrGroupRepository = vmrGroupRepository;
            _vmrRateRepository = vmrRateRepository;
        }

        public ActionHandlerEnum Action => ActionHandlerEnum.OfflineCompletPosTicket;
        public ActionHandlerPriority Priority => ActionHandlerPriority.Normal;

        public Task<ActionHandleResult> Handle(object data)
        {
            var posTicket = data as PosTicket;

            // Open tickets and tickets of any other type pass with success and are left unchanged.
            if (posTicket.TicketTypeEnum != TicketTypeEnum.Sale || !posTicket.IsFinished)
            {
                return ActionHandleResult.Success().ToTask();
            }

            var order = posTicket.GetFirstOfType<PosTicketOrderInfo>();
            // The sale line whose Description equals the order reference is excluded here; the
            // order's TaxInfo is merged in at the end instead.
            var itemSales = (order != null) ? posTicket.GetObjectsOfType<PosTicketItemSale>().Where(s => s.Description != order.OrderReference).ToList() : posTicket.GetObjectsOfType<PosTicketItemSale>();

            // Tax lines are only rebuilt if at least one item has a vmr group id; otherwise the
            // existing tax lines stay as they are.
            if (itemSales.Any(x => x.TicketDetails?.VmrGroupId != null))
            {
                Dictionary<int, PosTicketVmrInfo.VmrInfo> vmrInfos = new Dictionary<int, PosTicketVmrInfo.VmrInfo>();
                // Keyed by VatId; the rate stored is the one from the first item seen with that
                // id.
                Dictionary<int, PosTicketTaxInfo> posTaxInfo = new Dictionary<int, PosTicketTaxInfo>();

                foreach (var saleItem in itemSales)
                {
                    if (saleItem.Qty == 0)
                    {
                        continue;
                    }

                    if (!posTaxInfo.ContainsKey(saleItem.VatId))
                    {
                        posTaxInfo.Add(saleItem.VatId, new PosTicketTaxInfo {TaxId = saleItem.VatId, TaxRate = saleItem.VatPerc});
                    }

                    decimal currentVat = 0;

                    var vmrGroupId = saleItem.TicketDetails?.VmrGroupId;
                    var vmrAmount = vmrGroupId != null ? _vmrRateRepository.GetVmrRateByVmrGroup(vmrGroupId.Value)?.Amount : null;
                    // This is the per-unit rate times the quantity, e.g. a rate of 1.50 and a Qty
                    // of 2 give 3.00; with no rate it is 0.
                    var totalVmrAmount = vmrAmount.GetValueOrDefault() * saleItem.Qty;

                    // Items without a group or a rate, and items whose gross price does not exceed
                    // the vmr total, are taxed on their full amount. Discount is always subtracted
                    // as its absolute value.
                    if (vmrGroupId == null || vmrAmount == null || System.Math.Abs(saleItem.Price * saleItem.Qty) <= totalVmrAmount)
                    {
                        posTaxInfo[saleItem.VatId].InclusiveAmount += saleItem.Qty * saleItem.Price - System.Math.Abs(saleItem.Discount);

                        currentVat = TaxCalculationService.GetUnitVat(saleItem.Qty * saleItem.Price - System.Math.Abs(saleItem.Discount), saleItem.VatPerc);

                        posTaxInfo[saleItem.VatId].TaxAmount += currentVat;

                        posTaxInfo[saleItem.VatId].ExclusiveAmount += saleItem.Qty * saleItem.Price - System.Math.Abs(saleItem.Discount) - currentVat;
                    }
                    else
                    {
                        var vmrGroup = _vmrGroupRepository.GetVmrGroup(vmrGroupId.Value);

                        if (vmrGroup == null)
                        {
                            return ActionHandleResult.Failed($"Invalid VmrGroup used: {vmrGroupId.Value} on ticket {posTicket.Guid}").ToTask();
                        }
                        
                        // Example: Qty 2, Price 10, Discount 1 and a vmr total of 3 give a VAT
                        // base of 20 - 1 - 3 = 16. InclusiveAmount gains 19, TaxAmount gains
                        // GetUnitVat(16, VatPerc), and ExclusiveAmount gains 19 minus that VAT
                        // minus 3.
                        currentVat = TaxCalculationService.GetUnitVat(saleItem.Qty * saleItem.Price - System.Math.Abs(saleItem.Discount) - totalVmrAmount, saleItem.VatPerc);
                        
                        posTaxInfo[saleItem.VatId].InclusiveAmount += saleItem.Qty * saleItem.Price - System.Math.Abs(saleItem.Discount);
                        posTaxInfo[saleItem.VatId].TaxAmount += currentVat;
                        posTaxInfo[saleItem.VatId].ExclusiveAmount += saleItem.Qty * saleItem.Price - System.Math.Abs(saleItem.Discount) - currentVat - totalVmrAmount;

                        if (!vmrInfos.ContainsKey(vmrGroupId.Value))
                        {
                            vmrInfos.Add(vmrGroupId.Value, new PosTicketVmrInfo.VmrInfo {Decription = vmrGroup.Description, Amount = vmrAmount.Value});
                        }

                        vmrInfos[vmrGroupId.Value].TotalAmount += totalVmrAmount;

                        // The int cast drops any fractional part of the quantity.
                        vmrInfos[vmrGroupId.Value].Qty += (int) saleItem.Qty;
                    }
                }

                // Tax lines are replaced only when some group amount was actually split out; if
                // every item took the first branch, posTaxInfo is discarded.
                if (vmrInfos.Count > 0)
                {
                    var vmrResult = new PosTicketVmrInfo()
                    {
                        VmrInfos = vmrInfos.Values.ToList()
                    };

                    var totalVmrAmount = vmrInfos.Values.Sum(gv => gv.TotalAmount);

                    posTicket.Attributes.Set("VMRApplied", totalVmrAmount.ToString());

                    var posTaxInfoForZeroPercentVat = posTaxInfo.Values.FirstOrDefault(x => x.TaxRate == 0);

                    if (posTaxInfoForZeroPercentVat != null)
                    {
                        // The item exclusive amounts had the vmr total removed, so it is added
                        // back here at zero rate; if there is no zero-rate line yet, a new one is
                        // stored under key 0.
                        posTaxInfoForZeroPercentVat.ExclusiveAmount += totalVmrAmount;
                    }
                    else
                    {
                        posTaxInfo.Add(0, new PosTicketTaxInfo
                        {
                            ExclusiveAmount = totalVmrAmount,
                            TaxRate = 0,
                            InclusiveAmount = totalVmrAmount,
                            TaxAmount = 0
                        });
                    }

                    posTicket.Objects.Add(vmrResult);

                    // The GetType() equality check removes objects of exactly PosTicketTaxInfo
                    // only, not derived types.
                    posTicket.Objects.RemoveAll(o => o.GetType() == typeof(PosTicketTaxInfo));

                    posTicket.Objects.AddRange(posTaxInfo.Values);
                }
            }

            if (order != null)
            {
                // This runs whether or not the vmr rebuild happened.
                var finalTaxInfos = MergeTaxInfos(posTicket.GetObjectsOfType<PosTicketTaxInfo>(), order.TaxInfo);
                posTicket.RemoveObjectsOfType<PosTicketTaxInfo>();
                finalTaxInfos.ForEach(posTicket.Objects.Add);
            }

            return ActionHandleResult.Success().ToTask();
        }

        public Task<ActionHandleResult> Undo(object data)
        {
            return ActionHandleResult.Success().ToTask();
        }

        /// <summary>
        /// If either list is null or empty, the other list is returned as is. Otherwise, lines
        /// sharing both TaxId and TaxRate are summed into new objects; e.g. two lines for id 1 at
        /// rate 21 with tax 2 and 3 become one line with tax 5.
        /// </summary>
        private static IReadOnlyList<PosTicketTaxInfo> MergeTaxInfos(IReadOnlyList<PosTicketTaxInfo> first, IReadOnlyList<PosTicketTaxInfo> second)
        {
            if (first == null || !first.Any())
            {
                return second;
            }

            if (second == null || !second.Any())
            {
                return first;
            }

            return first.Concat(second).GroupBy(t => new { t.TaxId, t.TaxRate }).Select(grp => new PosTicketTaxInfo
            {
                TaxId = grp.Key.TaxId,
                TaxRate = grp.Key.TaxRate,
                TaxAmount = grp.Sum(r => r.TaxAmount),
                ExclusiveAmount = grp.Sum(r => r.ExclusiveAmount),
                InclusiveAmount = grp.Sum(r => r.InclusiveAmount)
            }).ToList();
        }
    }
}
