/*
 * Wraps an attempt to load a stored sale: it holds either a loaded Sale, or no sale plus a flag
 * telling whether the file was missing.
 */
using Alvono.SaleModel;
using System;

namespace Lantetec.Domain.Models
{
    public class StoredSale
    {
        public StoredSale(Sale sale)
        {
            // Rejecting null here means an instance built this way always reports
            // SuccessfullyLoaded as true.
            if (sale == null)
            {
                throw new ArgumentException(nameof(sale));
            }
            Sale = sale;
        }

        public StoredSale(bool saleDoesNotExist = false)
        {
            SaleFileDoesNotExist = saleDoesNotExist;
        }

        public Sale Sale { get; private set; }

        /// <summary>
        /// This is true only through the Sale constructor, because the other constructor leaves
        /// Sale null.
        /// </summary>
        public bool SuccessfullyLoaded => Sale != null;

        public bool SaleFileDoesNotExist { get; private set; }
    }
}
