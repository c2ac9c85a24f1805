/*
 * Drives a till against a local back office: device activation by code, a full sync of the seed
 * and a resumed one, per-record failures during import, tag updates and finding an uploaded ticket
 * for a refund. Activate registers the device through ISyncWebApi and, on success, fills the
 * till's global state, which ImportPaged and Export then rely on. Sync hands SyncService to a
 * callback that starts or triggers the scheduled job. It then polls the job's progress events
 * until the job reports its end, returning only that run's events.
 */
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models.Sync;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Services.SaleServices;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Tests;

public class BackOfficeSyncTests
{
    const string Code = "01000003";

    /// <summary>
    /// Checks that the code resolves to the local environment, then registers; a failed result is
    /// returned without filling the global state, so callers can assert on its error message.
    /// </summary>
    internal static async Task<IRegisterDeviceResult> Activate(Till till, string code = Code)
    {
        Assert.Equal("local", new ActivationCode(code).GetEnvironment());
        var result = await till.Get<ISyncWebApi>().RegisterDevice(new RegisterDeviceRequest { Code = code });
        if (result.Success)
        {
            await till.GlobalState.FillGlobalStateAsync(result);
        }
        return result;
    }

    // As the app syncs: SyncService starts (first) or triggers (later) the scheduled sync job; done when the task reports its end.
    internal static async Task<List<SynchronizeProgressEventArgs>> Sync(Till till, Action<SyncService> start)
    {
        // Events from earlier runs stay in this list, so only those after the current count belong
        // to this run.
        var events = till.Get<SynchronizeServiceTask>().GetProgressEvents<SynchronizeProgressEventArgs>();
        var before = events.Count;
        start(till.Get<SyncService>());
        // Polls every 50 ms up to 200 times, about ten seconds, for the task's closing event; on
        // timeout it returns what it has rather than failing.
        for (var i = 0; i < 200 && !events.Skip(before).Any(e => e.Source == nameof(SynchronizeServiceTask)); i++)
        {
            await Task.Delay(50);
        }
        return events.Skip(before).ToList();
    }

    [Fact]
    public async Task ActivationWithASeededCodeRegistersTheDeviceAndKeepsItsToken()
    {
        await using var till = await Till.Start();
        Assert.False((await till.Get<ISyncWebApi>().ImportPaged(new ImportRequest())).Success); // no token yet: refused, and the device's database wiped
        // WebUrl is pointed at the back office address before activation.
        till.GlobalState.WebUrl = till.BackOffice.Url;

        var result = await Activate(till);

        Assert.True(result.Success, result.ErrorMessage);
        // The token must be 32 characters long and be the same one that global state now returns.
        Assert.Equal(32, result.ApiToken.Length);
        Assert.Equal(result.ApiToken, await till.GlobalState.GetApiToken());
        Assert.Equal((3, "Till 1", 1, "Demo Shop", 1, "Main street", "demo-db-password", 4),
            (till.GlobalState.DeviceId, till.GlobalState.DeviceName, till.GlobalState.CompanyId, till.GlobalState.CompanyName,
             till.GlobalState.LocationId, till.GlobalState.LocationName, result.MobileDbPassword, result.DefaultUserId));
        Assert.Equal((true, 1, 2), (till.GlobalState.UseVat, (int)till.GlobalState.EftReceiptMerchantCopyPrintMode, (int)till.GlobalState.OrderNumberPrinting));
        Assert.True(till.GlobalState.IsTagMenuTagAssociationRestricted);
        // With the token in place, the import call that was refused before now succeeds.
        Assert.True((await till.Get<ISyncWebApi>().ImportPaged(new ImportRequest { BatchSize = 1 })).Success);
    }

