/*
 * Reply holding the merchant record, or else a warning and an error message.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public class MerchantResponse
    {
        public Merchant merchant { get; set; }
        public string warning { get; set; }
        public string errorMessage { get; set; }
    }
}
