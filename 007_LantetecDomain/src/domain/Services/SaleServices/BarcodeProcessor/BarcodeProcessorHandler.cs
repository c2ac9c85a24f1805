/*
 * Base for a chain of barcode handlers: each subclass tries the barcode inside LogAsync and, on
 * false, calls the base Handle, which forwards to the handler linked by SetNext. A barcode travels
 * down the chain until one handler returns true, or the chain ends with false.
 */
using System;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;

namespace Lantetec.Domain.Services.SaleServices.BarcodeProcessor
{
    // The Handler interface declares a method for building the chain of handlers.
    // It also declares a method for executing a request.
    public abstract class BarcodeProcessorHandler
    {
        public BarcodeProcessorHandler(ILogService logService)
        {
            LogService = logService;
        }

        public ILogService LogService { get; }

        public virtual async Task<bool> Handle(string barcode, Sale sale)
        {
            // The && stops at a missing next handler, so the end of the chain yields false without
            // awaiting anything.
            return _nextHandler != null && await _nextHandler.Handle(barcode, sale);
        }

        private BarcodeProcessorHandler _nextHandler;
        
        public BarcodeProcessorHandler SetNext(BarcodeProcessorHandler handler)
        {
            _nextHandler = handler;
            // Returning the argument instead of this lets calls be chained, so each call links the
            // handler just added to the one after it.
            return handler;
        }

        protected async Task<bool> LogAsync(Func<Task<bool>> action)
        {
            LogService.Information<PromotionTriggerBarcodeHandler>($"Processing barcode by handler {GetType()}");
            var processed = await action();
        
            if (!processed)
                LogService.Information<PromotionTriggerBarcodeHandler>($"Barcode not processed by handler {GetType()} " +
                                                                     $"Executing next handler {(_nextHandler == null ? "No next handler" : _nextHandler.GetType())}");
            else
                LogService.Information<PromotionTriggerBarcodeHandler>($"Barcode processed by handler {GetType()}");
            return processed;
        }
    }
}
