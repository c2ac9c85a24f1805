/*
 * Describes a bookable timeslot with its capacities, and works out how full it is and whether it
 * has already passed.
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
                // Avoids division by zero: a slot with no total capacity reports 0. Otherwise 30
                // available out of 120 gives 0.25.
                if (TotalCapacity == 0)
                    return 0;

                return ((double)AvailableCapacity / (double)TotalCapacity);
            }
        }

        public bool IsExpired
        {
            get
            {
                // Whole-day slots compare dates only, so a slot starting today is not expired
                // until the day ends.
                if (IsForWholeDay)
                    return Start.Date < DateTime.Today;

                return Start < DateTime.Now;
            }
        }

        public bool ShowCapacity
        {
            get { return !IsExpired; }
        }
    }
}
