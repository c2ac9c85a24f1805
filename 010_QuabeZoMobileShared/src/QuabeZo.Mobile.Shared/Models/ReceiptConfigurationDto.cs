/*
 * Receipt layout settings for a company: header and footer HTML plus an optional logo, linked by a
 * nullable id and a virtual navigation property.
 */
namespace QuabeZo.Shared.Models
{
    public class ReceiptConfiguration
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string HeaderHtml { get; set; }

        public string FooterHtml { get; set; }

        public int CompanyId { get; set; }

        public int? LogoFileAttachmentId { get; set; }

        public virtual FileAttachment LogoFileAttachment { get; set; }

    }
}
