/*
 * One line of a counter order as returned by the service, with amounts, product data and a type
 * name that decides how the line is described.
 */
namespace Lantetec.Domain.Services.Lanvato.Api
{
    public class Item
    {
        public int Id { get; set; }
        public string State { get; set; }
        public int PriceAtSale { get; set; }
        public int Amount { get; set; }
        public int Fee { get; set; }
        public ProductInfo productInfo { get; set; }
        public bool RestituteInitialFee { get; set; }
        public int InitialFee { get; set; }
        public int ReloadValue { get; set; }
        public int TransactionId { get; set; }
        public ProductSaleInfo ProductSaleInfo { get; set; }
        public ProductSaleData ProductSaleData { get; set; }
        public int SpecialEventListPointer { get; set; }
        public string Type { get; set; }
        public string ArticleNumber { get; set; }
        public string ArticleDescription { get; set; }
        public bool SpreadPayment { get; set; }
        public string CardId { get; set; }

        /// <summary>
        /// Maps Type to a fixed Dutch text and prefixes the transaction id; an unknown or null Type
        /// gives only the prefix. ProductRefundItem and UnblockProductItem read productInfo, and
        /// ProductSaleItem reads ProductSaleInfo.Description, so those must be set for those types
        /// or this throws.
        /// </summary>
        public string GetDescription()
        {
            var description = string.Empty;
            switch (Type)
            {
                case "CardActivationItem": description = "Activeren kaart"; break;
                case "ProductRefundItem": description = "Restitutie " + productInfo.ProductDescription; break;
                case "OrderFeeItem": description = "Order toeslag"; break;
                case "ACscSaleItem": description = "Anonieme kaartverkoop"; break;
                case "ProductSaleItem": description = ProductSaleInfo.Description.Description; break;
                case "RepairItem": description = "Reparatie"; break;
                case "TPurseRefundItem": description = "Restitutie saldo "; break;
                case "TPurseReloadItem": description = "OV kaart saldo"; break;
                case "UnblockProductItem": description = "Deblokkeren " + productInfo.ProductDescription; break;
                case "UnblockTPurseItem": description = "Deblokkeren saldo"; break;
            }

            return getTransactionIdString() + description;
        }

        /// <summary>
        /// Returns "" for TransactionId 0, otherwise the id in brackets with a trailing space:
        /// TransactionId 42 with Type RepairItem gives "[42] Reparatie".
        /// </summary>
        private string getTransactionIdString()
        {
            if (TransactionId == 0)
                return "";

            return "[" + TransactionId.ToString() + "] ";
        }
    }
}
