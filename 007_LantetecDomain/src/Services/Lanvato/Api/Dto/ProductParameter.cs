/*
 * Named numeric product parameter; the constructor stores the enum value's name as Type.
 */
namespace Lantetec.Domain.Services.Lanvato.Api
{
    public class ProductParameter
    {
        public ProductParameter(ParameterType type, long value)
        {
            Type = type.ToString();
            Value = value;
        }
        public string Type { get; set; }

        public long Value { get; set; }
    }
}
