using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Extensions
{
    public static class GlobalStateExtensions
    {
        /// <summary>
        /// Keeps a device activation in the global state: the token for the back office, and every value of the
        /// registration that the global state holds under the same name (device, company, location, settings).
        /// </summary>
        public static async Task FillGlobalStateAsync(this IGlobalState globalState, IRegisterDeviceResult registration)
        {
            await globalState.SetApiToken(registration.ApiToken);
            foreach (var (from, to) in SharedProperties())
            {
                to.SetValue(globalState, from.GetValue(registration));
            }

            // the settings that the global state holds under another name (as the device import sets them)
            globalState.EftReceiptMerchantCopyPrintMode = registration.PrintMerchantCopyMode;
            globalState.IsTagMenuTagAssociationRestricted = registration.TagMenuRestrictTagAssociation;
            globalState.OrderNumberPrinting = registration.OrderNumberPrintingPolicy;
        }

        /// <summary>Points the configuration's defaults (back-office address and the like) at the environment of the
        /// activation code, and keeps that environment for the next start.</summary>
        public static void ReplaceDefaultValuesFromEnvironmentConfig(this IGlobalState globalState, IGlobalStateConfig globalStateConfig, string environment)
        {
            globalStateConfig.ReplaceDefaultValuesFromEnvironmentConfig(environment);
            globalState.Environment = environment;
        }

        /// <summary>Forgets the activation: an empty token (secure storage takes no null), and the registration's values and the sync position back to their defaults.</summary>
        public static async Task ClearGlobalState(this IGlobalState globalState, bool deactivated = false)
        {
            await globalState.SetApiToken(string.Empty);
            foreach (var (_, to) in SharedProperties())
            {
                to.SetValue(globalState, to.PropertyType.IsValueType ? System.Activator.CreateInstance(to.PropertyType) : null);
            }

            globalState.LastSyncId = 0;
            globalState.LastSyncDate = null;
            globalState.Deactivated = deactivated;
        }

        private static (PropertyInfo, PropertyInfo)[] SharedProperties()
        {
            return typeof(IRegisterDeviceResult).GetProperties()
                .Select(p => (p, typeof(IGlobalState).GetProperty(p.Name)))
                .Where(x => x.Item2 != null && x.Item2.CanWrite && x.Item2.PropertyType == x.p.PropertyType)
                .ToArray();
        }
    }
}
