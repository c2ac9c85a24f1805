using System.Threading.Tasks;
using Alvono.Forms.Interfaces;

namespace Lantetec.Domain.Interfaces
{
    /// <summary>The receipt printer the device prints on: chosen once from the attached printers and kept.</summary>
    public interface IPrinterResolver
    {
        string GetPrinterName();
        Task ChoosePrinterAsync(IDependencyBuilder dependencyBuilder, bool forceShow = false);
    }
}
