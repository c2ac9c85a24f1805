/*
 * Two contracts over the same three customer display image groups (sale, idle and sale
 * background): the first carries full image objects, the second only their id strings.
 */
using System.Collections.Generic;

namespace QuabeZo.Shared.Models
{
    public interface ICustomerDispayImageDto
    {
        List<CustomerDisplayImage> CustomerDisplaySaleImages { get; set; }
        List<CustomerDisplayImage> CustomerDisplayIdleImages { get; set; }
        List<CustomerDisplayImage> CustomerDisplaySaleBackgroundImages { get; set; }
    }

    /// <summary>
    /// Id-only counterpart of the interface above.
    /// </summary>
    public interface ICustomerDisplayImageIdsBag
    {
        List<string> CustomerDisplaySaleImageIds { get; set; }
        List<string> CustomerDisplayIdleImageIds { get; set; }
        List<string> CustomerDisplaySaleBackgroundImageIds { get; set; }
    }
}
