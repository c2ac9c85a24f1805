/*
 * Exercises the till's SQLite data layer through a fresh Pos in each test. It covers schema
 * creation and migrations, repository lookups and round trips, the records database and its parked
 * orders, and transaction storage with refund reservations and a resumable processor. Each test
 * resolves services with pos.Get, writes through one repository and reads back through the same
 * one or another, so every assertion checks what reached the database. The Ticket helper supplies
 * device-tagged PosTickets to both the records repository and the transaction storage service.
 * Upload, at the end, subclasses TransactionProcessService so the processor's saved position can
 * be checked between two runs.
 */
using Alvono.Base.Base.Enums;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Services;
using Lantetec.Domain.Services.Database;
using Lantetec.Ticketstorage;
using Lantetec.Ticketstorage.Exceptions;
using Lantetec.Ticketstorage.Interfaces;
using Lantetec.Ticketstorage.Services;

namespace GallaVel.Data.Tests;

public class DataLayerTests
{
    /// <summary>
    /// Builds a PosTicket of the given type and number and attaches a PosTicketDeviceInfo whose id
    /// and number both equal deviceId, 3 by default; the refund test passes 4 so that its refund
    /// comes from a different device than the sale.
    /// </summary>
    static PosTicket Ticket(TicketTypeEnum type, int number, bool finished = true, int deviceId = 3)
    {
        var ticket = new PosTicket(type, number, 1, 5, "Anna", Pos.CompanyId, 2, deviceId, 20, 55) { IsFinished = finished };
        ticket.Objects.Add(new PosTicketDeviceInfo { DeviceId = deviceId, DeviceNumber = deviceId });
        return ticket;
    }

    [Fact]
    public void NewDatabaseGetsEveryTableAndMigrationOnceAndReopeningChangesNothing()
    {
        using var pos = new Pos();
        var main = pos.Get<IDatabaseService>();
        // The table names read from sqlite_master are the set that the entity check below is
        // compared against.
        var tables = main.Connection.QueryScalars<string>("select name from sqlite_master where type = 'table'");
        // Collects by reflection each type under the Lantetec.Domain.Data namespaces, except
        // ParkedOrder, that has a property marked PrimaryKey or Indexed, so any such entity
        // without a table makes the Except below non-empty and fails the test.
        var entities = typeof(MainDatabaseService).Assembly.GetTypes()
            .Where(t => t.Namespace?.StartsWith("Lantetec.Domain.Data") == true && t != typeof(ParkedOrder)
                        && t.GetProperties().Any(p => p.IsDefined(typeof(SQLite.PrimaryKeyAttribute), true) || p.IsDefined(typeof(SQLite.IndexedAttribute), true)));
        Assert.Empty(entities.Select(t => t.Name).Except(tables));
        Assert.Contains("Reimport", tables);
        Assert.Equal(1, main.Connection.ExecuteScalar<int>("select count(*) from pragma_table_info('Floor') where name = 'Order'"));

        // Finds every Migration subclass that also implements IMainDatabaseMigration and sorts
        // them by System.Version, so "1.10" sorts after "1.9" as a number would, not before it as
        // a string would.
        var mainVersions = typeof(Migration).Assembly.GetTypes()
            .Where(t => t.BaseType == typeof(Migration) && typeof(IMainDatabaseMigration).IsAssignableFrom(t))
            .Select(t => Version.Parse(((Migration)Activator.CreateInstance(t)).Version)).OrderBy(v => v).ToList();
        Assert.Equal(18, mainVersions.Count);
        // The stored rows must match the 18 sorted versions one to one, so each migration is
        // recorded once and in version order.
        Assert.Equal(mainVersions, main.Connection.Table<Migration>().ToList().Select(m => Version.Parse(m.Version)));
        var records = pos.Get<IPosTicketRecordsDatabaseService>();
        // The records database keeps its own Migration table holding the single version 1.0.1, and
        // its PosTicketRecord table must have the PaidByInvoice column.
        Assert.Equal(["1.0.1"], records.Connection.Table<Migration>().ToList().Select(m => m.Version));
        Assert.Equal(1, records.Connection.ExecuteScalar<int>("select count(*) from pragma_table_info('PosTicketRecord') where name = 'PaidByInvoice'"));

        // Both connections are closed before new service instances open the same files, so the
        // reopened services read what was written.
        main.DeInitializeSqlite();
        records.DeInitializeSqlite();
        var reopened = new MainDatabaseService(pos.Folder);
        reopened.InitializeSqlite();
        // The records database lives in the records subfolder of the same folder and is opened
        // with its password.
        var reopenedRecords = new PosTicketRecordsDatabaseService(Path.Combine(pos.Folder, "records"));
        reopenedRecords.InitializeSqlite("mobile-db-password");
        Assert.Equal(18, reopened.Connection.Table<Migration>().Count());
        Assert.Equal(1, reopenedRecords.Connection.Table<Migration>().Count());
        // Migrate on an already migrated database applies nothing, and reopening still leaves
        // exactly one User row in Reimport.
        Assert.Empty(reopened.Migrate().AppliedMigration);
        Assert.Equal(1, reopened.Connection.Table<Lantetec.Domain.Models.Reimport>().Count(r => r.Type == Alvono.Base.Enum.FenritixExportRecordType.User));
        reopened.DeInitializeSqlite();
        reopenedRecords.DeInitializeSqlite();
    }

