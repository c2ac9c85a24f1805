/*
 * Imports device records keyed by Id. When the batch holds the record for this device (Id equal to
 * GlobalState.DeviceId), it copies that record's settings into GlobalState. Each insert and update
 * path calls UpdateGlobalState first and only then clears the device's TID before storing it. So
 * GlobalState keeps the exported TID while every stored device row has an empty one. Deletes look
 * up each id and delete it, counting 1 per id.
 */
using Alvono.Base.Common.Enums;
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using System.Collections.Generic;
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class DeviceImportHandler : BaseImportHandler<Device>, IDeviceImportHandler
    {
        /// <summary>
        /// Read only to check whether the solution is a ticketing POS before the location is
        /// changed.
        /// </summary>
        private readonly IGlobalStateConfig _globalStateConfig;

        public DeviceImportHandler(IGlobalState globalState, ILogService logService, IRepository<Device> repository,
            IRepository<FailedImportRecord> failedImportRepository, IGlobalStateConfig globalStateConfig) 
            : base(globalState, logService, repository, failedImportRepository)
        {
            _globalStateConfig = globalStateConfig;
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.Device;
        }

        protected override bool Exist(Device item)
        {
            return _repository.Any(s => s.Id == item.Id);
        }

        protected override int BulkInsert(List<Device> devices)
        {
            // If the batch holds more than one record for this device, the last one decides
            // GlobalState. With no match, null is passed.
            Device? device = devices.LastOrDefault(x => x.Id == GlobalState.DeviceId);
            UpdateGlobalState(device);
            // Clearing happens after UpdateGlobalState. Swapping the order would set
            // GlobalState.TID to an empty string.
            foreach (Device item in devices)
            {
                item.TID = string.Empty;
            }
            return _repository.AddList(devices);
        }

        protected override int SingleInsert(Device device)
        {
            // Called for every device. UpdateGlobalState itself ignores devices other than this
            // one.
            UpdateGlobalState(device);
            device.TID = string.Empty;

            var result = _repository.Add(device);
            if (result != null)
            {
                return 1;
            }
            return 0;
        }

        protected override int BulkUpdate(List<Device> devices)
        {
            Device? device = devices.LastOrDefault(x => x.Id == GlobalState.DeviceId);
            UpdateGlobalState(device);
            foreach (Device item in devices)
            {
                item.TID = string.Empty;
            }
            return _repository.UpdateList(devices);
        }

        /// <summary>
        /// Copies the current device's settings into GlobalState. With a null device the
        /// null-conditional read makes the Id comparison fail instead of throwing, as long as
        /// DeviceId holds a value. Settings read through CompanySettings?. fall back to fixed
        /// defaults when CompanySettings is null. For example, AllowedDifference becomes 0 and
        /// CashcountMode becomes PerShift.
        /// </summary>
        protected virtual void UpdateGlobalState(Device device)
        {
            if (device?.Id == GlobalState.DeviceId)
            {
                // A null TID is stored as an empty string, so GlobalState.TID is never set to null
                // here.
                GlobalState.TID = device.TID ?? string.Empty;
                GlobalState.DefaultPriceLineId = device.DefaultPricelineId;
                GlobalState.ProxyDeviceId = device.ProxyDeviceId;
                GlobalState.ReceiptPrintingMode = device.ReceiptPrintingMode;
                GlobalState.ExternalPrinterId = device.ExternalPrinterId;
                GlobalState.SaleMode = device.SaleMode;
                GlobalState.AskRemarkOnHold = device.AskRemarkOnHold;
                GlobalState.AskMergeOnHold = device.AskMergeOnHold;
                GlobalState.AskPrintInvoice = device.AskPrintInvoice;
                GlobalState.EftReceiptMerchantCopyPrintMode = device.PrintMerchantCopyMode;
                GlobalState.AskCustomerInfo = device.AskCustomerInfo;
                GlobalState.IsEnabled = device.IsEnabled;
                GlobalState.DeviceNumber = device.Number;
                GlobalState.GroupSaleLines = device.CompanySettings?.GroupSaleLines ?? false;
                GlobalState.CashcountMode = device.CompanySettings?.CashcountMode ?? CashcountModeEnum.PerShift;
                GlobalState.MultiSignOn = device.CompanySettings?.MultiSignOn ?? MultiSignOnEnum.No;
                GlobalState.AllowCashcountOverview = device.CompanySettings?.AllowCashcountOverview ?? true;
                GlobalState.EnforceEnterAmount = device.CompanySettings?.EnforceEnterAmount ?? EnforceEnterAmountEnum.Yes;
                GlobalState.AllowedDifference = device.CompanySettings?.AllowedDifference ?? 0m;
                GlobalState.PrintCashcountReport = device.CompanySettings?.PrintCashcountReport ?? true;
                GlobalState.CashcountEntry = device.CompanySettings?.CashcountEntry ?? CashcountEntryEnum.Simple;
                GlobalState.AirportCode = device.CompanySettings?.AirportCode;
                // Unlike the fallback settings above, these values and the ones in the later
                // CompanySettings block are assigned only when CompanySettings is present.
                // Otherwise they keep whatever GlobalState held before.
                if (device.CompanySettings != null)
                {
                    GlobalState.SecondScreenImageStoreItemId = device.CompanySettings.SecondScreenImageStoreItemId;
                    GlobalState.SecondScreenImageFileName = device.CompanySettings.SecondScreenImageFileName;
                    GlobalState.UseVat = device.CompanySettings.UseVat;
                }
                GlobalState.EftProviderType = device.EftProvider;
                GlobalState.SaleChannelId = device.SaleChannelId;
                GlobalState.CashcountSignOnReport = device.CompanySettings?.CashcountSignOnReport ?? false;
                GlobalState.IsTagMenuTagAssociationRestricted = device.CompanySettings?.TagMenuRestrictTagAssociation ?? false;
                GlobalState.PrintKitchenRemarkArea = device.CompanySettings?.PrintKitchenRemarkArea ?? true;

                // Don't overwrite Location for Ticketing POS
                if (GlobalState.LocationId != device.LocationId && !_globalStateConfig.SolutionConfig.IsTicketingPOS)
                {
                    // A location change also increments ShiftId and is logged with the new
                    // location's id, number and name.
                    GlobalState.LocationId = device.Location.Id;
                    GlobalState.LocationName = device.Location.Name;
                    GlobalState.ShiftId++;


                    LogService.Information<DeviceImportHandler>(this, $"Location changed to id: {device.Location.Id}, number: {device.Location.Number}, name: {device.Location.Name}");
                }

                GlobalState.EftProviders = device.EftProviders;
                GlobalState.ReceiptBarcodeMode = device.CompanySettings?.ReceiptBarcodeMode ?? Alvono.Base.Base.Enums.ReceiptBarcodeEnum.Code128;
                if (device.CompanySettings != null)
                {
                    GlobalState.BocaTemplateFileName = device.CompanySettings.BocaTemplateFileName;
                    GlobalState.BocaTemplateFileStoreItemId = device.CompanySettings.BocaTemplateFileStoreItemId;
                    GlobalState.OrderNumberPrinting = device.CompanySettings.OrderNumberPrintingPolicy;
                    GlobalState.UseLocalParking = device.CompanySettings.UseLocalParking;
                }
                GlobalState.PrinterPaperWidth = device.PrinterPaperWidth;
            }
        }

        /// <summary>
        /// Same order as the bulk update: GlobalState is taken from the device before its TID is
        /// cleared for storage.
        /// </summary>
        protected override int SingleUpdate(Device device)
        {
            UpdateGlobalState(device);
            device.TID = string.Empty;

            var result = _repository.Update(device);
            if (result != null)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Returns the number of ids handled, one per id.
        /// </summary>
        protected override int BulkDelete(List<long> deviceIds)
        {
            int rowsAffected = 0;
            foreach (long id in deviceIds)
            {
                _repository.Delete(_repository.Find(id));
                rowsAffected++;
            }

            return rowsAffected;
        }

        protected override int SingleDelete(long deviceId)
        {
            _repository.Delete(_repository.Find(deviceId));
            return 1;
        }
    }
}
