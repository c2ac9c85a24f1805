/*
 * Marks the device import handler; it adds nothing to IBaseImportHandler.
 */
using KitchenScreen.ImportHandlers;

namespace KitchenScreen.Interfaces
{
    public interface IDeviceImportHandler : IBaseImportHandler
    {
    }
}
