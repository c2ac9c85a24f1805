/*
 * Drives one register through LanvatoApiService against a local LanvatoServer. Activation stores
 * an auth cookie in a file under the folder the storage proxy reports. Reader check, session
 * start, product, order, payment and close then run on the same service instance, whose SessionId
 * and OrderResponse carry state from call to call. Emptying the cookie file makes the next session
 * start fail and the client drop the cookie. LanvatoViewModel, built from the settings saved to
 * disk, then reactivates the register and builds its order URL from the new cookie.
 */
using System.Net;
using System.Reflection;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Services.Lanvato.Api;
using Lantetec.Domain.ViewModels;
using Lanvato;
using RenbeTix.Api.Request;
using ProductSaleRequest = Lanvato.Api.Request.ProductSaleRequest;

namespace Lantetec.Domain.Tests;

/// <summary>A ticket-vending session through LanvatoApiService against the Lanvato stand-in, as LanvatoViewModel starts it.</summary>
public class LanvatoTests
{
    [Fact]
    public async Task ARegisterActivatesSellsAProductInASessionPaysAndClosesAndActivatesAgainOnceItsCookieIsGone()
    {
        await using var lanvato = await LanvatoServer.Start();
        var folder = Directory.CreateTempSubdirectory("lanvato-").FullName;
        // The proxy answers only MyDocumentsPath (see Documents), and With sets that folder before
        // any call, so the service writes its cookie file into this temporary folder.
        var storage = DispatchProxy.Create<IStorageService, Documents>().With(s => ((Documents)(object)s).Path = folder);
        var settings = new ChessOvcSettings { WebUrl = lanvato.WebUrl, RestUrl = lanvato.RestUrl };
        var api = new LanvatoApiService(storage, settings);
        var activation = new ActivateRequest { CashRegisterId = settings.CashRegisterId, MerchantCode = settings.MerchantCode, ReaderSerialNumber = settings.ReaderSerialNumber };

        // Each step below relies on the cookie or session that the step before it left on the
        // service, so the order of the calls matters.
        Assert.False(api.HasCoockieSet());
        Assert.True((await api.ActivateAsync(activation)).Authenticated);
        Assert.NotEmpty(api.GetAuthCookie(settings.WebUrl)); // read back from the cookie file
        Assert.True((await api.ReaderEventAsync()).ReaderConnected);
        Assert.NotNull((await api.StartSessionAsync()).SessionId);
        var product = (await api.GetAllProductsAsync()).First(p => p.Description == "Weekkaart");
        // SessionId is read back from the service after StartSessionAsync set it, so this call
        // must come after the session start.
        await api.AddProductAsync(new ProductSaleRequest { CashRegisterId = settings.CashRegisterId, ReaderSerialNumber = settings.ReaderSerialNumber, SessionId = api.SessionId, RefNumber = product.RefNumber });
        // The order amount 2950 and the payment amount 29.50 in the next assertion are the same
        // price, the first being the second times 100.
        Assert.Equal((2950, "Weekkaart"), ((await api.GetOrderAsync()).Amount, api.OrderResponse.Items.Single().GetDescription()));
        Assert.Equal(29.50m, (await api.StartPaymentAsync()).Amount);
        var paid = await api.SetPaymentResultAsync(new PaymentResult { PaymentSucceeded = true, PaymentType = "PIN", TotalAmount = 29.50m, PaymentReference = "T1" });
        Assert.Equal("PAID", paid.State);
        Assert.True((await api.CloseSessionAsync()).SuccessfullyClosed);

        // the cookie file is gone: the service refuses the session and the client forgets the cookie; the view model
        // (with the settings the till saved) activates the register again and shows the order page with the new cookie
        CookieHelper.WriteCookiesToDisk(Path.Combine(folder, LanvatoApiService._cookieFile), new CookieContainer());
        Assert.Empty(api.GetAuthCookie(settings.WebUrl));
        Assert.Null((await api.StartSessionAsync()).SessionId);
        Assert.False(api.HasCoockieSet());
        // The view model reads the settings that settings.Save writes under c:/usbreader, so the
        // directory has to exist before saving; the file is deleted at the end of the test.
        Directory.CreateDirectory("c:/usbreader");
        settings.Save();
        // The log and dialog services are do-nothing proxies, and the view model gets the same
        // storage proxy, so it reads and writes the same cookie file as api.
        var viewModel = new LanvatoViewModel(null, DispatchProxy.Create<ILogService, Till.Nothing>(), DispatchProxy.Create<IDialogService, Till.Nothing>(), storage);
        await viewModel.InitializeAsync();
        var cookie = api.GetAuthCookie(settings.WebUrl);
        Assert.NotEmpty(cookie);
        // The URL is WebUrl, then #order?deviceId= with the register id, then &auth= with the new
        // cookie; StartsWith leaves room for anything appended after that.
        Assert.StartsWith(settings.WebUrl + "#order?deviceId=" + settings.CashRegisterId + "&auth=" + cookie, viewModel.OrderUrl);
        File.Delete("c:/usbreader/QChessOvcSettings.xml");
        Directory.Delete(folder, true);
    }

    /// <summary>The device's documents folder.</summary>
    public class Documents : DispatchProxy
    {
        public string Path;
        /// <summary>
        /// Only the MyDocumentsPath getter returns a value; every other member returns null.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) => method.Name == "get_MyDocumentsPath" ? Path : null;
    }
}
