namespace Lantetec.Domain.Interfaces
{
    /// <summary>
    /// What the platform the app runs on offers; the platform hands in its implementation.
    /// </summary>
    public interface IPlatformFeatures
    {
        bool IsUwp { get; }

        /// <summary>Shows a PDF file (an invoice) in the platform's viewer.</summary>
        System.Threading.Tasks.Task OpenPdfAsync(string path);
    }
}
