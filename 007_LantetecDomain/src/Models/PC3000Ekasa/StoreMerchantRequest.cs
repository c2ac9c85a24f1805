/*
 * Carries identification and authentication data strings plus the key store and private key
 * passwords.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public class StoreMerchantRequest
    {
        public string identificationData { get; set; }
        public string authenticationData { get; set; }
        public string keyStorePassword { get; set; }
        public string privateKeyPassword { get; set; }

    }
}
