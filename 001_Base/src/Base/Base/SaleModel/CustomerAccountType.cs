/*
 * Customer account kinds: Private at 0, the default, and Business at 1.
 */
namespace Alvono.Base.SaleModel;

public enum CustomerAccountType
{
   Private = 0,
   Business = 1
}
