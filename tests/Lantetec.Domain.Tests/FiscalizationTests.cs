/*
 * Runs tickets through the FiscalInitialization and Fiscalization actions of an
 * ActionHandlerManager against local servers for Fiskaly, the eKasa wrapper and a Srv4Pos control
 * unit. Each test builds PosTickets with the Ticket helper, fiscalizes them through the manager
 * and then reads the fiscal object that the handler added to each ticket. The Fiskaly and Srv4Pos
 * tests then stop their server and register an extra handler through RegisterEarlierHandler, so
 * that a failed fiscalization must make the manager call that handler's undo. Services that are
 * passed in but not asserted on come from Nothing, a DispatchProxy over Till.Nothing.
 */
using System.Reflection;
using Alvono.Base.Base.Enums;
using Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PrintObjects;
using Alvono.SaleEngine.Services;
using Alvono.Forms.ActionHandlers;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleModel;
using Fiskaly;
using Lantetec.Domain.ActionHandlers;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models.Sync;
using Lantetec.Domain.Services;
using Lantetec.Domain.Services.Fiskaly;
using Newtonsoft.Json;
using PC3000Ekasa;
using Srv4Pos;
using static Alvono.Forms.ActionHandlers.ActionHandleAggregatedResult;

namespace Lantetec.Domain.Tests;

/// <summary>A paid sale, a refund (and a copy, a cash deposit) fiscalized after payment on the ActionHandlerManager, against the stand-in of each fiscal server.</summary>
public class FiscalizationTests
{
    /// <summary>
    /// DispatchProxy.Create makes an object that implements interface T and routes every call to
    /// Till.Nothing's Invoke.
    /// </summary>
    static T Nothing<T>() where T : class => DispatchProxy.Create<T, Till.Nothing>();

    /// <summary>The till's ticket of a finished sale of 2 x 2.50 paid in cash; a refund takes one back.</summary>
    static PosTicket Ticket(bool refund = false, int ticketNumber = 7, decimal vat = 20m)
    {
        // Two colas at 2.50 make 5.00 paid in cash; a refund has quantity -1, pays back -2.50, and
        // its Refund points at ticket 6 of device 3.
        var sale = new Sale(ticketNumber, 5, "Anna", 1, 1, 3, 20, 55) { IsFinished = true };
        sale.SaleLines.Add(new SaleLine { ProductTitle = "Cola", Price = 2.50m, Qty = refund ? -1 : 2, VatPerc = vat, Refunded = refund, Attributes = { ["FiscalIdentifier"] = "O-SALE-UID" } });
        sale.Payments.Add(new Payment { Amount = refund ? -2.50m : 5m, PaymentType = PaymentType.Cash() });
        if (refund)
        {
            sale.Refund = new Refund { TicketNumber = 6, DeviceNumber = 3, LocationNumber = 20 };
        }
        // SaleConverter turns the sale into the PosTicket the handlers take, and the device info
        // is added to it afterwards.
        var ticket = SaleConverter.ConvertSaleToPosTicket(sale, 1);
        ticket.Objects.Add(new PosTicketDeviceInfo { DeviceId = 3, DeviceNumber = 3 });
        return ticket;
    }

    /// <summary>A handler that runs before the fiscal one and notes when the manager undoes it.</summary>
    static List<string> RegisterEarlierHandler(ActionHandlerManager manager, ActionHandlerEnum action)
    {
        var undone = new List<string>();
        // The handler is registered with a do delegate and an undo delegate; the undo appends to
        // the returned list, so a test can check that it ran once.
        manager.Register(action, _ => Task.FromResult(ActionHandleResult.Success()), _ => { undone.Add("undone"); return Task.FromResult(ActionHandleResult.Success()); });
        return undone;
    }

