/*
 * Result of a customer search: the matching Customer list with the success flag, error message and
 * exception that ICustomerSearchResult expects.
 */
using System;
using System.Collections.Generic;
using Alvono.SaleModel;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Models.Sync
{
    public class CustomerSearchResult : ICustomerSearchResult
    {
        public IList<Customer> Customers { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public Exception Exception { get; set; }
    }
}