    [Theory]
    [InlineData("01999999", "is not known")]
    [InlineData(Code, "already used")]
    public async Task AWrongOrUsedCodeIsRefused(string code, string error)
    {
        await using var till = await Till.Start();
        if (code == Code)
        {
            Assert.True((await Activate(till)).Success);
        }

        var result = await Activate(till, code);

        Assert.False(result.Success);
        Assert.Contains(error, result.ErrorMessage);
        // An unknown code must leave no token stored; for a used code the first activation already
        // stored one, so that check is skipped.
        Assert.Null(code == Code ? null : await till.GlobalState.GetApiToken());
    }

    [Fact]
    public async Task AFullSyncImportsTheSeedAndASecondSyncGoesOnFromTheLastRecord()
    {
        await using var till = await Till.Start();
        await Activate(till);
        // The sync job must be scheduled before Sync, which waits for that job's end event.
        till.ScheduleSync();

        var events = await Sync(till, s => s.Sync());

        Assert.DoesNotContain(events, e => e.Status == Enums.SynchronizeStatusEnum.Error);
        // A full sync of the seed ends with the last sync id at 30.
        Assert.Equal(30, till.GlobalState.LastSyncId);
        var (cola, colaPrice) = till.Get<IItemRepository>().GetItemByBarcode("8710000000010", 1, null, false);
        Assert.Equal(("Cola", 2.50m), (cola.Name, colaPrice.Price));
        // With its third argument set to 1, the lookup gives 2.90 for the second barcode.
        Assert.Equal(2.90m, till.Get<IItemRepository>().GetItemByBarcode("8710000000011", 1, 1, false).Item2.Price);
        var anna = till.Get<IUserRepository>().Login("1234");
        Assert.Equal(("Anna", "1,2"), (anna.Name, anna.PosAccessCodes));
        // A user without access codes keeps null.
        Assert.Null(till.Get<IUserRepository>().Login("5678").PosAccessCodes);
        Assert.Equal([21m, 9m], till.Get<IRepository<VatRate>>().GetAll().OrderBy(r => r.Id).Select(r => r.Percentage));
        Assert.Equal(2, till.Get<IRepository<VatGroup>>().GetAll().Count);
        Assert.Equal("Drinks", till.Get<IRepository<ItemGroup>>().Find(1L).Name);
        Assert.Equal(("Soft drinks", "House brand"), (till.Get<IRepository<ItemSubGroup>>().Find(cola.ItemSubGroupId).Name, till.Get<IRepository<ItemBrand>>().Find(1L).Name));
        Assert.Equal(("Favourites", "Stamps", 18), (till.Get<IRepository<ItemTag>>().Find(1L).Name, till.Get<IRepository<CardSchema>>().Find(1).Name, (int)till.Get<IRepository<AgeGroup>>().Find(1).Age));
        Assert.Equal("Main street", till.Get<IRepository<Location>>().Find(1).Name);
        Assert.Equal("EUR", till.Get<IRepository<Currency>>().GetAll().Single().IsoCode);
        Assert.Equal("Standard", till.Get<IRepository<PriceLine>>().GetAll().Single().Description);

        // Resync goes on from the stored id 30 and raises only the task's closing event, and the
        // counts of items and prices stay unchanged, so nothing is imported twice.
        var again = await Sync(till, s => s.Resync());

        Assert.Equal(30, till.GlobalState.LastSyncId);
        Assert.Equal(nameof(SynchronizeServiceTask), Assert.Single(again).Source);
        Assert.Equal(30, again[0].LastImportedId);
        Assert.Equal(3, till.Get<IItemRepository>().GetAll().Count);
        Assert.Equal(4, till.Get<IRepository<ItemPrice>>().GetAll().Count);
    }

