/*
 * Parked order overviews returned as ParkedOrderDto items, with success, error message and
 * exception; the interface implemented is IGetSalesOverviewsResult.
 */
using System;
using System.Collections.Generic;
using Lantetec.Domain.Sync;
using QuabeZo.Shared.Models.Orders;

namespace Lantetec.Domain.Models.Sync
{
    public class GetOrderOverviewsResult : IGetSalesOverviewsResult
    {
        public IList<ParkedOrderDto> OrdersOverviews { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public Exception Exception { get; set; }
    }
}
