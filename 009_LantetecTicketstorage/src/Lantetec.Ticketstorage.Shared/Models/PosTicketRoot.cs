/*
 * Wraps one serialized POS ticket and exposes its header fields and its typed ticket objects. The
 * constructor parses the same JSON string twice. One parse builds a PosTicket that backs every
 * header property. The other builds a PosTicketObjects holder whose Objects list holds entries
 * created from per-item type names. The Get methods pick entries out of that list by their
 * ObjectType tag, and flags such as IsRefundTicket and HasMergedTransactions repeat those lookups
 * on every access, so nothing beyond the two parsed results is cached.
 */
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.PosTicket.Enums;
using Lantetec.Ticketstorage.Serialization;

namespace Lantetec.Ticketstorage
{
    public partial class PosTicketRoot
    {
        private readonly string _serializedPosTicket;
        /// <summary>
        /// Header data parsed with type names disabled; every forwarding property below reads from
        /// it.
        /// </summary>
        private readonly PosTicket _posTicket;
        /// <summary>
        /// Holder for the ticket's typed objects, which the Get methods search by ObjectType.
        /// </summary>
        private readonly PosTicketObjects _posTicketObjects;

        /// <summary>
        /// True only when a refund-info object exists and the type is Refund or RefundNoVoidTrans,
        /// so a Refund ticket that lacks refund info reports false.
        /// </summary>
        public bool IsRefundTicket => HasRefundInfo && (_posTicket.TicketTypeEnum == TicketTypeEnum.Refund || _posTicket.TicketTypeEnum == TicketTypeEnum.RefundNoVoidTrans);

        public Guid Guid => _posTicket.Guid;

        public bool IsFinished => _posTicket.IsFinished;
        public int LocationId => _posTicket.LocationId;

        public int TicketNumber => _posTicket.TicketNumber;

        public int DeviceId => _posTicket.DeviceId;

        public int CompanyId => _posTicket.CompanyId;

        public long LocationNumber => _posTicket.LocationNumber;

        public TicketTypeEnum TicketTypeEnum => _posTicket.TicketTypeEnum;

        public int ShiftId => _posTicket.ShiftId;

        public DateTime TransactionDate => _posTicket.TransactionDate;

        public DateTime TransactionDateUtc => _posTicket.TransactionDateUtc;

        public int UserId => _posTicket.UserId;

        public string CustomerReference => _posTicket.CustomerReference;

        /// <summary>
        /// Runs the object lookup again on every access.
        /// </summary>
        public bool HasRefundInfo => GetRefundInfo() != null;

        public bool IsStopped => TicketTypeEnum == TicketTypeEnum.StoppedTransaction;

        /// <summary>
        /// True when the ticket holds at least one merge-info object.
        /// </summary>
        public bool HasMergedTransactions
        {
            get
            {
                var merges = GetMergeInfo();
                return merges != null && merges.Any();
            }
        }

        public PosTicketRoot(string serializedPosticket)
        {
            // Rejects null, empty and whitespace-only input before any parsing; malformed JSON
            // surfaces later as an exception from the deserialize calls.
            if (string.IsNullOrWhiteSpace(serializedPosticket))
            {
                throw new ArgumentNullException(nameof(serializedPosticket), "serializedPosticket cannot be null or whitespace.");
            }

            _serializedPosTicket = serializedPosticket;
            // Both parses read the whole string with different settings, so the same JSON yields
            // two independent object graphs.
            _posTicket = DeserializePosTicketWithoutObjects(_serializedPosTicket);
            _posTicketObjects = DeserializePosTicketObjects(_serializedPosTicket);
        }

        public PosTicketRefundInfo GetRefundInfo()
        {
            return GetFirstObjectOfType<PosTicketRefundInfo>(TicketObjectTypes.RefundInfo);
        }

        public IEnumerable<PosTicketMergeInfo> GetMergeInfo()
        {
            return GetObjectsOfType<PosTicketMergeInfo>(TicketObjectTypes.MergeInfo);
        }

        public PosTicketDeviceInfo GetDeviceInfo()
        {
            return GetFirstObjectOfType<PosTicketDeviceInfo>(TicketObjectTypes.DeviceInfo);
        }

        public PosTicketSKFiscalization GetSKFiscalization()
        {
            return GetFirstObjectOfType<PosTicketSKFiscalization>(TicketObjectTypes.SKFiscalization);
        }

