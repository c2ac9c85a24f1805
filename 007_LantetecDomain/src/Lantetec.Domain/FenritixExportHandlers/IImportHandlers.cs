/*
 * Declares one empty interface for each back-office record type, each deriving from
 * IBaseImportHandler and adding no members. All handlers share one contract, and only these
 * distinct types let a container register and hand out a separate implementation for each record
 * type.
 */
namespace Lantetec.Domain.FenritixExportHandlers
{
    // The import handler of each back-office record type, as FenritixExportService and the apps' containers take them.
    public interface IFloorImportHandler : IBaseImportHandler { }
    /// <summary>
    /// Because the interfaces add nothing, moving a class from one of them to another compiles
    /// unchanged and only changes which record type the class is resolved for. The order of
    /// declarations here fixes no import order.
    /// </summary>
    public interface IDeviceImportHandler : IBaseImportHandler { }
    public interface IItemFormSchemaImportHandler : IBaseImportHandler { }
    public interface ICurrencyImportHandler : IBaseImportHandler { }
    public interface IVmrGroupImportHandler : IBaseImportHandler { }
    public interface IVmrRateImportHandler : IBaseImportHandler { }
    public interface IUserImportHandler : IBaseImportHandler { }
    public interface IItemGroupImportHandler : IBaseImportHandler { }
    public interface IItemSubGroupImportHandler : IBaseImportHandler { }
    public interface IItemBrandImportHandler : IBaseImportHandler { }
    public interface IItemTagImportHandler : IBaseImportHandler { }
    public interface IVatGroupImportHandler : IBaseImportHandler { }
    public interface IItemImportHandler : IBaseImportHandler { }
    public interface ILocationImportHandler : IBaseImportHandler { }
    public interface IImportedSettingItemImportHandler : IBaseImportHandler { }
    public interface IDeviceMenuConfigurationImportHandler : IBaseImportHandler { }
    public interface IPromotionSettingImportHandler : IBaseImportHandler { }
    public interface IPromotionImportHandler : IBaseImportHandler { }
    public interface IReceiptConfigurationImportHandler : IBaseImportHandler { }
    public interface IPriceLineImportHandler : IBaseImportHandler { }
    public interface IAirportImportHandler : IBaseImportHandler { }
    public interface IFlightImportHandler : IBaseImportHandler { }
    public interface IOrderImportHandler : IBaseImportHandler { }
    public interface ILocationGroupImportHandler : IBaseImportHandler { }
    public interface IPackageDepositImportHandler : IBaseImportHandler { }
    public interface ICardSchemaImportHandler : IBaseImportHandler { }
    public interface IAgeGroupImportHandler : IBaseImportHandler { }
    public interface IItemTagMapImportHandler : IBaseImportHandler { }
    public interface IPaymentTypeImportHandler : IBaseImportHandler { }
}
