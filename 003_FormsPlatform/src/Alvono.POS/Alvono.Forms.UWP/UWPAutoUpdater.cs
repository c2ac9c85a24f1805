/*
 * Decides whether a newer build of the running package is published and, if so, asks an app
 * service in the same package to install it. CheckForUpdatesAsync picks an .appinstaller address
 * from the environment in global state and lets a local setting override it. It then downloads and
 * parses that XML and compares its MainPackage version with the installed one. TryUpdateAsync
 * passes the result's bundle address to the service in TryToUpdateAsync. SetDependencies must be
 * called first, because both paths log and the check reads the environment. Failures come back as
 * messages in UpdateInfo or UpdateResult rather than being thrown.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Models;
using Windows.ApplicationModel;
using Windows.ApplicationModel.AppService;
using Windows.Foundation.Collections;
using Lantetec.Domain.Interfaces;

namespace Alvono.Forms.UWP
{
    public class UWPAutoUpdater : IUpdater
    {
        public const string UpdatePackageLocation = "PackageUpdateLocation";
        public const string ErrorMessage = "ErrorMessage";
        public const string UpdateInstallerLocation = "AppInstallerLocation"; // a local setting that points the check at another .appinstaller

        /// <summary>
        /// Both fields stay null until SetDependencies assigns them.
        /// </summary>
        private ILogService _logService;
        private IGlobalState _globalState;

        public void SetDependencies(ILogService logService, IGlobalState globalState)
        {
            _logService = logService;
            _globalState = globalState;
        }

        /// <summary>
        /// Runs the check and then the install. It returns false both when no update is needed and
        /// when either step failed, so the boolean alone doesn't tell which happened.
        /// </summary>
        public async Task<bool> TryUpdateAsync()
        {
            var info = await CheckForUpdatesAsync();
            var result = await TryUpdateAsync(info);
            return result;
        }

        public async Task<bool> TryUpdateAsync(UpdateInfo info)
        {
            // A failed check and an up-to-date check both stop here, so the install is attempted
            // only when the check reported a newer version.
            if (!info.Succeeded || !info.ShouldUpdate)
                return false;

            _logService.Information<UWPAutoUpdater>(
                $"New application version available {info.MainBundleVersion}");
            // This path passes no cancellation source, so the token checks in TryToUpdateAsync
            // never fire from here.
            var result = await TryToUpdateAsync(CancellationToken.None, info);
            if (!result.Succeeded)
            {
                _logService.Error<UWPAutoUpdater>(
                    $"Failed to update application {result.ErrorMessage}");
                return false;
            }
            return true;
        }

        public async Task<UpdateInfo> CheckForUpdatesAsync()
        {
            try
            {
                var client = new HttpClient();

                // This is the default feed, kept when the environment matches none of the branches
                // below.
                string appInstallerFileLocation =
                    "https://downloads.example/pos.mobile.uwp/main/dev/MainPOS.dev_x86.appinstaller";

                // Environment names are compared exactly and case-sensitively, so a value with
                // different casing falls through to the default.
                if (_globalState.Environment.Equals("prod"))
                {
                    appInstallerFileLocation =
                       "https://downloads.example/pos.mobile.uwp/main/prod/MainPOS.x86.appinstaller";
                }
                else if (_globalState.Environment.Equals("acceptance"))
                {
                    appInstallerFileLocation =
                        "https://downloads.example/pos.mobile.uwp/main/acceptance/MainPOS.acceptance_x86.appinstaller";
                }
                else if (_globalState.Environment.Equals("lordatix.prod"))
                {
                    appInstallerFileLocation =
                        "https://downloads.example/pos.mobile.uwp/ticketing/prod/TicketingPOS_x86.appinstaller";
                }
                else if (_globalState.Environment.Equals("lordatix.acceptance"))
                {
                    appInstallerFileLocation =
                        "https://downloads.example/pos.mobile.uwp/ticketing/acceptance/TicketingPOS.acceptance_x86.appinstaller";
                }

                else if (_globalState.Environment.Equals("lordatix.test"))
                {
                    appInstallerFileLocation =
                        "https://downloads.example/pos.mobile.uwp/ticketing/test/TicketingPOS.test_x86.appinstaller";
                }

                else if(_globalState.Environment.Equals("lordatix.dev") || _globalState.Environment.Equals("dev"))
                {
                    // In the dev environments, the solution config chooses between the ticketing
                    // feed and the main feed.
                    if (_globalState.SolutionConfig.IsTicketingPOS)
                    {
                        appInstallerFileLocation =
                        "https://downloads.example/pos.mobile.uwp/ticketing/dev/TicketingPOS.dev_x86.appinstaller";
                    }
                    else
                    {
                        appInstallerFileLocation =
                        "https://downloads.example/pos.mobile.uwp/main/dev/MainPOS.dev_x86.appinstaller";
                    }
                }


                // Any non-null value stored under the local override key replaces the address
                // chosen above, so one device can be pointed at another installer file.
                appInstallerFileLocation = new UwpLocalPreferencesService().Get(UpdateInstallerLocation) ?? appInstallerFileLocation;

                _logService.Information<UWPAutoUpdater>(
                    $"Checking for new application version. Environment: {_globalState.Environment}, url: {appInstallerFileLocation}.");

                using HttpResponseMessage response = await client.GetAsync(new Uri(appInstallerFileLocation));

                string fileContents = 
                    await response.Content.ReadAsStringAsync();

                // A non-success status ends the check with a failure that carries the status name,
                // for example NotFound for a 404.
                if (!response.IsSuccessStatusCode)
                {
                    _logService.Warning<UWPAutoUpdater>(
                        $"Couldn't download the appinstaller file: {Enum.GetName(typeof(HttpStatusCode), response.StatusCode)}.");
                    return new UpdateInfo($"Couldn't download the appinstaller file: {Enum.GetName(typeof(HttpStatusCode), response.StatusCode)}.");
                }

                var xmlDocument = new XmlDocument();
                // Malformed XML makes LoadXml throw, which reaches the general catch and returns
                // the exception message.
                xmlDocument.LoadXml(fileContents);

                var appInstaller = xmlDocument.DocumentElement;

                // The indexer returns the first MainPackage child element, or null. A missing
                // element makes the GetAttribute calls throw NullReferenceException, which is
                // reported as an invalid package.
                var mainPackage = appInstaller["MainPackage"];
                var name = mainPackage.GetAttribute("Name");
                var mainVersion = mainPackage.GetAttribute("Version");
                var mainUri = mainPackage.GetAttribute("Uri");

                // A feed for a different package name is rejected instead of being offered for
                // install.
                if (name != Package.Current.Id.Name)
                {
                    _logService.Warning<UWPAutoUpdater>(
                        $"Found an update, but it's not for the current package. Current package name: {Package.Current.Id.Name}, package name from downloaded installer :{name}");

                    return new UpdateInfo($"Found an update, but it's not for the current package.");
                }

                var shouldUpgrade = IsNewer(GetCurrentVersion(), mainVersion);

                if (!shouldUpgrade)
                    _logService.Information<UWPAutoUpdater>(
                        "Application is up to date.");

                return new UpdateInfo(name, mainUri, mainVersion, shouldUpgrade);
            }
            catch (ArgumentNullException ex)
            {
                _logService.Exception<UWPAutoUpdater>(ex, method: "CheckForUpdatesAsync");
                return new UpdateInfo($"Invalid appinstaller package.");
            }
            catch (NullReferenceException ex)
            {
                _logService.Exception<UWPAutoUpdater>(ex, method: "CheckForUpdatesAsync");
                return new UpdateInfo($"Invalid appinstaller package.");
            }
            catch (Exception ex)
            {
                _logService.Exception<UWPAutoUpdater>(ex, method: "CheckForUpdatesAsync");
                return new UpdateInfo(ex.Message);
            }
        }

        /// <summary>
        /// Asks the app service named below to install the bundle at updateInfo.MainBundleUrl.
        /// Every outcome, including exceptions, comes back as an UpdateResult.
        /// </summary>
        private static async Task<UpdateResult> TryToUpdateAsync(CancellationToken token, UpdateInfo updateInfo)
        {
            try
            {
                if (!updateInfo.ShouldUpdate)
                    throw new ArgumentException("The app is already up-to-date.");

                var connection = new AppServiceConnection();
                connection.PackageFamilyName = Package.Current.Id.FamilyName;
                // The connection targets the current package's family name, so the service must be
                // declared by this same app package.
                connection.AppServiceName = "com.alvono.webserver";

                // Cancellation is checked before each awaited call, so a cancelled token stops the
                // work before the connection opens or the message is sent.
                token.ThrowIfCancellationRequested();
                var result = await connection.OpenAsync();

                if (result != AppServiceConnectionStatus.Success)
                    return new UpdateResult(
                        $"Couldn't communicate with the Updater Service. Status: {Enum.GetName(typeof(AppServiceConnectionStatus), result)}");

                token.ThrowIfCancellationRequested();
                var valueSet = new ValueSet();
                valueSet.Add("Command", "Update");
                valueSet.Add(UpdatePackageLocation, updateInfo.MainBundleUrl);

                var serviceResult = await connection.SendMessageAsync(valueSet);

                // A successful reply still counts as an error if the service included an
                // ErrorMessage entry. A non-string value becomes a null message.
                if (serviceResult.Status == AppServiceResponseStatus.Success)
                {
                    if (serviceResult.Message.TryGetValue(ErrorMessage, out object value))
                        return new UpdateResult(value as string);
                    return new UpdateResult();
                }
                else if (serviceResult.Status == AppServiceResponseStatus.Failure)
                    return new UpdateResult();

                // Any other status, such as a remote crash or a resource limit, is reported with
                // its status name.
                return new UpdateResult(
                    $"Could not communicate with the Updater Service. Status: {Enum.GetName(typeof(AppServiceResponseStatus), serviceResult.Status)}");
            }
            catch (Exception e)
            {
                return new UpdateResult(e.Message);
            }
        }

        /// <summary>
        /// Only the feed value is trimmed, since the attribute text may carry whitespace, while
        /// currentVersion comes from GetCurrentVersion. The Version constructor throws on text that
        /// isn't two to four numeric parts, and that error surfaces through the catches in
        /// CheckForUpdatesAsync.
        /// </summary>
        private static bool IsNewer(string currentVersion, string onlineVersion)
        {
            var currentVersionInfo = new Version(currentVersion);
            var onlineVersionInfo = new Version(onlineVersion.Trim());
            return currentVersionInfo < onlineVersionInfo;
        }

        private static string GetCurrentVersion()
        {
            var packageVersion = Package.Current.Id.Version;

            return $"{string.Format("{0}.{1}.{2}.{3}", packageVersion.Major, packageVersion.Minor, packageVersion.Build, packageVersion.Revision)}";
        }
    }
}
