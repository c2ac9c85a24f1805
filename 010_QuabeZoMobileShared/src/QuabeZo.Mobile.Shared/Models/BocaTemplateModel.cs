/*
 * Template record keyed by a symbology code, with its file-store reference, name and raw file
 * bytes.
 */
using Alvono.Base.Base;
using Newtonsoft.Json;

namespace QuabeZo.Shared.Models
{
    public class BocaTemplate
    {
        public BocaTemplateSymbologyCodes Id { get; set; }
        public string SymbologyCode { get; set; }
        public string FileStoreId { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Newtonsoft skips these bytes, so JSON carries only FileStoreId.
        /// </summary>
        [JsonIgnore]
        public byte[] File { get; set; }

    }
}