    [Fact]
    public void ItemIsFoundByBarcodeForItsLocationAndOnlyBetweenItsDates()
    {
        using var pos = new Pos();
        pos.Get<IVatGroupRepository>().Add(new VatGroup { VatGroupId = 1, Number = "H" });
        pos.Get<IRepository<VatRate>>().Add(new VatRate { VatGroupId = 1, Percentage = 21m, StartDate = DateTime.Today.AddYears(-1) });
        var items = pos.Get<IItemRepository>();
        // The prices test the lookup rules: barcode 871 has a price for location 1 valid from
        // yesterday to tomorrow plus an unrestricted one, 872 starts in two days, and 873 ended
        // yesterday.
        items.Add(new Item
        {
            ItemId = 10, Number = "10", Name = "Cola", VatGroupId = 1, Status = VeltaZa.Common.Models.VeltaZa.Enums.ItemStatus.Searchable,
            ItemPrices =
            [
                new ItemPrice { ItemId = 10, Barcode = "871", Price = 2.50m, LocationId = 1, StartDate = DateTime.Today.AddDays(-1), EndDate = DateTime.Today.AddDays(1) },
                new ItemPrice { ItemId = 10, Barcode = "871", Price = 3.00m },
                new ItemPrice { ItemId = 10, Barcode = "872", Price = 1.00m, StartDate = DateTime.Today.AddDays(2) },
                new ItemPrice { ItemId = 10, Barcode = "873", Price = 1.00m, EndDate = DateTime.Today.AddDays(-1) },
            ]
        });

        // At location 1 the location price of 2.50 wins over the unrestricted 3.00 for the same
        // barcode.
        var (item, price) = items.GetItemByBarcode("871", 1, null, false);
        Assert.Equal("Cola", item.Name);
        Assert.Equal(2.50m, price.Price);
        Assert.Equal(21m, item.ToDomain().VatPerc);
        // At location 2 the location-bound price does not apply, so the unrestricted 3.00 is
        // returned.
        Assert.Equal(3.00m, items.GetItemByBarcode("871", 2, null, false).Item2.Price);
        // A price outside its dates finds nothing: 872 is not yet valid and 873 is no longer
        // valid, so the item comes back null.
        Assert.Null(items.GetItemByBarcode("872", 1, null, false).Item1);
        Assert.Null(items.GetItemByBarcode("873", 1, null, false).Item1);
        pos.Get<IRepository<ItemPrice>>().Add(new ItemPrice { ItemId = 99, Barcode = "874", Price = 1.00m });    // its item not imported (yet)
        // A price whose item is missing from the item table yields no item.
        Assert.Null(items.GetItemByBarcode("874", 1, null, false).Item1);
    }

