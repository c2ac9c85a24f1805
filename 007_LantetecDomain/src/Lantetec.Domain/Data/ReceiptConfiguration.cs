/*
 * SQLite row for a company's named receipt layout with logo bytes; its row list is not stored and
 * stays null unless code assigns it.
 */
using Alvono.Base.Enum;
using Alvono.Base.PrintObjects;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace Lantetec.Domain.Data
{
    public class ReceiptConfiguration
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public byte[] LogoFileContent { get; set; }
        public int CompanyId { get; set; }

        [Ignore]
        public virtual List<ReceiptConfigurationRow> ReceiptConfigurationRows { get; set; }
    }
}
