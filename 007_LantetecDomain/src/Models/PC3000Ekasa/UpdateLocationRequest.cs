/*
 * Pairs a location with a printer in one request body.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public class UpdateLocationRequest
    {
        public Location location { get; set; }
        public Printer printer { get; set; }
    }
}
