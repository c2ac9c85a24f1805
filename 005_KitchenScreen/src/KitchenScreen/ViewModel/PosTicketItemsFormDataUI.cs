/*
 * Holds one name and value pair as plain settable text.
 */
namespace KitchenScreen.ViewModel
{
    public class PosTicketItemsFormDataUI
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
