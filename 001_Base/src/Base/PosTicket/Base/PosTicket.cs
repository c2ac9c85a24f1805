/*
 * Models one journal document as a header (ids, user, location, dates, flags) plus a heterogeneous
 * Objects list of PosTicketObject subclasses. The full constructor sets IsFinished; NewSale builds
 * a Sale-typed document with a given Guid and timestamps. The generic helpers query and remove
 * objects by runtime type, so derived types are matched along with their base type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.PosTicket.Enums;
using Newtonsoft.Json;

namespace Alvono.Base.PosTicket.Base
{
    /// <summary>
    /// A finished journal document: the header of a transaction and its objects (sale lines, payments, totals, ...).
    /// It is stored and sent as JSON (GenericExtensions.Serialize/Deserialize keep the object types).
    /// </summary>
    public class PosTicket
    {
        /// <summary>
        /// Leaves IsFinished false, TicketTypeEnum at its default and every id at zero, for code
        /// that fills the properties itself.
        /// </summary>
        public PosTicket()
        {
        }

        public PosTicket(TicketTypeEnum ticketTypeEnum, int ticketNumber, int shiftId, int userId, string userName, int companyId, int locationId, int deviceId, long locationNumber, long userNumber)
        {
            TicketTypeEnum = ticketTypeEnum;
            TicketNumber = ticketNumber;
            ShiftId = shiftId;
            UserId = userId;
            UserName = userName;
            CompanyId = companyId;
            LocationId = locationId;
            DeviceId = deviceId;
            LocationNumber = locationNumber;
            UserNumber = userNumber;
            IsFinished = true; // a document made whole (sign-on, copy, cash count); a sale's ticket takes the sale's state (SaleConverter)
        }

        /// <summary>
        /// A fresh Guid per instance; NewSale replaces it with the sale's own.
        /// </summary>
        public Guid Guid { get; set; } = Guid.NewGuid();
        public TicketTypeEnum TicketTypeEnum { get; set; }
        public int TicketNumber { get; set; }
        public DateTime TransactionDate { get; set; } = DateTime.Now;
        public DateTime TransactionDateUtc { get; set; } = DateTime.UtcNow;
        public DateTime Created { get; set; } = DateTime.Now;
        public int ShiftId { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public long UserNumber { get; set; }
        public int CompanyId { get; set; }
        public int LocationId { get; set; }
        public long LocationNumber { get; set; }
        public int DeviceId { get; set; }
        public int? ReservationId { get; set; }
        public bool Restored { get; set; }
        public int? PriceLineId { get; set; }
        public string Remark { get; set; }
        public string Reference { get; set; }
        public string CustomerReference { get; set; }
        public bool IsFinished { get; set; }
        public bool Printed { get; set; }
        public bool FiscalizationFailed { get; set; }
        /// <summary>
        /// Attributes, ManualDiscounts and Objects start empty, never null, for a newly constructed
        /// ticket.
        /// </summary>
        public PosTicketAttributes Attributes { get; set; } = new PosTicketAttributes();
        public List<PosTicketManualDiscount> ManualDiscounts { get; set; } = new List<PosTicketManualDiscount>();
        /// <summary>Each object is written with its type, so that a plain JsonConvert reader (007, 009, 011) gets it back as it was.</summary>
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public List<PosTicketObject> Objects { get; set; } = new List<PosTicketObject>();

        public (string key, string value) LogContext => ("PosTicket", Guid.ToString());

        /// <summary>
        /// The constructor takes shiftId before userId, and this method passes them in that order.
        /// TransactionDate is set to created, so the document carries the sale's creation time
        /// rather than the moment it was built.
        /// </summary>
        public static PosTicket NewSale(int ticketNumber, int userId, string userName, int shiftId, int companyId, int locationId, int deviceId, DateTime created, DateTime createdUtc, Guid guid, long locationNumber, long userNumber)
        {
            return new PosTicket(TicketTypeEnum.Sale, ticketNumber, shiftId, userId, userName, companyId, locationId, deviceId, locationNumber, userNumber)
            {
                Guid = guid,
                Created = created,
                TransactionDate = created,
                TransactionDateUtc = createdUtc
            };
        }

        /// <summary>
        /// Every helper here matches by runtime type, subclasses included. Example:
        /// GetObjectsOfType&lt;PosTicketSignOn&gt;() also returns the PosTicketSignOff objects,
        /// because that class derives from it.
        /// </summary>
        public T GetFirstOfType<T>() where T : PosTicketObject => Objects.OfType<T>().FirstOrDefault();

        public List<T> GetObjectsOfType<T>() where T : PosTicketObject => Objects.OfType<T>().ToList();

        public bool ContainsType<T>() where T : PosTicketObject => Objects.OfType<T>().Any();

        /// <summary>
        /// Returns how many objects were removed; zero when none matched.
        /// </summary>
        public int RemoveObjectsOfType<T>() where T : PosTicketObject => Objects.RemoveAll(o => o is T);
    }
}
