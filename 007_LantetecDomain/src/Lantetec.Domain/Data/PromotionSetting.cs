using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Alvono.SaleModel.DiscountEngine;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace Lantetec.Domain.Data
{
    public class PromotionSetting
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int CompanyId { get; set; }
        public bool AllowParallel { get; set; }
        /// <summary>
        /// Read and written as the enum name, not its number, in JSON.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public DiscountOnDiscountModes DiscountOnDiscountMode { get; set; }

        [Ignore]
        public List<DiscountOnDiscountRow> Combinations { get; set; }

        public string SerializedCombinations { get; set; }

        public SaleDiscountSettings ToDomain()
        {
            SaleDiscountSettings settings = SaleDiscountSettings.Default;

            settings = new SaleDiscountSettings
            {
                AllowParallel = this.AllowParallel,
                DiscountOnDiscountMode = this.DiscountOnDiscountMode
            };

            // Replaces Combinations on every call with the stored JSON, so entries set directly on
            // Combinations are lost; a null string or JSON null yields an empty list, and then no
            // combinations are allowed.
            this.Combinations = (this.SerializedCombinations == null ? null : JsonConvert.DeserializeObject<List<DiscountOnDiscountRow>>(this.SerializedCombinations)) ?? new List<DiscountOnDiscountRow>();
            
            //Configure allowed combinations   
            foreach (var row in this.Combinations)
            {
                // Only checked entries count: a row with PromotionType1 2 and entries (3, checked)
                // and (4, unchecked) allows only the pair 2 and 3.
                foreach (var pt2 in row.PromotionTypes.Where(p => p.Checked))
                {
                    settings.AllowDiscountOnDiscount(row.PromotionType1, pt2.PromotionType2);
                }                
            }

            return settings;
        }

        public class DiscountOnDiscountRow
        {
            public int PromotionType1 { get; set; }
            public List<PromotionType> PromotionTypes { get; set; } = new List<PromotionType>();
        }

        public class PromotionType
        {
            public int PromotionType2 { get; set; }
            public bool Checked { get; set; }
        }
    }
}
