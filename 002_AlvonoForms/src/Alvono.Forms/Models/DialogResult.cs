/*
 * Carries a dialog's outcome: whether it succeeded and the value it produced.
 */
namespace Alvono.Forms.Models
{
    public class DialogResult<T>
    {
        public bool Success { get; set; }
        public T Value { get; set; }
    }
}
