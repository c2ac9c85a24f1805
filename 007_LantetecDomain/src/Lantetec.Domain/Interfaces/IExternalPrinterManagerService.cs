/*
 * Declares a call that returns an external printer's IP address and port as a tuple.
 */
namespace Lantetec.Domain.Interfaces
{
    public interface IExternalPrinterManagerService
    {
        (string PrinterIpAdress, int PrinterPort) GetPrinterConfiguration();
    }        
}