    [Fact]
    public void AnItemKeepsEachOfItsAddonsThroughAnUpdateAndAResellerEachOfItsBarcodeRanges()
    {
        using var pos = new Pos();
        // Both addons belong to master item 10, and after Update both rows must still be there.
        var cola = new Item { ItemId = 10, Number = "10", Name = "Cola", ItemAddons = [new ItemAddon { MasterItemId = 10, AddonItemId = 11 }, new ItemAddon { MasterItemId = 10, AddonItemId = 12 }] };
        pos.Get<IItemRepository>().Add(cola);
        cola.Name = "Cola zero";
        pos.Get<IItemRepository>().Update(cola);

        var connection = pos.Get<IDatabaseService>().Connection;
        Assert.Equal([11L, 12L], connection.Table<ItemAddon>().ToList().Select(a => a.AddonItemId).Order());
        // Two ranges for the same reseller must both be stored rather than one replacing the
        // other.
        pos.Get<IRepository<ResellerBarcodeRange>>().Add(new ResellerBarcodeRange { ResellerId = 1, BarcodeStart = 1000, BarcodeEnd = 1999 });
        pos.Get<IRepository<ResellerBarcodeRange>>().Add(new ResellerBarcodeRange { ResellerId = 1, BarcodeStart = 5000, BarcodeEnd = 5999 });
        Assert.Equal([1000L, 5000L], connection.Table<ResellerBarcodeRange>().ToList().Select(r => r.BarcodeStart).Order());
    }

    [Fact]
    public void UserLogsInByPinAndAWrongPinIsRefused()
    {
        using var pos = new Pos();
        pos.Get<IUserRepository>().Add(new User { Id = 4, Name = "Anna", PinCode = "1234" });

        // A UserRepository built directly on the database service reads the user written through
        // the registered repository.
        var users = new UserRepository(pos.Get<IDatabaseService>());
        Assert.Equal("Anna", users.Login("1234").Name);
        // A PIN that matches no user returns null.
        Assert.Null(users.Login("4321"));
    }

    [Fact]
    public void OrderIsFoundByTicketGuidWithItsLinesAndKitchenDevices()
    {
        using var pos = new Pos();
        // Add returns the stored device, which is then attached to an order line as its kitchen
        // device.
        var kitchen = pos.Get<IRepository<Device>>().Add(new Device { Id = 7, Name = "Kitchen" });
        var ticketGuid = Guid.NewGuid();
        var orders = pos.Get<IOrderRepository>();
        orders.Add(new Order
        {
            PosTicketGuid = ticketGuid, State = OrderState.OnHold,
            OrderLines = [new OrderLine { Guid = Guid.NewGuid(), Name = "Burger", KitchenDevices = [kitchen] }, new OrderLine { Guid = Guid.NewGuid(), Name = "Cola" }]
        });
        // A second, paid order under another ticket GUID must stay out of both the GUID lookup and
        // the on-hold list.
        orders.Add(new Order { PosTicketGuid = Guid.NewGuid(), State = OrderState.Paid });

        var order = Assert.Single(orders.GetByPosTicketGuid(ticketGuid));
        // Lines come back in the order they were added, each with only its own kitchen devices;
        // the line added without devices gets an empty list.
        Assert.Equal(["Burger", "Cola"], order.OrderLines.Select(l => l.Name));
        Assert.Equal("Kitchen", Assert.Single(order.OrderLines[0].KitchenDevices).Name);
        Assert.Empty(order.OrderLines[1].KitchenDevices);
        // Only the on-hold order is listed, and it is the same order that was found by its ticket
        // GUID.
        Assert.Equal(order.OrderId, Assert.Single(orders.GetAllOnHold()).OrderId);

        // a line for two kitchen screens keeps both, also when its order is updated
        var bar = pos.Get<IRepository<Device>>().Add(new Device { Id = 8, Name = "Bar" });
        var sharedGuid = Guid.NewGuid();
        orders.Add(new Order { PosTicketGuid = sharedGuid, State = OrderState.Paid, OrderLines = [new OrderLine { Guid = Guid.NewGuid(), Name = "Fries", KitchenDevices = [kitchen, bar] }] });
        // The order is read back and updated unchanged, and its single line must still list both
        // devices in the order given.
        orders.Update(Assert.Single(orders.GetByPosTicketGuid(sharedGuid)));
        Assert.Equal(["Kitchen", "Bar"], Assert.Single(orders.GetByPosTicketGuid(sharedGuid)).OrderLines.Single().KitchenDevices.Select(d => d.Name));
    }

