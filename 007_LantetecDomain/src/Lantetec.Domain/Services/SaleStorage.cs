/*
 * Keeps the current Sale both in memory and as serialized text in Sale.log under the storage
 * service's documents folder. Whenever Sale.log is replaced, the text is written to SaleTemp.log
 * first. SaveAsync updates the in-memory copy at once and writes on a background task.
 * GetSaleAsync returns the in-memory copy if there is one; otherwise it reads SaleTemp.log first
 * and falls back to Sale.log. Remove clears both the memory copy and the files.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Alvono.Base.Extensions;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Services
{
    public class SaleStorage : ISaleStorage
    {
        private readonly string _salePath;
        private readonly string _saleTempPath;
        private readonly ILogService _logService;
        /// <summary>
        /// Set by SaveAsync and cleared only by Remove. A sale loaded from disk by GetSaleAsync is
        /// not stored here, so each such call reads the files again.
        /// </summary>
        private Sale _sale;

        public SaleStorage(IStorageService storageService, ILogService logService)
        {
            _salePath = Path.Combine(storageService.MyDocumentsPath, "Sale.log");
            _saleTempPath = Path.Combine(storageService.MyDocumentsPath, "SaleTemp.log");
            _logService = logService;
        }

        public Task SaveAsync(Sale sale)
        {
            // Assigned before the background task starts. A GetSaleAsync call made right
            // afterwards returns this sale even if the write has not finished or later fails.
            _sale = sale;

            return Task.Run(() =>
            {
                try
                {
                    // When Sale.log already exists, the text goes to SaleTemp.log first; Sale.log
                    // is then deleted and replaced by a copy of it. SaleTemp.log is left in place
                    // afterwards, and it is the file GetSaleAsync reads first. Errors are logged
                    // and not rethrown, so the returned task still completes normally.
                    if (Exists(_salePath))
                    {
                        File.WriteAllText(_saleTempPath, _sale.Serialize());
                        File.Delete(_salePath);
                        File.Copy(_saleTempPath, _salePath);
                    }
                    else
                    {
                        File.WriteAllText(_salePath, _sale.Serialize());
                    }
                }
                catch (Exception ex)
                {
                    _logService.Error<SaleStorage>($"Error occured in Sale serialization: {ex.Message}", "SaveAsync");
                }
            });

        }


        public Task<StoredSale> GetSaleAsync()
        {
            return Task.Run(() =>
            {
                if(_sale != null)
                {
                    return new StoredSale(_sale);
                }

                bool isTemp = false;

                try
                {
                    if (Exists(_saleTempPath))
                    {
                        isTemp = true;
                        return new StoredSale(File.ReadAllText(_saleTempPath).Deserialize<Sale>());
                    }

                    if (Exists(_salePath))
                    {
                        return new StoredSale(File.ReadAllText(_salePath).Deserialize<Sale>());
                    }
                }
                catch (Exception ex)
                {
                    _logService.Error<SaleStorage>($"Error occured in {(isTemp ? "SaleTemp.log" : "Sale.log")} deserialization: {ex.Message}", "GetSaleAsync");

                    // If SaleTemp.log could not be read, it is deleted and Sale.log is tried
                    // instead. If that also fails, Sale.log is deleted too and the first
                    // exception's message is logged again.
                    if (isTemp)
                    {
                        try
                        {
                            File.Delete(_saleTempPath);
                            return new StoredSale(File.ReadAllText(_salePath).Deserialize<Sale>());
                        }
                        catch
                        {
                            File.Delete(_salePath);
                            _logService.Error<SaleStorage>($"Error occured in Sale.Log deserialization: {ex.Message}", "GetSaleAsync");
                        }
                    }
                    else
                    {
                        File.Delete(_salePath);
                    }

                    return new StoredSale(false);
                }

                // Reached only when neither file exists, giving StoredSale(true). A read failure
                // above gives StoredSale(false) unless the fallback to Sale.log succeeds.
                return new StoredSale(true);
            });
        }

        public bool Exists()
        {
            return Exists(_salePath) || Exists(_saleTempPath);
        }

        public void Remove()
        {
            _sale = null;

            if (Exists(_salePath))
            {
                File.Delete(_salePath);
            }

            if (Exists(_saleTempPath))
            {
                File.Delete(_saleTempPath);
            }
        }

        private bool Exists(string path)
        {
            return File.Exists(path);
        }
    }
}
