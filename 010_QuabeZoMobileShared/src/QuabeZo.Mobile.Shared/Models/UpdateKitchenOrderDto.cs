/*
 * A kitchen order update as a list of line ids, each paired with a UTC timestamp.
 */
using System;
using System.Collections.Generic;

namespace QuabeZo.Shared.Models
{
    public class UpdateKitchenOrderDto
    {
        public List<UpdateLineDto> Lines { get; set; }
    }

    public class UpdateLineDto
    {
        public int LineId { get; set; }
        public DateTime DateTimeUtc { get; set; }
    }
}
