/*
 * Holds a ticket order's numbers, states and creation time together with the user, device, kitchen
 * screen and table names; it carries no SQLite mapping attributes.
 */
using Alvono.Base.Base.Enums;
using System;

namespace Lantetec.Domain.Data
{
    public class PosTicketOrderOverview
    {
        public int Id { get; set; }
        public int TicketNumber { get; set; }
        public int OrderNumber { get; set; }
        /// <summary>
        /// Defaults to Closed when not set.
        /// </summary>
        public Enums.PosTicketOrderState State { get; set; } = Enums.PosTicketOrderState.Closed;
        public PosTicketOrderKitchenState KitchenScreenState { get; set; }
        public DateTime Created { get; set; }
        public string UserName { get; set; }
        public string DeviceName { get; set; }
        public string KitchenScreenName { get; set; }
        public int? KitchenScreenId { get; set; }
        public string TableName { get; set; }
        /// <summary>
        /// Both string properties are computed on each read with Enum.GetName, which returns null
        /// for a value that is not a defined member.
        /// </summary>
        public string KitchenScreenStateAsString { get { return Enum.GetName(typeof(PosTicketOrderKitchenState), this.KitchenScreenState); } }
        public string StateAsString { get { return Enum.GetName(typeof(Enums.PosTicketOrderState), this.State); } }
    }
}
