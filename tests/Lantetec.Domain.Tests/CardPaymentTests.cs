/*
 * Pays a sale through PaymentService.PayAndValidate with each EFT provider, against a local
 * terminal or server started by each test. Pay builds a fresh Pos and a global-state proxy with a
 * single EFT provider. It registers a UWPPinPadFactory in DependencyService, which PaymentService
 * then uses to get the pin pad. The payment runs in one of two ways. With ConfirmingDialogs it
 * runs directly and the output is the last log line. Otherwise it runs on the text host through
 * Pos.Run, with the scripted input answering the dialogs. Each test checks the result, the
 * recorded Payment, its receipt lines and the sale's total paid.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Adyen.StandIn;
using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;
using Alvono.Base.PrintObjects;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleModel;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Lantetec.Domain.Services;
using Lantetec.Domain.Services.PinPadServices.Six;
using Lantetec.Domain.Services.SaleServices;
using Lantetec.Domain.Utils;
using SIX.TimApi.StandIn;
using Xamarin.Forms;

namespace Lantetec.Domain.Tests;

/// <summary>Card payments through PaymentService.PayAndValidate with the pin pad that the factory hands out for the device's
/// EFT provider, against the stand-in of each terminal.</summary>
public class CardPaymentTests
{
    /// <summary>
    /// Runs once, before any test in the class, so every device log goes to one file in the temp
    /// folder.
    /// </summary>
    static CardPaymentTests() => PosDevice.LogFilename = Path.Combine(Path.GetTempPath(), "Devices.log");

    /// <summary>
    /// Payment uses Single, so it throws unless the sale holds exactly one payment.
    /// </summary>
    record Paid(bool Success, Sale Sale, string Output)
    {
        public Payment Payment => Sale.Payments.Single();
        /// <summary>
        /// Takes each text line's left part, or its center when there is no left part, and joins
        /// them with "\n"; this is the form the receipt Contains checks are written in.
        /// </summary>
        public string Receipt => string.Join("\n", Payment.EftPrintLines.OfType<PrintLineText>().Select(l => (l.Left ?? l.Center)?.Text));
    }

    /// <summary>Pays the whole of a sale of one line by card, on the text host that answers the dialogs with the input.</summary>
    static Paid Pay(EftProviderType provider, string config, decimal amount, params string[] input) => Pay(provider, config, amount, null, input);

    /// <summary>Dialogs without a screen: progress runs its work, every question is answered yes.</summary>
    public class ConfirmingDialogs : DispatchProxy
    {
        /// <summary>
        /// WithProgress runs the function it is given and returns its task, Confirm answers true,
        /// and any other member returns the default that Till.Nothing.Default gives for its return
        /// type.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) =>
            method.Name == nameof(IDialogService.WithProgress) ? ((Func<Task>)args[0])()
            : method.Name == nameof(IDialogService.Confirm) ? Task.FromResult(true) : Till.Nothing.Default(method.ReturnType);
    }

    /// <summary>
    /// With dialogs left null, the dialogs come from the Pos container.
    /// </summary>
    static Paid Pay(EftProviderType provider, string config, decimal amount, IDialogService dialogs, params string[] input)
    {
        using var pos = new Pos();
        // The proxy keeps the values set below, where the global state of the GallaVel Pos setup
        // keeps none.
        var state = DispatchProxy.Create<IGlobalState, Till.GlobalStateValues>();
        state.EftProviders = [new DeviceEftProvider { Name = "Card", ProviderType = provider }];
        state.LoggedUser = new User { Id = 7 };
        state.DeviceId = 3;
        state.CountryISOCode = "nl-NL";
        var factory = new Alvono.Forms.UWP.UWPPinPadFactory(); // 003's, which the kiosk's head registers
        dialogs ??= pos.Get<IDialogService>();
        factory.Init(pos.Get<ILogService>(), state, dialogs, pos.Get<ILocalizer>());
        // DependencyService is global, so each Pay call replaces the factory that the previous
        // call registered.
        DependencyService.RegisterSingleton<IPinPadFactory>(factory);
        var payments = new PaymentService(pos.Get<ILocalizer>(), dialogs, pos.Get<ILogService>(), null, pos.Get<IRepository<Currency>>(), state, null, null, null);
        var sale = new Sale(0, 5, "Anna", 1, 1, 3, 20, 55);
        // One line with quantity 1 makes the sale total equal to amount; a negative amount makes
        // the payment a refund or credit, as the later receipts show.
        sale.SaleLines.Add(new SaleLine { ProductTitle = "Soup", Price = amount, Qty = 1 });
        var card = new PaymentType { Id = 2, Name = "Card", PaymentTypeCategory = PaymentTypeCategory.Eft, EftConfiguration = config };
        var success = false;
        // The same sale total is passed as both amounts; success is set inside the lambda and read
        // only after pay has finished.
        Func<Task> pay = async () => success = (await payments.PayAndValidate(sale, card, [card], sale.TotalAmount, sale.TotalAmount)).Success;
        // Without a text host, the task is blocked on with .Result and the output is the last line
        // of pos.Log; otherwise Pos.Run drives the scripted input.
        var output = dialogs is ConfirmingDialogs ? pay().ContinueWith(_ => pos.Log.Last()).Result : pos.Run(pay, input);
        return new Paid(success, sale, output);
    }

    /// <summary>
    /// Binds to port 0 and releases it at once, returning a loopback port that is free at that
    /// moment.
    /// </summary>
    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// The terminal is reached on its own port, and POSIPPort is the port where the till listens
    /// for the terminal's calls back.
    /// </summary>
    static string CcvConfig(CcvTerminal.CcvTerminal terminal, int posPort) =>
        $"CCVEngineIPAddress=127.0.0.1;CCVEngineIPPort={terminal.Port};POSIPAddress=127.0.0.1;POSIPPort={posPort};CCVWSID=POS3";

    [Fact]
    public void CcvTerminalApprovesThePaymentAndTheRefundWithTheirReceiptsAndCardCircuit()
    {
        var posPort = FreePort();
        // The terminal is given the till's port so it knows where to connect back.
        using var terminal = new CcvTerminal.CcvTerminal(posPort);
        var paid = Pay(EftProviderType.CCV, CcvConfig(terminal, posPort), 12.34m);
        Assert.True(paid.Success, paid.Output);
        Assert.True(paid.Payment.IsSuccess);
        Assert.Equal("MAESTRO", paid.Payment.CardName);
        Assert.Contains("EUR 12.34", paid.Receipt);
        Assert.Contains("APPROVED", paid.Receipt);
        Assert.Equal(12.34m, paid.Sale.TotalPaid);

        // each till listens on its own port (a device never stops listening)
        var refundPosPort = FreePort();
        using var refundTerminal = new CcvTerminal.CcvTerminal(refundPosPort);
        var refunded = Pay(EftProviderType.CCV, CcvConfig(refundTerminal, refundPosPort), -4.50m);
        Assert.True(refunded.Success, refunded.Output);
        // The refund receipt shows a negative amount, "EUR -4.50".
        Assert.Contains("REFUND\nMAESTRO\nEUR -4.50", refunded.Receipt);
    }

    [Fact]
    public void CcvTerminalDeclinesAnAmountEndingIn99AndAbortsWhenTheCashierCancels()
    {
        var posPort = FreePort();
        using var terminal = new CcvTerminal.CcvTerminal(posPort);
        var declined = Pay(EftProviderType.CCV, CcvConfig(terminal, posPort), 5.99m);
        Assert.False(declined.Success);
        Assert.False(declined.Payment.IsSuccess);
        Assert.Equal("Transaction failed!Failure", declined.Payment.Remark);
        Assert.Equal(0m, declined.Sale.TotalPaid);

        var cancelPosPort = FreePort();
        // A 30-second card wait keeps the terminal busy long enough for the scripted "tap Cancel"
        // to come first.
        using var cancelTerminal = new CcvTerminal.CcvTerminal(cancelPosPort) { CardWait = TimeSpan.FromSeconds(30) };
        var cancelled = Pay(EftProviderType.CCV, CcvConfig(cancelTerminal, cancelPosPort), 8.00m, "tap Cancel");
        Assert.False(cancelled.Success, cancelled.Output);
        Assert.Equal("Transaction failed!Aborted", cancelled.Payment.Remark);
    }

    [Fact]
    public void StandalonePinPadRecordsThePaymentWithItsOwnReceipt()
    {
        var paid = Pay(EftProviderType.IZettleMobile, null, 12.34m);
        Assert.True(paid.Success, paid.Output);
        Assert.Contains("Standalone PINPAD", paid.Receipt);
        Assert.Contains("€ 12,34\n23501468", string.Join("\n", paid.Payment.EftPrintLines.OfType<PrintLineText>().Select(l => l.Right?.Text)));
    }

    /// <summary>
    /// Pipe-separated address, terminal id and port; the terminal id reappears as
    /// Payment.TerminalId.
    /// </summary>
    static string SixConfig(SixTerminal terminal) => $"127.0.0.1|TID42|{terminal.Port}";

    [Fact]
    public void SixTerminalApprovesThePaymentAndTheCreditWithCardDataAndBothReceipts()
    {
        using var terminal = new SixTerminal();
        var paid = Pay(EftProviderType.SixMobile, SixConfig(terminal), 12.34m);
        Assert.True(paid.Success, paid.Output);
        Assert.Equal("MasterCard", paid.Payment.CardName);
        Assert.Equal("TID42", paid.Payment.TerminalId);
        Assert.Contains("CARDHOLDER\nPurchase\nEUR 12.34", paid.Receipt);
        Assert.Contains("MERCHANT", paid.Receipt);

        // Unlike the CCV test, this credit reuses the same terminal as the payment.
        var credited = Pay(EftProviderType.SixMobile, SixConfig(terminal), -4.50m);
        Assert.True(credited.Success, credited.Output);
        Assert.Contains("CARDHOLDER\nCredit\nEUR 4.50", credited.Receipt);
    }

    [Fact]
    public void SixTerminalDeclinesAnAmountEndingIn99AndCancelsWhenTheCashierCancels()
    {
        using var terminal = new SixTerminal();
        var declined = Pay(EftProviderType.SixMobile, SixConfig(terminal), 5.99m);
        Assert.False(declined.Success);
        Assert.Equal("Declined by the card issuer", declined.Payment.Remark);

        // The card wait is lengthened only after the decline, so the cancel has time to arrive.
        terminal.CardWait = TimeSpan.FromSeconds(30);
        var cancelled = Pay(EftProviderType.SixMobile, SixConfig(terminal), 8.00m, "tap Cancel");
        Assert.False(cancelled.Success, cancelled.Output);
        Assert.Equal("Transaction cancelled", cancelled.Payment.Remark);
        Assert.Equal(0m, cancelled.Sale.TotalPaid);
    }

    /// <summary>
    /// The configuration names port 8080 directly; AdyenTerminal is built without any port
    /// argument.
    /// </summary>
    const string AdyenConfig = "V400m-1;127.0.0.1;8080;POS3;Merchant;key-id;key-password;TEST;EUR";

    [Fact]
    public void AdyenTerminalApprovesThePaymentWithCardDataAndTheCustomerReceipt()
    {
        using var terminal = new AdyenTerminal();
        var paid = Pay(EftProviderType.Adyen, AdyenConfig, 12.34m);
        Assert.True(paid.Success, paid.Output);
        Assert.Equal("visa", paid.Payment.CardName);
        Assert.Contains("CARDHOLDER COPY\n PAYMENT\nCard VISA ****1111\nAmount EUR 12.34", paid.Receipt);
        // Only the cardholder copy is recorded, not the merchant copy.
        Assert.DoesNotContain("MERCHANT COPY", paid.Receipt);
    }

    [Fact]
    public void AdyenTerminalDeclinesAnAmountEndingIn99()
    {
        using var terminal = new AdyenTerminal();
        var declined = Pay(EftProviderType.Adyen, AdyenConfig, 5.99m);
        Assert.False(declined.Success);
        Assert.False(declined.Payment.IsSuccess);
        // A declined Adyen payment records no text receipt lines at all.
        Assert.Empty(declined.Payment.EftPrintLines.OfType<PrintLineText>());
    }

    [Fact]
    public async Task PayPlazaApprovesThePaymentThroughItsRelayAndDeclinesAnAmountEndingIn99()
    {
        await using var payPlaza = await PayPlaza.PayPlazaServer.Start(0);
        // The terminal id comes first, four empty fields follow, and the relay URL is last.
        var config = "ECR7||||" + payPlaza.RelayUrl;
        var paid = Pay(EftProviderType.Worldline, config, 4.35m); // 4.35 * 100 is 434.99999... as a double: the terminal is asked for 435 cents
        Assert.True(paid.Success, paid.Output);
        Assert.Equal("V PAY", paid.Payment.CardName);
        Assert.Equal("PP000042", paid.Payment.TerminalId);
        Assert.Contains("PURCHASE\nV PAY 4871 XXXX XXXX 0019\nEUR 4.35", paid.Receipt);
        // The terminal is expected to be woken through the relay exactly once for this payment.
        Assert.Equal(1, payPlaza.WakeUps);

        var declined = Pay(EftProviderType.Worldline, config, 5.99m);
        Assert.False(declined.Success);
        Assert.False(declined.Payment.IsSuccess);
        Assert.Equal(0m, declined.Sale.TotalPaid);
    }

    [Fact]
    public async Task SepayApprovesASignedPaymentDeclinesAnAmountEndingIn99AndCancelsWhenTheCashierCancels()
    {
        // The server gets only the public half of the key (false); the configuration carries the
        // private half (true) for signing.
        using var merchantKey = System.Security.Cryptography.RSA.Create(2048);
        await using var sepay = await Sepay.SepayServer.Start(0, merchantKey.ToXmlString(false));
        var config = $"SID1|ecr@shop.example|{sepay.Url}|{merchantKey.ToXmlString(true)}";
        var paid = Pay(EftProviderType.Sepay, config, 1234.50m);
        Assert.True(paid.Success, paid.Output);
        Assert.True(paid.Payment.IsSuccess);
        Assert.Equal(1234.50m, paid.Sale.TotalPaid);

        var declined = Pay(EftProviderType.Sepay, config, 5.99m);
        Assert.False(declined.Success);
        Assert.Equal("Transaction failed!(Sepay DECLINED)", declined.Payment.Remark);

        sepay.CardWait = TimeSpan.FromSeconds(30);
        // A 30-second card wait lets the scripted cancel arrive before a card is presented.
        var cancelled = Pay(EftProviderType.Sepay, config, 8.00m, "tap Cancel");
        Assert.False(cancelled.Success, cancelled.Output);
        Assert.Equal("Transaction failed!(Sepay canceled)", cancelled.Payment.Remark);

        // a transaction that another session left waiting on the terminal: the cashier confirms cancelling it, then pays
        var left = new Lantetec.Domain.EftDevices.SepayEftDevice();
        left.OpenDevice("Sepay", "Sepay", config);
        // Starts a 3.00 sale directly on a SepayEftDevice and leaves it pending, without running
        // it through PaymentService.
        Assert.Equal(EftDeviceBase.EftResults.Success, left.StartTransaction(EftDeviceBase.EftCommands.Sale, 3.00, 1, 1, "left-behind"));
        Thread.Sleep(300);
        // A short card wait lets the payment after the pending one finish quickly.
        sepay.CardWait = TimeSpan.FromMilliseconds(100);
        // ConfirmingDialogs answers yes when asked to cancel the pending transaction, so the
        // payment goes ahead without a screen.
        var afterPending = Pay(EftProviderType.Sepay, config, 8.00m, DispatchProxy.Create<IDialogService, ConfirmingDialogs>());
        Assert.True(afterPending.Success, afterPending.Output);
        Assert.Equal(8.00m, afterPending.Sale.TotalPaid);

        // A newly generated key does not match the public key the server holds, so the signature
        // does not check out and the payment fails.
        var unsigned = Pay(EftProviderType.Sepay, $"SID1|ecr@shop.example|{sepay.Url}|{System.Security.Cryptography.RSA.Create(2048).ToXmlString(true)}", 8.00m);
        Assert.False(unsigned.Success);
    }
}
