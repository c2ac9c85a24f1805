/*
 * Launches other installed apps by package family name and reports whether the launch succeeded.
 * Each launching method looks up the package for the current user through a shared helper, takes
 * its first app list entry and awaits LaunchAsync. When the package or an entry is not found, the
 * result is false and no exception is raised. Opening validation and boarding starts no app and
 * returns true at once.
 */
using System;
using Alvono.Forms.Interfaces;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;
using Windows.Management.Deployment;

namespace Alvono.Forms.UWP
{
    public class ApplicationHandler : IApplicationHandler
    {
        public async Task<bool> OpenJournalAsync()
        {
            var result = false;
            // The family name is fixed in code, so the result is false whenever that package is
            // not installed for the user.
            var appListEntry = await GetAppByPackageFamilyNameAsync("34cf6c5c-71cd-4a8c-9a86-4cfa646f185c_qpahm5kwnn44t");

            if (appListEntry != null)
            {
                result = await appListEntry.LaunchAsync();  
            }

            return result;
        }

        public async Task<bool> OpenOrderManagementAsync()
        {
            var result = false;
            var appListEntry = await GetAppByPackageFamilyNameAsync("bb3a69aa-5017-458f-a8ec-eb5e65430ec0_deyxyrgmayyxr");

            if (appListEntry != null)
            {
                result = await appListEntry.LaunchAsync();  
            }

            return result;
        }

        /// <summary>
        /// Unlike the other launchers, the caller supplies the package family name here.
        /// </summary>
        public async Task<bool> OpenLantetecAsync(string lantetecPackageName)
        {
            var result = false;
            var appListEntry = await GetAppByPackageFamilyNameAsync(lantetecPackageName);

            if (appListEntry != null)
            {
                result = await appListEntry.LaunchAsync();  
            }

            return result;
        }

        public Task<bool> OpenValidationAndBoardingAsync()
        {
            return Task.FromResult(true);
        }

        private static async Task<AppListEntry> GetAppByPackageFamilyNameAsync(string packageFamilyName)
        {
            // When several packages match, only the first one found is used.
            var package = new PackageManager()
                               .FindPackagesForUser(string.Empty, packageFamilyName)
                               .FirstOrDefault();

            if (package == null)
            {
                return null;
            }

            var entries = await package.GetAppListEntriesAsync();

            // A package can declare several apps; only the first entry is returned, or null if it
            // declares none.
            return entries.FirstOrDefault();
        }
    }
}
