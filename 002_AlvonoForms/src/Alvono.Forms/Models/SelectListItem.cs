/*
 * Pairs display text with the object it stands for and an optional number, which stays null when
 * omitted.
 */
namespace Alvono.Forms.Models
{
    public class SelectListItem
    {
        public string Number { get; set; }
        public string Text { get; set; }
        public object Instance { get; set; }

        public SelectListItem(string text, object instance, string number = null)
        {
            Text = text;
            Instance = instance;
            Number = number;
        }
    }
}
