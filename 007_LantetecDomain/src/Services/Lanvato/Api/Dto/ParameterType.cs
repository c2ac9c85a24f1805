namespace Lantetec.Domain.Services.Lanvato.Api
{
    // the selections a product sale carries (ProductSaleRequest.Selections), named as the sold product's data holds them (ProductSaleData)
    public enum ParameterType
    {
        PRODUCT_CODE,
        PRODUCT_OWNER_ID,
        PRODUCT_SEQUENCE_NUMBER
    }
}
