/*
 * Exposes a bound printer service through one read-only property.
 */
namespace Alvono.Forms.Interfaces
{
    public interface IPrinterBinder
    {
        IPrinterService Service { get; }
    }
}
