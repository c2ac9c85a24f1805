/*
 * Reply holding the cash record, or else a warning and an error message.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public class CashResponse
    {
        public Cash cash { get; set; }
        public string warning { get; set; }

        public string errorMessage { get; set; }
    }
}