    [Fact]
    public void AnUpdatedTagIsRenamedAndAnUpdatedTagMapPointsAtItsNewTag()
    {
        using var pos = new Pos();
        // Wraps one object as a JSON import record of the given record type, in the form the
        // handlers take.
        static List<IImportResultItem> Record(Alvono.Base.Enum.FenritixExportRecordType type, object data) => [new ImportResultItem { BosRecordType = type, BosRecordData = Newtonsoft.Json.JsonConvert.SerializeObject(data) }];
        var (tags, maps) = (pos.Get<FenritixExportHandlers.ItemTagImportHandler>(), pos.Get<FenritixExportHandlers.ItemTagMapImportHandler>());
        tags.HandleInsertOrUpdate(Record(Alvono.Base.Enum.FenritixExportRecordType.ItemTag, new ItemTag { ItemTagId = 1, Name = "Favourites" }), 1, false);
        maps.HandleInsertOrUpdate(Record(Alvono.Base.Enum.FenritixExportRecordType.ItemTagMap, new ItemTagMap { ItemTagMapId = 7, ItemId = 10, ItemTagId = 1 }), 2, false);

        // The same tag id and tag map id sent again must update the single rows in place: the tag
        // is renamed and map 7 moves to tag 2.
        tags.HandleInsertOrUpdate(Record(Alvono.Base.Enum.FenritixExportRecordType.ItemTag, new ItemTag { ItemTagId = 1, Name = "Top picks" }), 3, false);
        maps.HandleInsertOrUpdate(Record(Alvono.Base.Enum.FenritixExportRecordType.ItemTagMap, new ItemTagMap { ItemTagMapId = 7, ItemId = 10, ItemTagId = 2 }), 4, false);

        Assert.Equal("Top picks", Assert.Single(pos.Get<IRepository<ItemTag>>().GetAll()).Name);
        Assert.Equal(2, Assert.Single(pos.Get<IRepository<ItemTagMap>>().GetAll()).ItemTagId);
    }

    [Fact]
    public async Task ARecordThatFailsGoesToFailedImportRecordAndTheOthersAreImported()
    {
        var seed = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        // A temp copy of the seed has one price replaced by the string three, so that item's
        // record fails and the others can still be imported.
        File.WriteAllText(seed, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")).Replace("\"Price\": 3.20", "\"Price\": \"three\""));
        try
        {
            await using var till = await Till.Start(seed);
            await Activate(till);
            till.ScheduleSync();

            var events = await Sync(till, s => s.Sync());

            var failed = Assert.Single(till.Get<IRepository<FailedImportRecord>>().GetAll());
            // The failing record is kept with its type, key 11 and raw data, and the sync reports
            // an Error event for Item.
            Assert.Equal(("Item", 11L), (failed.ItemType, failed.BosRecordKey));
            Assert.Contains("three", failed.BosRecordData);
            Assert.Contains(events, e => e.Status == Enums.SynchronizeStatusEnum.Error && e.Type == typeof(Item));
            Assert.Equal(["Cola", "Tomato soup"], till.Get<IItemRepository>().GetAll().Select(i => i.Name).Order());
            // The other items are imported and the last sync id still reaches 30, so one bad
            // record neither stops the sync nor holds back its position.
            Assert.Equal(30, till.GlobalState.LastSyncId);
        }
        finally
        {
            // The temp seed is deleted even when an assertion fails.
            File.Delete(seed);
        }
    }

    [Fact]
    public async Task AnUploadedTicketIsFoundAgainForItsRefund()
    {
        await using var till = await Till.Start();
        await Activate(till);
        var ticket = new Alvono.Base.PosTicket.Base.PosTicket(Alvono.Base.PosTicket.Enums.TicketTypeEnum.Sale, 7, 1, 4, "Anna", 1, 1, 3, 1, 4) { IsFinished = true };

        Assert.True((await till.Get<ISyncWebApi>().Export(new ExportRequest { PosTicket = ticket })).Success);

        var bos = till.Get<Services.BosApiService>();
        // The back office finds the exported ticket by its identifier, finished and with its
        // number, while an identifier that differs in its last part finds nothing.
        var found = Assert.Single(await bos.GetPosTicketsForRefund("1_1_3_7"));
        Assert.Equal((ticket.Guid, 7, true), (found.Guid, found.TicketNumber, found.IsFinished));
        Assert.Empty(await bos.GetPosTicketsForRefund("1_1_3_8"));
    }
}