        public Alvono.Base.Base.PosTicket.PosTicketSale GetPosTicketSale()
        {
            return GetFirstObjectOfType<Alvono.Base.Base.PosTicket.PosTicketSale>(TicketObjectTypes.Sale);
        }

        /// <summary>
        /// Keeps PosTicketObject entries whose ObjectType matches and casts each to T. The result
        /// is lazy: Any enumerates once, and the casts run only when the caller enumerates, so an
        /// entry tagged with the type but not of class T throws InvalidCastException at that point.
        /// </summary>
        private IEnumerable<T> GetObjectsOfType<T>(TicketObjectTypes ticketObjectType)
            where T : PosTicketObject
        {
            var objectsOfType = _posTicketObjects.Objects.Where(o => o is PosTicketObject
                                                                     && (o as PosTicketObject).ObjectType == ticketObjectType);
            return objectsOfType.Any() ? objectsOfType.Select(o => (T)o) : Enumerable.Empty<T>();
        }

        /// <summary>
        /// Takes object-creation, reference and time-zone handling from the shared configuration,
        /// but turns type-name handling off and adds PosTicketContractResolver, so type metadata
        /// plays no part in building the header.
        /// </summary>
        private PosTicket DeserializePosTicketWithoutObjects(string serializedTicket)
        {
            var objectCreationHandling = SerializationConfiguration.JsonSerializerSettings.ObjectCreationHandling;
            var preserveReferencesHandling = SerializationConfiguration.JsonSerializerSettings.PreserveReferencesHandling;
            var datetimeZoneHandling = SerializationConfiguration.JsonSerializerSettings.DateTimeZoneHandling;

            var jsonSettings = new JsonSerializerSettings
            {
                ObjectCreationHandling = objectCreationHandling,
                TypeNameHandling = TypeNameHandling.None,
                PreserveReferencesHandling = preserveReferencesHandling,
                DateTimeZoneHandling = datetimeZoneHandling,
                ContractResolver = new PosTicketContractResolver(),
                DefaultValueHandling = DefaultValueHandling.Ignore
            };

            return JsonConvert.DeserializeObject<PosTicket>(serializedTicket, jsonSettings);
        }

        /// <summary>
        /// Uses the same shared values, but the Objects property's ItemTypeNameHandling makes
        /// Json.NET read each item's type name, and every such name passes through
        /// PosTicketObjectBinder.
        /// </summary>
        private PosTicketObjects DeserializePosTicketObjects(string serializedTicket)
        {
            var objectCreationHandling = SerializationConfiguration.JsonSerializerSettings.ObjectCreationHandling;
            var preserveReferencesHandling = SerializationConfiguration.JsonSerializerSettings.PreserveReferencesHandling;
            var datetimeZoneHandling = SerializationConfiguration.JsonSerializerSettings.DateTimeZoneHandling;

            var jsonSettings = new JsonSerializerSettings
            {
                ObjectCreationHandling = objectCreationHandling,
                TypeNameHandling = TypeNameHandling.None,
                PreserveReferencesHandling = preserveReferencesHandling,
                DateTimeZoneHandling = datetimeZoneHandling,
                DefaultValueHandling = DefaultValueHandling.Ignore,
                SerializationBinder = new PosTicketObjectBinder()
            };

            return JsonConvert.DeserializeObject<PosTicketObjects>(serializedTicket, jsonSettings);
        }

        /// <summary>
        /// Resolves a name with the default binder, then throws JsonSerializationException unless
        /// the type resolved and lives in the same assembly as PosTicketObject; this aborts
        /// deserialization of the whole objects list.
        /// </summary>
        internal sealed class PosTicketObjectBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (type == null || type.Assembly != typeof(PosTicketObject).Assembly)
                {
                    throw new JsonSerializationException($"Type '{typeName}' is not allowed in ticket objects.");
                }
                return type;
            }
        }
    }

    /// <summary>
    /// Target of the second parse; only the Objects property is mapped.
    /// </summary>
    internal class PosTicketObjects
    {
        /// <summary>
        /// Each item is created from its own type name; the list starts empty, so a ticket without
        /// an Objects property yields no objects instead of null.
        /// </summary>
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.All)]
        public List<object> Objects { get; set; }=new List<object>();
    }
}
