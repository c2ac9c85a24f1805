/*
 * Records which device a ticket was made on, meaning its id, name, number and version, tagged with
 * the DeviceInfo ticket object type.
 */
using Alvono.Base.PosTicket.Enums;
using System;

namespace Alvono.Base.PosTicket
{
    /// <summary>
    /// Device the ticket was made on
    /// </summary>
    public class PosTicketDeviceInfo : Base.PosTicketObject
    {
        public int DeviceId { get; set; }

        public string DeviceName { get; set; }

        public long DeviceNumber { get; set; }

        public string Version { get; set; }

        public PosTicketDeviceInfo() : base(TicketObjectTypes.DeviceInfo, "DeviceInfo")
        {
        }
    }
}
