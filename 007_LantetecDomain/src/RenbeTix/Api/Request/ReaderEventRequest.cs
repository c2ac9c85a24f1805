/*
 * Options for a reader event request: a card id, register and reader ids, a dialog index, flags
 * choosing which events to show, and a timeout.
 */
namespace RenbeTix.Api.Request {
    using System;

    public class ReaderEventRequest
    {
        public String CardId { get; set; }

        public String CashRegisterId { get; set; }

        public String ReaderSerialNumber { get; set; }

        public Int32 DialogIndex { get; set; }

        public Boolean ShowCardDetected { get; set; }

        public Boolean ShowReaderConnected { get; set; }

        public Boolean ShowCardRemoved { get; set; }

        public Boolean ShowDialog { get; set; }

        public Boolean ShowOrderUpdated { get; set; }

        public Boolean ShowReaderDisconnected { get; set; }

        public Boolean ShowSessionInfo { get; set; }

        public Boolean SingleClient { get; set; }

        public Int32 Timeout { get; set; }

        /// <summary>
        /// Defaults: no card id, five show flags on, ShowOrderUpdated and SingleClient off,
        /// DialogIndex 0, and Timeout 10000.
        /// </summary>
        public ReaderEventRequest()
        {
            CardId = null;
            ShowCardDetected = true;
            ShowReaderConnected = true;
            ShowDialog = true;
            ShowCardRemoved = true;
            ShowReaderDisconnected = true;
            ShowSessionInfo = true;
            Timeout = 10000;
        }
    }
}
