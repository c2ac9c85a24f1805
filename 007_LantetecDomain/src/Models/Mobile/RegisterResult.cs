/*
 * Result whose Data payload is a RegisteredDevice.
 */
using Lantetec.Domain.Mobile.Base;

namespace Lantetec.Domain.Mobile
{
    public class RegisterResult: BaseDataResult<RegisteredDevice>
    {
    }
}
