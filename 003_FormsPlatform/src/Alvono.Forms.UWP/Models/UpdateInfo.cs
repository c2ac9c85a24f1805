namespace Alvono.Forms.Models
{
    /// <summary>What an update check found: the main package of the installer file, or why nothing was found.</summary>
    public class UpdateInfo
    {
        public UpdateInfo(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public UpdateInfo(string mainBundleName, string mainBundleUrl, string mainBundleVersion, bool shouldUpdate)
        {
            Succeeded = true;
            MainBundleName = mainBundleName;
            MainBundleUrl = mainBundleUrl;
            MainBundleVersion = mainBundleVersion;
            ShouldUpdate = shouldUpdate;
        }

        public bool Succeeded { get; }
        public string ErrorMessage { get; }
        public bool ShouldUpdate { get; }
        public string MainBundleName { get; }
        public string MainBundleUrl { get; }
        public string MainBundleVersion { get; }
    }

    /// <summary>The outcome of an update: succeeded, or the reason it failed.</summary>
    public class UpdateResult
    {
        public UpdateResult(string errorMessage = null)
        {
            ErrorMessage = errorMessage;
        }

        public bool Succeeded => ErrorMessage == null;
        public string ErrorMessage { get; }
    }
}