    [Fact]
    public void PosTicketRecordIsFoundByNumberGuidAndDateAndKeepsParkedOrdersInStep()
    {
        using var pos = new Pos();
        var records = pos.Get<IPosTicketRecordRepository>();
        // A sale and a sign-on share ticket number 42, so the refund lookup by number must return
        // the sale alone.
        var sale = Ticket(TicketTypeEnum.Sale, 42);
        records.AddPosTicket(sale, Guid.Empty);
        records.AddPosTicket(Ticket(TicketTypeEnum.SignOn, 42), Guid.Empty);

        Assert.Equal(sale.Guid, Assert.Single(records.GetAllForRefund(42)).Guid);
        Assert.Equal(42, records.GetByGuid(sale.Guid).TicketNumber);
        // The stored serialized ticket deserializes to a PosTicket with the same GUID.
        Assert.Equal(sale.Guid, records.GetByGuid(sale.Guid).SerializedPosTicket.Deserialize<PosTicket>().Guid);
        // Both tickets are dated today, and the previous day returns none.
        Assert.Equal(2, records.GetByDate(DateTime.Today).Count());
        Assert.Empty(records.GetByDate(DateTime.Today.AddDays(-1)));
        Assert.Equal(sale.Guid, records.GetLastSale().Guid);

        var parked = pos.Get<IParkedOrderRepository>();
        // Storing an unfinished ItemEdit ticket that holds a sale makes the repository keep a
        // parked order under that ticket's GUID.
        var open = Ticket(TicketTypeEnum.ItemEdit, 43, finished: false);
        var openSale = new Sale(43, 5, "Anna", 1, 2, 3, 20, 55) { Remark = "window", TabInfo2 = "Table 5" };
        openSale.SaleLines.Add(new SaleLine { ProductTitle = "Soup", Price = 4m, Qty = 2 });
        open.Objects.Add(new PosTicketSale { Sale = openSale });
        records.AddPosTicket(open, Guid.Empty);
        var order = parked.Get(open.Guid);
        // The parked order takes the sale's remark, TabInfo2 as its table name, the first line's
        // title and the sum of price times quantity: 4 x 2 = 8.
        Assert.Equal(("window", "Table 5", "Soup", 8m), (order.Remark, order.TableName, order.FirstItemName, order.Amount));

        openSale.SaleLines.Add(new SaleLine { ProductTitle = "Bread", Price = 1m, Qty = 1 });
        // Storing the same ticket again after adding bread at 1 x 1 updates the one parked order
        // to 8 + 1 = 9 instead of adding a second.
        records.AddPosTicket(open, Guid.Empty);
        Assert.Equal(9m, Assert.Single(parked.GetAll()).Amount);

        var taken = Ticket(TicketTypeEnum.ParkedSale, 43);
        taken.Guid = open.Guid;
        // A ParkedSale ticket that carries the open ticket's GUID removes its parked order.
        records.AddPosTicket(taken, Guid.Empty);
        Assert.Null(parked.Get(open.Guid));
    }

