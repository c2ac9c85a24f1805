/*
 * String codes for where a record was created; ROPOS holds the value "RPOS", so compare against
 * the constant itself.
 */
namespace QuabeZo.Shared.Models
{
    public static class SourceOfCreation
    {
        public const string BOS = "BOS";
        public const string POS4 = "POS4";
        public const string API = "API";
        public const string EOL = "EOL";
        public const string ROPOS = "RPOS";
        public const string IMPORT_FROM_FILE = "IMPORT_FROM_FILE";
        public const string RBOS = "RBOS";
    }
}
