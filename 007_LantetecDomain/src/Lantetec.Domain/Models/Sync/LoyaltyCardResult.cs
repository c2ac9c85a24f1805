/*
 * Loyalty card lookup result: card id, barcode, schema and customer name, with the shared success
 * and error fields.
 */
using Lantetec.Domain.Sync;
using System;

namespace Lantetec.Domain.Models.Sync{
    public class LoyaltyCardResult : ILoyaltyCardResult{
        public string CustomerName { get; set; }
        public long CardId { get; set; }
        public string Barcode { get; set; }
        public long SchemaId { get; set; }
        public string SchemaName { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public Exception Exception { get; set; }

        /// <summary>
        /// Shows CustomerName unless it is null, empty or whitespace; otherwise shows SchemaName,
        /// which can itself be null.
        /// </summary>
        public override string ToString(){
            if (!string.IsNullOrWhiteSpace(CustomerName))
                return CustomerName;

            return SchemaName;
        }
    }
}
