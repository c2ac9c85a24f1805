/*
 * Records a time-clock event for a user (clock in or out, break start or end), with its creation
 * time, a manual-entry flag and whether it came from POS or the web. ClockTypeFrom maps a ticket
 * type to a clock type, and the event prints as one line showing the type and the time.
 */
using System;
using System.Collections.Generic;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.PosTicket
{
    public class PosTicketTimeClock : PosTicketObject
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public long UserNumber { get; set; }
        /// <summary>
        /// Numbered from 1, matching the order used by ClockTypeFrom.
        /// </summary>
        public enum ClockTypes
        {
            ClockIn = 1,
            ClockOut,
            BreakStart,
            BreakEnd
        }

        public enum Sources
        {
            POS = 1,
            Web
        }

        public ClockTypes? ClockType { get; set; }
        /// <summary>
        /// Local time at construction, not UTC; a value read from JSON replaces it.
        /// </summary>
        public DateTime Created { get; set; } = DateTime.Now;

        public bool ManualEntry { get; set; }

        /// <summary>
        /// POS unless set otherwise.
        /// </summary>
        public Sources Source { get; set; } = Sources.POS;

        public PosTicketTimeClock(int userId, string userName, long userNumber, ClockTypes clockType, bool manualEntry = false)
            : base(TicketObjectTypes.TimeClock, "TimeClock")
        {
            UserId = userId;
            UserName = userName;
            ClockType = clockType;
            ManualEntry = manualEntry;
            UserNumber = userNumber;
        }

        /// <summary>
        /// Only the four time-clock ticket types map to a clock type; any other ticket type throws
        /// InvalidCastException.
        /// </summary>
        public static ClockTypes ClockTypeFrom(TicketTypeEnum ticketType)
        {
            switch (ticketType)
            {
                case TicketTypeEnum.TimeClockIn:
                    return ClockTypes.ClockIn;
                case TicketTypeEnum.TimeClockOut:
                    return ClockTypes.ClockOut;
                case TicketTypeEnum.BreakStart:
                    return ClockTypes.BreakStart;
                case TicketTypeEnum.BreakEnd:
                    return ClockTypes.BreakEnd;
            }
            throw new InvalidCastException("Unknown TicketTypeEnum");
        }

        /// <summary>
        /// Prints one line: the clock type name on the left and Created as a short time on the
        /// right, both in the current culture. A null ClockType prints as empty text.
        /// </summary>
        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            return new List<PrintLineBase>
            {
                new PrintLineText
                {
                    Left = new PrintObject { Text = ClockType.ToString() },
                    Right = new PrintObject { Text = Created.ToShortTimeString() }
                }
            };
        }
    }
}
