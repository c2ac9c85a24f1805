/*
 * Base for objects placed on a ticket. Each object has a type and a name fixed at construction.
 * Subclasses override GetPrintLines to add receipt lines; the base adds none.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;
using Alvono.Base.Base.Utils.ReceiptObjects;

namespace Alvono.Base.PosTicket.Base
{
    public class PosTicketObject
    {
        public TicketObjectTypes ObjectType { get; }
        public string ObjectName { get; }

        public PosTicketObject(TicketObjectTypes objectType, string objectName)
        {
            ObjectType = objectType;
            ObjectName = objectName;
        }

        public virtual IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            return new List<PrintLineBase>();
        }

        /// <summary>
        /// Uses only the first inner list: blank values are skipped and the rest become "key:
        /// value" lines joined by newlines. For example, Data {Size: L, Color: ""} gives "Size: L".
        /// Returns null for a null or empty outer list.
        /// </summary>
        public static string FormatPerUnit(List<List<PosTicketFormData>> data)
        {
            if (data == null || data.Any() == false)
            {
                return null;
            }
            return String.Join(Environment.NewLine, data.FirstOrDefault().SelectMany(d => d.Data.Where(kv => string.IsNullOrWhiteSpace(kv.Value) == false).Select(kv => kv.Key + ": " + kv.Value)));
        }
    }
}
