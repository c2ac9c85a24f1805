/*
 * Finds the first point-of-service cash drawer the system reports, claims it and enables it, so
 * that later open requests can act on that claimed drawer. PrepareDrawerAsync has to finish first:
 * until it stores a claim, OpenDrawer returns false without touching any hardware. The search
 * races a device watcher against a ten-second timeout, and the claim lives in one field that both
 * calls share.
 */
using Alvono.Forms.Interfaces;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Windows.Devices.Enumeration;
using Windows.Devices.PointOfService;

using Lantetec.Domain.Interfaces;


namespace Alvono.Forms.UWP
{
    public class CashDrawerService : ICashDrawerService
    {
        /// <summary>
        /// Set by PrepareDrawerAsync and cleared when an open attempt throws, after which the
        /// drawer has to be prepared again.
        /// </summary>
        private ClaimedCashDrawer _claimedCashDrawer;

        public int GetOpenDrawerTimes() => 0;

        public async Task<bool> OpenDrawer()
        {
            try
            {
                // Returns false rather than failing when nothing is claimed, the claim is
                // disabled, or the drawer already reports itself open.
                if (null != _claimedCashDrawer && _claimedCashDrawer.IsEnabled)
                {
                    if (!_claimedCashDrawer.IsDrawerOpen)
                    {
                        await _claimedCashDrawer.OpenDrawerAsync();
                        return true;
                    }
                }
            }
            catch { _claimedCashDrawer = null; }

            return false;
        }

        /// <summary>
        /// When the search finds nothing, the field keeps its previous value; when the claim
        /// returns null, the field becomes null and enabling is skipped.
        /// </summary>
        public async Task PrepareDrawerAsync(ILogService logService)
        {
            var cashDrawer = await GetFirstDrawerAsync(logService);
            if (null != cashDrawer)
            {
                logService.Information<CashDrawerService>($"Claiming CashDrawer.");
                _claimedCashDrawer = await cashDrawer.ClaimDrawerAsync();

                if (null != _claimedCashDrawer)
                {
                    logService.Information<CashDrawerService>($"Enabling CashDrawer.");
                    var result = await _claimedCashDrawer.EnableAsync();

                    logService.Information<CashDrawerService>($"CashDrawer enabled: {result}");
                }
            }
        }

        public async Task<CashDrawer> GetFirstDrawerAsync(ILogService logService)
        {
            // Settled by whichever comes first: a lookup that yields a drawer, the end of
            // enumeration after all lookups finish (null), or the ten-second timeout (null).
            // TrySetResult ignores every later attempt.
            var completionSource = new TaskCompletionSource<CashDrawer>();

            var cancellationToken = new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token;
            cancellationToken.Register(() =>
            {
                logService.Information<CashDrawerService>($"CashDrawer not found. Timed out.");
                completionSource.TrySetResult(null);
            });

            var pendingTasks = new List<Task>();
            logService.Information<CashDrawerService>($"Starting to find cashdrawer.");
            var watcher = DeviceInformation.CreateWatcher(CashDrawer.GetDeviceSelector(Windows.Devices.PointOfService.PosConnectionTypes.All));

            watcher.Added += (sender, device) => { pendingTasks.Add(GetDrawer(device.Id)); };
            watcher.EnumerationCompleted += async (sender, args) =>
            {
                logService.Information<CashDrawerService>($"CashDrawer enumeration complete");
                // Waiting on all lookups keeps the end of enumeration from reporting null while a
                // drawer lookup is still pending.
                try { await Task.WhenAll(pendingTasks); }
                catch (Exception ex) { logService.Information<CashDrawerService>($"CashDrawer lookup failed: {ex.Message}"); }
                completionSource.TrySetResult(null);
            };
            watcher.Removed += (sender, args) =>
            {
                logService.Information<CashDrawerService>($"CashDrawer removed. Needs to be prepared again.");
            };

            watcher.Start();
            var res = await completionSource.Task;
            watcher.Stop();

            return res;

            async Task GetDrawer(string id)
            {
                var drawer = await CashDrawer.FromIdAsync(id);

                if (drawer != null)
                {
                    logService.Information<CashDrawerService>($"CashDrawer with id found: " + id);
                    completionSource.TrySetResult(drawer);
                }
            }
        }
    }
}