    [Fact]
    public async Task FiskalySetsUpTheTssAtActivationAndSignsASaleAndARefundThatTheReceiptPrints()
    {
        var cloud = await FiskalyServer.Start(0, "key", "secret");
        // The global state is a DispatchProxy over Till.GlobalStateValues and holds the device
        // guid and id that the Fiskaly handlers receive.
        var globalState = DispatchProxy.Create<IGlobalState, Till.GlobalStateValues>();
        (globalState.DeviceGuid, globalState.DeviceId) = ("device-guid", 3);
        var fiskaly = new FiskalyService(Nothing<ISecureStorage>(), Nothing<ILogService>(), Nothing<IFiskalyV1Client>(), Nothing<IPlatformFeatures>());
        var manager = new ActionHandlerManager(Nothing<ILogService>());
        manager.Register(new FiskalyRegistrationActionHandler(globalState, fiskaly));
        manager.Register(new FiskalyFiscalizationActionHandler(globalState, fiskaly));
        var configuration = JsonConvert.SerializeObject(new { url = cloud.Url, apiKey = "key", apiSecret = "secret" });

        // FiscalInitialization takes the cloud URL and credentials as the
        // FiscalizationConfiguration of a device registration result.
        Assert.Equal(ResultType.Success, (await manager.Handle(ActionHandlerEnum.FiscalInitialization, new RegisterDeviceResult { FiscalizationConfiguration = configuration })).Result);
        var sale = Ticket(vat: 19m);
        var refund = Ticket(refund: true, vat: 19m);
        Assert.Equal(ResultType.Success, (await manager.Handle(ActionHandlerEnum.Fiscalization, sale)).Result);
        Assert.Equal(ResultType.Success, (await manager.Handle(ActionHandlerEnum.Fiscalization, refund)).Result);

        var signed = sale.GetFirstOfType<PosTicketFiscalization>();
        Assert.Equal(("1", "2"), (signed.FiscalizationId, signed.FiscalProperties["tseSignaturCounter"])); // started and finished: two signatures
        Assert.Contains("RECEIPT^5.00_0.00_0.00_0.00_0.00^5.00:Bar:EUR;1;2;", signed.FiscalProperties["qrCodeData"]);
        // Signature counters carry on across tickets: the sale took 1 and 2, so the refund, as the
        // second transaction, ends at 4.
        Assert.Equal(("2", "4"), (refund.GetFirstOfType<PosTicketFiscalization>().FiscalizationId, refund.GetFirstOfType<PosTicketFiscalization>().FiscalProperties["tseSignaturCounter"]));
        // The signed sale's print lines are read as pairs of left and right text; the signature
        // prints as a left text with no right part.
        var printed = new FiscalizationPrint(signed).GetPrintLines(null).OfType<PrintLineText>().Select(l => (l.Left?.Text, l.Right?.Text)).ToList();
        Assert.Contains(("TSE-Signaturcount", "2"), printed);
        Assert.Contains((signed.FiscalProperties["tseSignatur"], null), printed);

        await cloud.DisposeAsync(); // the cloud does not answer: the sale is not fiscalized and what ran before is undone
        var undone = RegisterEarlierHandler(manager, ActionHandlerEnum.Fiscalization);
        var unsigned = Ticket(ticketNumber: 8);
        // With the cloud gone, the action fails, the ticket is flagged FiscalizationFailed, and
        // the earlier handler's undo runs once.
        Assert.Equal(ResultType.Failed, (await manager.Handle(ActionHandlerEnum.Fiscalization, unsigned)).Result);
        Assert.True(unsigned.FiscalizationFailed);
        Assert.Equal(["undone"], undone);
    }

