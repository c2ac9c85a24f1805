/*
 * Wraps the outcome of a barcode list lookup: Success carries the list item with no message, and
 * Error carries a message with BarcodeListItem left null.
 */
namespace Lantetec.Domain.Models
{
    public class BarcodeListResult
    {
        public BarcodeListItem BarcodeListItem { get; set; }
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }

        public static BarcodeListResult Error(string errorMessage)
        {
            return new BarcodeListResult { IsSuccess = false, ErrorMessage = errorMessage };
        }

        public static BarcodeListResult Success(BarcodeListItem item)
        {
            return new BarcodeListResult { IsSuccess = true, BarcodeListItem = item };
        }
    }
}
