/*
 * Mutable data holder for the outcome of a card terminal payment step. It groups success and error
 * state, card and terminal identification, receipt lines to print and the provider type, and it
 * has no behavior of its own.
 */
using System.Collections.Generic;
using Alvono.Base.Common.Enums;
using Alvono.Base.PrintObjects;

namespace Lantetec.Domain.Models
{
    public class PinPadInfo
    {
        public string CardName { get; set; }
        public bool Success { get; set; }
        public List<PrintLineBase> EftPrintLines { get; set; }
        public bool EftSignatureRequired { get; set; }
        public string ErrorMessage { get; set; }
        public string EftTransactionIdentifier { get; set; }
        public string OriginalCardName { get; set; }
        public string EftResultData { get; set; }
        public string TerminalId { get; set; }
        public EftProviderType ProviderType { get; set; }
    }
}
