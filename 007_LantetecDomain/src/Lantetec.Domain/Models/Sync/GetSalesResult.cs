/*
 * Result of a sales fetch: a list of Sale objects plus the success flag, error message and
 * exception.
 */
using Alvono.SaleModel;
using Lantetec.Domain.Sync;
using System;
using System.Collections.Generic;

namespace Lantetec.Domain.Models.Sync
{
    public class GetSalesResult : IGetSalesResult
    {
        public IList<Sale> Sales { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public Exception Exception { get; set; }
    }
}