    [Fact]
    public async Task EkasaRegistersASaleARefundAndACashDepositAndPrintsTheDepositRemark()
    {
        EkasaServer ekasa;
        try
        {
            ekasa = await EkasaServer.Start(); // the wrapper's own address, localhost:13083
        }
        catch (IOException e)
        {
            Assert.Fail("cannot listen on 127.0.0.1:13083, the eKasa service's address: " + e.Message);
            // The return after Assert.Fail leaves ekasa definitely assigned on the path that
            // carries on.
            return;
        }
        // The server is disposed when the test ends, whichever assertion fails.
        await using var _ = ekasa;
        var wrapper = new PC3000FiscalWrapperService(Nothing<ILogService>());
        Assert.False(wrapper.Init("device-guid", "3", true)); // no merchant until the authorization data is uploaded
        var identity = "<IdentityData><Dic>2020123456</Dic><Ico>12345678</Ico><CorporateBodyFullName>Lantetec s.r.o.</CorporateBodyFullName><CashRegisterCode>88812345678900001</CashRegisterCode></IdentityData>";
        // The identity data supplies the DIC and the cash register code that later appear on each
        // registered ticket.
        Assert.True((await wrapper.SetAuthorizationDataAsync(identity, "<AuthData/>", "secret")).Success);
        Assert.True(wrapper.Init("device-guid", "3", true));
        // the till hands a paid ticket to the eKasa wrapper on Fiscalization and keeps its SK fiscalization (that step lives in the app, not in this repository)
        var manager = new ActionHandlerManager(Nothing<ILogService>());
        // Casts the action data to PosTicket, sends it to the wrapper, attaches the response's
        // fiscal object and maps the response's success to the handler result.
        manager.Register(ActionHandlerEnum.Fiscalization, data =>
        {
            var response = wrapper.SendReceipt((PosTicket)data);
            ((PosTicket)data).Objects.Add(response.FiscalObject);
            return Task.FromResult(response.Success ? ActionHandleResult.Success() : ActionHandleResult.Failed(response.ErrorMessage));
        });

        var sale = Ticket();
        var refund = Ticket(refund: true);
        // A balance deposit of 100 with a remark goes through the same Fiscalization action as the
        // sale and the refund.
        var deposit = new PosTicket(Alvono.Base.PosTicket.Enums.TicketTypeEnum.BalanceDeposit, 9, 1, 5, "Anna", 1, 1, 3, 20, 55);
        deposit.Objects.Add(new PosTicketBalanceDeposit { Value = 100m, Remark = "Float for the day" });
        foreach (var ticket in new[] { sale, refund, deposit })
        {
            Assert.Equal(ResultType.Success, (await manager.Handle(ActionHandlerEnum.Fiscalization, ticket)).Result);
        }

        var (registered, refunded) = (sale.GetFirstOfType<PosTicketSKFiscalization>(), refund.GetFirstOfType<PosTicketSKFiscalization>());
        // The wrapper numbers its documents in the order they are sent: the sale gets 1 and the
        // refund 2.
        Assert.Equal((1, 2), (registered.EkasaTicketNumber, refunded.EkasaTicketNumber));
        Assert.StartsWith("O-", registered.UID);
        Assert.Equal(("2020123456", "88812345678900001"), (registered.DIC, registered.CashRegisterCode));
        // Sale and refund get different OKP codes, and the deposit gets a PKP.
        Assert.NotEqual(registered.OKP, refunded.OKP);
        Assert.NotNull(deposit.GetFirstOfType<PosTicketSKFiscalization>().PKP);
        // Of the three tickets, only the deposit's remark is printed.
        Assert.Equal(["Float for the day"], ekasa.Printed);
        Assert.True(await wrapper.ReprintLastTicket());
        Assert.Contains("VK 3", ekasa.Printed[1]); // the last document again: the deposit (vklad), number 3
    }

