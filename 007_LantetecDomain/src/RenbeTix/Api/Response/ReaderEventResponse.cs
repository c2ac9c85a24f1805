/*
 * Reader state reported by the service: connection, card, dialog and session fields, several of
 * them nullable so that an absent value differs from false.
 */
namespace RenbeTix.Api.Response {
    using System;

    public class ReaderEventResponse
    {
        public Boolean? ReaderConnected { get; set; }

        public Boolean CardDetected { get; set; }

        public String CardId { get; set; }

        public Int32? DialogIndex { get; set; }

        public String DialogName { get; set; }

        public Boolean? SessionClosed { get; set; }

        public String ReaderStatus { get; set; }

        /// <summary>
        /// Merges dialog names into a smaller set of labels. For example,
        /// "SHOW_READER_ACTIVATION_CARD" gives "READ_CARD", "PRESENT_NEXT_CT_CARD" gives
        /// "PRESENT_CT_CARD error", and "WRITE_FINISHED" gives an empty string. Any other name,
        /// including null, is returned unchanged.
        /// </summary>
        public String ReadableState
        {
            get
            {
                switch (DialogName)
                {
                    case "READ_CARD":
                    case "SHOW_READER_ACTIVATION_CARD":
                    case "SHOW_CASHREGISTER_ACTIVATION_CARD":
                    case "READER_UNREGISTERED":
                        return "READ_CARD";

                    case "PRESENT_CT_CARD":
                    case "PRESENT_NEXT_CT_CARD":
                        return "PRESENT_CT_CARD error";

                    case "PRESENT_UNUSED_CT_CARD":
                        return "PRESENT_UNUSED_CT_CARD error";

                    case "WRITE_FINISHED":
                        return String.Empty;

                    default:
                        return DialogName;
                }
            }
        }
    }
}
