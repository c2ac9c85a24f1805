/*
 * Deletes stored POS ticket records older than seven days, but only once every processor state has
 * moved past them and no parked order still refers to them. CleanupAsync loads the old records and
 * reads the processor states once. It then checks each record against those states and the parked
 * orders before deleting and logging it. Any exception is logged and swallowed, so the finish
 * message is always logged and the returned task is always already completed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;

namespace Lantetec.Domain.Services
{
    public class TransactionCleanupService : ITransactionCleanupService
    {
        private readonly IPosTicketRecordRepository _posTicketRecordRepository;
        private readonly ILogService _logger;
        private readonly IPosTicketProcessorStateRepository _stateRepository;
        private readonly IParkedOrderRepository _parkedOrderRepository;

        public TransactionCleanupService(IPosTicketRecordRepository posTicketRecordRepository, ILogService logger, IPosTicketProcessorStateRepository stateRepository, IParkedOrderRepository parkedOrderRepository)
        {
            _posTicketRecordRepository = posTicketRecordRepository;
            _logger = logger;
            _stateRepository = stateRepository;
            _parkedOrderRepository = parkedOrderRepository;
        }

        public Task CleanupAsync()
        {
            _logger.Information<TransactionCleanupService>("Transaction database cleanup started.");

            try
            {
                // The cutoff is midnight of the day seven days back: on the 10th, only records
                // created before the 3rd at 00:00 qualify, whatever the time of day.
                var transactionStorageDate = DateTime.Today.AddDays(-7);

                var posTicketRecords = _posTicketRecordRepository.GetAll(x => x.Created < transactionStorageDate);

                if (posTicketRecords.Any())
                {
                    var states = _stateRepository.GetAll();

                    foreach (var posTicketRecord in posTicketRecords)
                    {
                        // A record counts as processed only if every state's LastPosTicketRecordId
                        // is at least its id. All is true on an empty list, so with no states
                        // every old record passes.
                        if (states.All(s => s.LastPosTicketRecordId >= posTicketRecord.PosTicketRecordId))
                        {
                            // A record whose Guid matches a parked order is kept, even when it has
                            // been processed.
                            if (!_parkedOrderRepository.Any(x => x.Guid == posTicketRecord.Guid))
                            {
                                _posTicketRecordRepository.Delete(posTicketRecord);

                                _logger.Information<TransactionCleanupService>($"Deleting processed transaction with Id: {posTicketRecord.PosTicketRecordId}, guid: {posTicketRecord.Guid}.");
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Catching here stops the loop at the first failure; records not yet reached are
                // looked at again on the next run.
                _logger.Exception<TransactionCleanupService>(e);
            }

            _logger.Information<TransactionCleanupService>("Transaction database cleanup finished.");

            return Task.CompletedTask;
        }
    }
}
