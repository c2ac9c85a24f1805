/*
 * Extends the common success-and-message result with a typed payload in Data.
 */
namespace Lantetec.Domain.Mobile.Base
{
    public class BaseDataResult<TData>: BaseResult
    {
        public TData Data { get; set; }
    }
}
