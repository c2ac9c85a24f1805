/*
 * Defines journal objects for signing on and off and for the printed lines. PosTicketSignOff
 * reuses all of PosTicketSignOn's user and shift fields and adds only the sign-off times.
 */
using System;
using System.Collections.Generic;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.PosTicket
{
    /// <summary>A user signed on to the till, in a shift.</summary>
    public class PosTicketSignOn : PosTicketObject
    {
        public PosTicketSignOn() : base(TicketObjectTypes.SignOn, "SignOn")
        {
        }

        /// <summary>
        /// Lets a derived class pass its own object type and name to the base instead of SignOn;
        /// PosTicketSignOff is built through it.
        /// </summary>
        protected PosTicketSignOn(TicketObjectTypes objectType, string objectName) : base(objectType, objectName)
        {
        }

        public int UserId { get; set; }
        public string UserName { get; set; }
        public long UserNumber { get; set; }
        public int ShiftId { get; set; }
        public DateTime SignOnTime { get; set; }
        public DateTime SignOnTimeUtc { get; set; }
    }

    /// <summary>A user signed off from the till.</summary>
    public class PosTicketSignOff : PosTicketSignOn
    {
        /// <summary>
        /// Because this class derives from PosTicketSignOn, a type query for sign-ons also finds
        /// sign-offs.
        /// </summary>
        public PosTicketSignOff() : base(TicketObjectTypes.SignOff, "SignOff")
        {
        }

        public DateTime SignOffTime { get; set; }
        public DateTime SignOffTimeUtc { get; set; }
    }

    /// <summary>The lines the ticket was printed with.</summary>
    public class PosTicketPrintObjects : PosTicketObject
    {
        public PosTicketPrintObjects() : base(TicketObjectTypes.PrintObjects, "PrintObjects")
        {
        }

        /// <summary>
        /// Starts empty, so a new object never has a null line list.
        /// </summary>
        public List<PrintLineBase> PrintLines { get; set; } = new List<PrintLineBase>();
    }
}
