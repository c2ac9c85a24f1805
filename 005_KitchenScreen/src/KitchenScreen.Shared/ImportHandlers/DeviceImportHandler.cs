/*
 * Applies the Device records of an import batch to the stored kitchen-screen configuration. For
 * the device whose Id matches the configured DeviceId, it copies the proxy, default-user and
 * kitchen-group settings, looks up the default user among the batch's User records, and saves. It
 * then takes the proxy device's IP address from the batch's Device records and saves again.
 */
using Alvono.Base.Base.Enums;
using Alvono.Base.Enum;
using Alvono.Base.Extensions;
using KitchenScreen.Extensions;
using KitchenScreen.Interfaces;
using KitchenScreen.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Sync;

namespace KitchenScreen.ImportHandlers
{
    public class DeviceImportHandler : IDeviceImportHandler
    {

        private readonly IConfigurationService _configService;
        private readonly ILogService _logService;

        public DeviceImportHandler(IConfigurationService configurationService, ILogService logService)
        {
            _configService = configurationService;
            _logService = logService;
        }

        /// <summary>
        /// Deletions are accepted without any action; the returned task is already complete.
        /// </summary>
        public Task HandleDelete(List<ImportResultItem> fenritixExports, long lastImportedId)
        {
            return Task.CompletedTask;
        }

        public async Task HandleInsertOrUpdate(List<ImportResultItem> fenritixExports, long lastImportedId)
        {
            // Collects every device that deserialized, so the proxy lookup after the loop can find
            // a proxy listed anywhere in the batch.
            var items = new List<Device>();

            foreach (var item in fenritixExports.Where(x => x.BosRecordType == FenritixExportRecordType.Device))
            {
                // Each record has its own try, so a bad record is logged and skipped while the
                // rest of the batch continues.
                try
                {
                    KitchenScreenApplicationConfiguration config;

                    var device = JsonConvert.DeserializeObject<Device>(item.BosRecordData);
                    
                    if (device.Id == _configService.Config.DeviceId)
                    {
                        // If the device carries no application configuration, config is null and
                        // the stored proxy, user and group values stay as they were, but the
                        // configuration is still saved below.
                        config = device.GetApplicationConfiguration<KitchenScreenApplicationConfiguration>();

                        if (config != null)
                        {
                            _configService.Config.ProxyDeviceId = config.ProxyDeviceId;
                            _configService.Config.DefaultUserId = config.DefaultUserId;
                            _configService.Config.KitchenGroupId = config.KitchenGroupId;

                            // Only the User records of this batch are searched, and LoggedUser
                            // becomes null if none matches. A User record that fails to
                            // deserialize throws into the catch below, so this device is then
                            // neither saved nor added to items.
                            if (_configService.Config.DefaultUserId != null)
                            {
                                // get user and save it
                                var users = fenritixExports
                                    .Where(x => x.BosRecordType == FenritixExportRecordType.User)
                                    .Select(x => JsonConvert.DeserializeObject<User>(x.BosRecordData));

                                _configService.Config.LoggedUser = users.FirstOrDefault(x => x.Id == (long)_configService.Config.DefaultUserId);
                            }
                        }

                        await _configService.SaveAsync();

                        items.Add(device);
                        continue;
                    }

                    items.Add(device);
                }
                catch (Exception ex)
                {
                    _logService.Exception<DeviceImportHandler>(ex, false, nameof(HandleInsertOrUpdate), "Failed to process device import data!");
                }
            }

            // When no proxy came from the application configuration, the device's own
            // ProxyDeviceId and Name are used instead. Only the SaveAsync further down writes
            // them, and it runs only when the proxy is found in this batch.
            if (_configService.Config.ProxyDeviceId == null)
            {
                var result = items.FirstOrDefault(x => x.Id == _configService.Config.DeviceId);

                if (result != null)
                {
                    _configService.Config.ProxyDeviceId = result.ProxyDeviceId;
                    _configService.Config.DeviceName = result.Name;
                    _logService.Information<DeviceImportHandler>($"Proxy device id set to {result.ProxyDeviceId}");
                }

            }

            Device proxyDevice = null;
            // The proxy must appear among this batch's Device records; otherwise ProxyDeviceIp
            // keeps its previous value.
            if (_configService.Config.ProxyDeviceId != null)
                proxyDevice = items.FirstOrDefault(x => x.Id == _configService.Config.ProxyDeviceId);

            if (proxyDevice != null)
            {
                _configService.Config.ProxyDeviceIp = proxyDevice.IpAddress;

                await _configService.SaveAsync();
                _logService.Information<DeviceImportHandler>("Proxy device ip set to " + proxyDevice.IpAddress);
            }
        }
    }
}
