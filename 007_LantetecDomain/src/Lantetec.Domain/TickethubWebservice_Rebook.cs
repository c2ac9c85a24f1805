/*
 * Request and result shapes for the rebooking call. The constructors chain, so the two-argument
 * RebookingRequest sets BookingId and then appends its line to the list created at declaration,
 * and the list is never null after construction.
 */
using System.Collections.Generic;
using Lantetec.Domain.Ticketing;

namespace Lantetec.Domain
{
	public class RebookingRequest
	{
		public RebookingRequest()
		{
		}

		public RebookingRequest(int bookingId) : this()
		{
			BookingId = bookingId;
		}

		public RebookingRequest(int bookingId, RebookingRequestLine line) : this(bookingId)
		{
			RebookingRequestLines.Add(line);
		}

		public int BookingId { get; set; }
		public List<RebookingRequestLine> RebookingRequestLines { get; set; } = new List<RebookingRequestLine>();
	}

	public class RebookingRequestLine
	{
		public RebookingRequestLine()
		{
		}

		/// <summary>
		/// PackageUniqueId may be null; the online order service passes null when it rebooks.
		/// </summary>
		public RebookingRequestLine(int originalTimeslotId, int newTimeslotId, System.Guid? packageUniqueId) : this()
		{
			OriginalTimeslotId = originalTimeslotId;
			NewTimeslotId = newTimeslotId;
			PackageUniqueId = packageUniqueId;
		}

		public int OriginalTimeslotId { get; set; }
		public int NewTimeslotId { get; set; }
		public System.Guid? PackageUniqueId { get; set; }
	}

	public class RebookingResult
	{
		public int BookingId { get; set; }
		public RebookingResultStatus RebookingResultStatus { get; set; }
		public string Message { get; set; }
		public List<ReservationInfo> ReservationInfos { get; set; }
	}
}