    [Fact]
    public async Task Srv4PosRegistersASaleItsCopyAndAReturnWithTheControlCodeOnTheTicket()
    {
        var unit = await Srv4PosServer.Start(0, "key", "5560001234");
        var srv4Pos = new Srv4PosFiscalService(Nothing<ILogService>());
        // The country code SE is set on the global state that the fiscalization handler receives.
        var globalState = DispatchProxy.Create<IGlobalState, Till.GlobalStateValues>();
        globalState.CountryISOCode = "SE";
        var manager = new ActionHandlerManager(Nothing<ILogService>());
        // The register handler is built from the manager, the fiscalization handler and a
        // LimitReprintTo1ActionHandler.
        manager.Register(new Srv4PosRegisterActionHandler(manager, new Srv4PosFiscalizationActionHandler(srv4Pos, globalState, Nothing<ILocalizer>(), Nothing<ILogService>()),
            new LimitReprintTo1ActionHandler(Nothing<Repositories.IPosTicketRecordRepository>()), srv4Pos));
        var configuration = JsonConvert.SerializeObject(new { url = unit.Url, apiKey = "key", cashRegisterId = "KASSA-1", fiscalAddress = "Storgatan 1, Stockholm" });
        // Initialization uses the ServerCall fiscalization type with the unit's URL, key, cash
        // register id and address.
        Assert.Equal(ResultType.Success, (await manager.Handle(ActionHandlerEnum.FiscalInitialization,
            new RegisterDeviceResult { FiscalizationType = Alvono.Base.Common.Enums.FiscalizationType.ServerCall, FiscalizationConfiguration = configuration })).Result);

        var sale = Ticket();
        // The copy is built with ticket number 0 and carries a PosTicketPrintCopy of the sale, yet
        // the journal below lists it under the sale's number 7.
        var copy = Ticket(ticketNumber: 0);
        copy.Objects.Add(new PosTicketPrintCopy(sale));
        var refund = Ticket(refund: true, ticketNumber: 8);
        foreach (var ticket in new[] { sale, copy, refund })
        {
            Assert.Equal(ResultType.Success, (await manager.Handle(ActionHandlerEnum.Fiscalization, ticket)).Result);
        }

        var journal = unit.Journal("KASSA-1");
        // The journal holds the sale, the copy and the refund in that order, each with its type
        // code and ticket number.
        Assert.Equal(new[] { (1, 7), (2, 7), (3, 8) }, journal.Select(r => ((int)r["type"], (int)r["ticketNumber"])));
        // The sale's signed data shows the total of 5.00, and the return's signed data shows 2.50.
        Assert.Contains(";normal;5.00;20.0:0.84;", (string)journal[0]["signed"]);
        Assert.Contains(";retur;2.50;20.0:0.42;", (string)journal[2]["signed"]);
        var fiscalized = new[] { sale, copy, refund }.Select(t => t.GetFirstOfType<PosTicketFiscalization>()).ToList();
        // Each ticket's FiscalizationId with its dashes removed must equal the control code of the
        // matching journal entry, in order.
        Assert.Equal(journal.Select(r => (string)r["controlCode"]), fiscalized.Select(f => f.FiscalizationId.Replace("-", "")));
        // The refund, as the third journal entry, carries journal id 3 together with the register
        // id, the unit's serial number and the organization number.
        Assert.Equal(("3", "KASSA-1", unit.SerialNumber, "5560001234"), (fiscalized[2].FiscalProperties["FiscalJournalId"],
            fiscalized[2].FiscalProperties["CashRegisterId"], fiscalized[2].FiscalProperties["ControlUnit"], fiscalized[2].FiscalProperties["OrganizationNumber"]));

        await unit.DisposeAsync(); // the control unit does not answer: the handler fails and what ran before is undone
        var undone = RegisterEarlierHandler(manager, ActionHandlerEnum.Fiscalization);
        var unregistered = Ticket(ticketNumber: 9);
        Assert.Equal(ResultType.Failed, (await manager.Handle(ActionHandlerEnum.Fiscalization, unregistered)).Result);
        // A failed registration leaves no fiscalization object on the ticket, and the earlier
        // handler's undo runs once.
        Assert.Null(unregistered.GetFirstOfType<PosTicketFiscalization>());
        Assert.Equal(["undone"], undone);
    }
}
