/*
 * Ways an order is sent, with Manual at 0 as the default value.
 */
namespace Alvono.Base.Base.Enums;

public enum OrderSendMethod
{
   Manual = 0, Email = 1, Integration = 2
}
