/*
 * Imports currency records keyed by CurrencyId. When inserting during the first run, it copies the
 * default currency's code, symbol and banknotes into GlobalConstants. HandlePrimaryCurrency runs
 * before every insert path, bulk and single, but not on updates. Deletes look each id up first and
 * skip ids that are not stored.
 */
using Alvono.Base.Common.Enums;
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using System.Collections.Generic;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class CurrencyImportHandler : BaseImportHandler<Currency>, ICurrencyImportHandler
    {
        public CurrencyImportHandler(IGlobalState globalState, ILogService logService, IRepository<Currency> repository, IRepository<FailedImportRecord> failedImportRepository) 
            : base(globalState, logService, repository, failedImportRepository)
        {
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.Currency;
        }

        protected override bool Exist(Currency item)
        {
            return _repository.Any(s => s.CurrencyId == item.CurrencyId);
        }

        /// <summary>
        /// Counts every id, found or not. For ids {1, 2}, where only 1 exists, one delete is made
        /// and 2 is returned.
        /// </summary>
        protected override int BulkDelete(List<long> currencyIds)
        {
            int rowsAffected = 0;
            foreach (long id in currencyIds)
            {
                Currency c = _repository.Find(id);
                if (c != null)
                {
                    _repository.Delete(c);
                }
                rowsAffected++;
            }
            return rowsAffected;
        }

        protected override int SingleDelete(long currencyId)
        {
            Currency c = _repository.Find(currencyId);
            if (c != null)
            {
                _repository.Delete(c);
            }
            // Reports 1 even when the currency was not found and nothing was deleted.
            return 1;
        }

        protected override int BulkInsert(List<Currency> items)
        {
            // Runs on each item before the bulk write. If several items qualify, each one
            // overwrites the constants in list order, so the last one wins.
            items.ForEach(HandlePrimaryCurrency);
            return base.BulkInsert(items);
        }
        protected override int SingleInsert(Currency item)
        {
            // Also reached from HandleInsertOrUpdate's per-item fallback after a failed bulk
            // insert, so the constants may be set a second time from the same items.
            HandlePrimaryCurrency(item);
            return base.SingleInsert(item);
        }

        protected void HandlePrimaryCurrency(Currency currency)
        {
            // Outside the first run, currency imports never change GlobalConstants.
            if (GlobalState.FirstRun)
            {
                // A default currency with a blank ISO code or symbol is ignored entirely, so the
                // existing constants stay as they are.
                if (currency.IsDefault && !string.IsNullOrWhiteSpace(currency.IsoCode) && !string.IsNullOrWhiteSpace(currency.Symbol))
                {
                    LogService.Information<CurrencyImportHandler>(this, "Detected primary currency " + currency.IsoCode + " " + currency.Symbol);

                    GlobalConstants.CurrencyShortName = currency.IsoCode;
                    GlobalConstants.CurrencySymbol = currency.Symbol;
                    // A blank Banknotes value leaves the current CurrencyNotes in place instead of
                    // clearing it.
                    if (!string.IsNullOrWhiteSpace(currency.Banknotes))
                    {
                        LogService.Information<CurrencyImportHandler>(this, "Setting notes " + currency.Banknotes);
                        GlobalConstants.CurrencyNotes = currency.Banknotes;
                    }
                }
            }
        }
    }
}