    [Fact]
    public async Task SaleIsStoredThenRefundedWithAReservationForRefundAndItsRelease()
    {
        using var pos = new Pos();
        var service = pos.Get<ITransactionStorageService>();
        var sale = Ticket(TicketTypeEnum.Sale, 50);
        sale.Objects.Add(new PosTicketItemSale { ItemSaleId = 1, Description = "Cola", Qty = 1, Price = 2.5m });
        // The sale is stored from device 3, which later takes the first refund reservation.
        await service.Store(Pos.CompanyId, 3, sale.Serialize());
        var stored = await service.GetTransactionByGuid(Pos.CompanyId, sale.Guid);
        // Before the sale is marked exported, the refund lookup returns nothing, so the flag is
        // set and saved through ITransactionStorage first.
        Assert.Empty(await service.GetTransactionsForRefund(Pos.CompanyId, stored.TransactionIdentifier));
        stored.IsExported = true; // as the back-office upload (TransactionStorageProcessorService) marks it
        await pos.Get<ITransactionStorage>().Update([stored], Pos.CompanyId);

        // Device 3 takes the reservation; device 4 then gets AlreadyReserved, cannot release a
        // lock it does not hold, and can reserve only after device 3 releases.
        var reserved = await service.ReservePosTickerForRefund(Pos.CompanyId, 3, sale.Guid);
        Assert.Equal((PosTicketReservationEnum.Reserved, sale.Guid), (reserved.Status, reserved.PosTicket.Guid));
        Assert.Equal(PosTicketReservationEnum.AlreadyReserved, (await service.ReservePosTickerForRefund(Pos.CompanyId, 4, sale.Guid)).Status);
        Assert.False(await service.ReleasePosTicketRefundLock(Pos.CompanyId, 4, sale.Guid));
        Assert.True(await service.ReleasePosTicketRefundLock(Pos.CompanyId, 3, sale.Guid));
        Assert.Equal(PosTicketReservationEnum.Reserved, (await service.ReservePosTickerForRefund(Pos.CompanyId, 4, sale.Guid)).Status);
        // An unknown GUID gives the NotFound status.
        Assert.Equal(PosTicketReservationEnum.NotFound, (await service.ReservePosTickerForRefund(Pos.CompanyId, 4, Guid.NewGuid())).Status);
        // Now that the sale is exported, the lookup by its transaction identifier returns it
        // together with its item object.
        var lookup = Assert.Single(await service.GetTransactionsForRefund(Pos.CompanyId, stored.TransactionIdentifier));
        Assert.Equal((sale.Guid, "Cola"), (lookup.Guid, Assert.Single(lookup.GetObjectsOfType<PosTicketItemSale>()).Description));

        // The refund comes from device 4, which now holds the reservation, and points at the sale
        // by GUID.
        var refund = Ticket(TicketTypeEnum.Refund, 51, deviceId: 4);
        refund.Objects.Add(new PosTicketRefundInfo { Guid = sale.Guid, TicketNumber = 50 });
        await service.Store(Pos.CompanyId, 4, refund.Serialize());

        // Storing the refund marks the parent as refunded, clears its refunding device, and links
        // the refund to it through ParentTransactionGuid.
        var parent = await service.GetTransactionByGuid(Pos.CompanyId, sale.Guid);
        Assert.True(parent.IsRefunded);
        Assert.Null(parent.RefundingOnDevice);
        Assert.Equal(sale.Guid, (await service.GetTransactionByGuid(Pos.CompanyId, refund.Guid)).ParentTransactionGuid);
        // The day's transactions come back with the sale first and the refund after it.
        Assert.Equal([sale.Guid, refund.Guid], (await service.GetTransactions(Pos.CompanyId, DateTime.UtcNow)).Select(t => t.Guid));
        // After the refund, the lookup still gives one entry, but it has no objects left in it.
        Assert.Empty(Assert.Single(await service.GetTransactionsForRefund(Pos.CompanyId, stored.TransactionIdentifier)).Objects);

        var again = Ticket(TicketTypeEnum.Refund, 52, deviceId: 4);
        again.Objects.Add(new PosTicketRefundInfo { Guid = sale.Guid });
        // A second refund of the same sale is refused with TicketStorageException.
        await Assert.ThrowsAsync<TicketStorageException>(() => service.Store(Pos.CompanyId, 4, again.Serialize()));
    }

    [Fact]
    public async Task ProcessorKeepsItsLastProcessedKeyAndGoesOnFromIt()
    {
        using var pos = new Pos();
        var service = pos.Get<ITransactionStorageService>();
        var first = Ticket(TicketTypeEnum.Sale, 60);
        var second = Ticket(TicketTypeEnum.Sale, 61);
        await service.Store(Pos.CompanyId, 3, first.Serialize());
        await service.Store(Pos.CompanyId, 3, second.Serialize());

        // The run under the key Upload must hand over both sales in order, and the state storage
        // must then hold the Id of the second as LastProcessedKey.
        var upload = new Upload(pos);
        await upload.Process();
        Assert.Equal([first.Guid, second.Guid], upload.Processed);
        var state = await pos.Get<ITransactionProcessorStateStorage>().Get("Upload", Pos.CompanyId);
        Assert.Equal((await service.GetTransactionByGuid(Pos.CompanyId, second.Guid)).Id, state.LastProcessedKey);

        var third = Ticket(TicketTypeEnum.Sale, 62);
        await service.Store(Pos.CompanyId, 3, third.Serialize());
        // A new instance with an empty list gets only the third sale, so the resume point comes
        // from the stored state and not from the instance.
        var next = new Upload(pos);
        await next.Process();
        Assert.Equal([third.Guid], next.Processed);
    }

    /// <summary>A processor of stored transactions, as the back-office upload is one.</summary>
    class Upload(Pos pos) : TransactionProcessService(pos.Get<ITransactionProcessorStateStorage>(), pos.Get<ITransactionStorage>())
    {
        /// <summary>
        /// Collects the GUID of each transaction handed to the callback, in the order they arrive.
        /// </summary>
        public readonly List<Guid> Processed = [];
        /// <summary>
        /// TryExecute is given the name under which the processor's state is kept, the company, and
        /// the callback for each transaction.
        /// </summary>
        public override Task Process() => TryExecute("Upload", Pos.CompanyId, t => Processed.Add(t.Guid));
    }
}
