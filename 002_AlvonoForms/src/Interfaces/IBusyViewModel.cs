namespace Alvono.Forms.Interfaces
{
    /// <summary>
    /// Interface for busy service usage
    /// </summary>
    public interface IBusyViewModel
    {
        /// <summary>
        /// Return controller is busy now or not
        /// </summary>
        bool IsBusy { get; set; }

        /// <summary>
        /// Return controller is enabled or not
        /// </summary>
        bool IsEnabled { get; }
        /// <summary>
        /// Message is settable, while MessageIsVisible is only read, so its value comes from the
        /// implementation.
        /// </summary>
        string Message { get; set; }
        bool MessageIsVisible { get; }
    }
}
