/*
 * Company kinds: system admin, reseller or merchant, numbered 0, 1 and 2.
 */
namespace VeltaZa.Api.ModelDto.Response
{
    public enum CompanyType
    {
        SystemAdmin,
        Reseller,
        Merchant
    }
}
