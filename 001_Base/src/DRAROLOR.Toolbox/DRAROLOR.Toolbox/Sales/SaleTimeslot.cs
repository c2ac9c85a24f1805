/*
 * Bookable timeslot with a start, total and available capacity, a whole-day flag and a group id.
 */
using System;

namespace Alvono.SaleModel
{
    public class SaleTimeslot
    {
        public int TimeslotId { get; set; }
        public DateTime Start { get; set; }
        public int TotalCapacity { get; set; }
        public int AvailableCapacity { get; set; }
        public bool IsForWholeDay { get; set; }
        public int PackageTimeSlotGroupId { get; set; }

        public double Capacity
        {
            get
            {
                if (this.TotalCapacity == 0) return 0;
                // Share of capacity still free, e.g. 5 of 20 gives 0.25; a total of 0 gives 0
                // instead of dividing by zero.
                return (double)this.AvailableCapacity / (double)this.TotalCapacity;
            }
        }
        public bool IsExpired
        {
            get
            {
                // A whole-day slot stays valid until its date has passed; other slots expire as
                // soon as their start time has passed. The clock is read on each access.
                if (this.IsForWholeDay)
                {
                    return this.Start.Date < DateTime.Today;
                }
                else
                {
                    return Start < DateTime.Now;
                }
            }
        }
        public bool ShowCapacity => !this.IsExpired;
    }
}
