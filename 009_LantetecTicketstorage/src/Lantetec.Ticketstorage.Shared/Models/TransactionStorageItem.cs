/*
 * Holds one ticket's JSON together with its storage flags and reservation fields, and derives
 * identity data from it. The constructor builds a PosTicketRoot from the JSON, which throws on
 * null or whitespace input. It then copies the device and company ids and computes
 * TransactionIdentifier once, while other ticket fields forward to that root on each access. A
 * full PosTicket is deserialized separately, and only when the PosTicket property is first read.
 */
using System;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Newtonsoft.Json;
using Serilog;
using Lantetec.Ticketstorage.Interfaces;
using Lantetec.Ticketstorage.Serialization;

namespace Lantetec.Ticketstorage
{
    public class TransactionStorageItem
    {
        /// <summary>
        /// Stays null until the PosTicket getter first fills it.
        /// </summary>
        private PosTicket _posTicket;
        private readonly PosTicketRoot _posTicketRoot;

        public long? Id { get; set; }

        public PosTicket PosTicket
        {
            get
            {
                // Deserializes with TicketStorageSerialization instead of PosTicketRoot's settings
                // and caches the result; there is no locking, so concurrent first reads may each
                // deserialize.
                if (_posTicket == null)
                {
                    _posTicket = TicketStorageSerialization.Deserialize<PosTicket>(PosTicketJson);
                }
                return _posTicket;
            }
        }

        public int DeviceId { get; }

        public string ExternalIdentifier { get; }

        public int CompanyId { get; }

        public Guid? ParentTransactionGuid { get; }

        public string TransactionIdentifier { get; }

        public Guid Guid => _posTicketRoot.Guid;

        public DateTime? RefundReservationExpiration { get; set; }

        public int? RefundingOnDevice { get; set; }

        public DateTime? RestoreReservationExpiration { get; set; }

        public int? RestoringOnDevice { get; set; }

        public bool IsRefunded { get; set; }

        public TicketTypeEnum TicketType => _posTicketRoot.TicketTypeEnum;

        public bool IsExported { get; set; }

        public bool IsFinished => _posTicketRoot.IsFinished;

        public int LocationId => _posTicketRoot.LocationId;

        public bool IsRefundTicket => _posTicketRoot.IsRefundTicket;

        public string PosTicketJson { get; }

        public TransactionStorageItem(string posTicketJson,
            bool isExported,
            bool isRefunded,
            Guid? parentGuid = null,
            string externalIdentifier = null)
        {
            PosTicketJson = posTicketJson;
            _posTicketRoot = new PosTicketRoot(PosTicketJson);
            DeviceId = _posTicketRoot.DeviceId;
            ExternalIdentifier = externalIdentifier;
            ParentTransactionGuid = parentGuid;
            CompanyId = _posTicketRoot.CompanyId;
            TransactionIdentifier = CreateIdentifier(_posTicketRoot);
            IsExported = isExported;
            IsRefunded = isRefunded;
        }

        /// <summary>
        /// Defaults to an empty string. With device info, the id joins company, location number,
        /// device number and ticket number with underscores; for example 5, 1200, 3 and 42 give
        /// "5_1200_3_42". A fiscalization object then overrides that with UID, or with OKP when UID
        /// is null or empty, so a fiscalized ticket never gets the device-based form.
        /// </summary>
        public static string CreateIdentifier(PosTicketRoot posTicketRoot)
        {
            var id = string.Empty;
            var deviceInfo = posTicketRoot.GetDeviceInfo();
            if (deviceInfo != null)
            {
                id = $"{posTicketRoot.CompanyId}_{posTicketRoot.LocationNumber}_{deviceInfo.DeviceNumber}_{posTicketRoot.TicketNumber}";
            }
            var invoiceInfo = posTicketRoot.GetSKFiscalization();
            if(invoiceInfo != null)
            {
                id = string.IsNullOrEmpty(invoiceInfo.UID) ? invoiceInfo.OKP : invoiceInfo.UID;
            }
            return id;
        }
    }
}
