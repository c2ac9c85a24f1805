// Stand-in for SEPAY's Wireless ECR SOAP service (SOAP 1.1, namespace https://services.sepay.nl/WECR) as 007's
// SepayEftDevice calls it through its generated client, with the terminal the service drives. Every request is signed by
// the merchant (RSA, SHA-256, PKCS#1 over "type;apiVersion;login;sid;transactionref[;receiptno;amount]") and checked with
// the merchant's public key; a bad signature is refused (status 3). StartTransaction puts the transaction on the terminal
// of the sid (status 0); while another one is in progress there, its status is 11 with that one's reference (it is not
// carried out). GetTransactionStatus answers 15 while
// the customer has not presented a card (CardWait), then 0 (approved) or, for an amount ending in 99 cents, 13 with the
// result DECLINED; CancelTransaction ends a transaction in progress as cancelled (14). State lives in memory.
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Sepay;

public sealed class SepayServer : IAsyncDisposable
{
    static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/", Wecr = "https://services.sepay.nl/WECR";
    readonly WebApplication _app;
    readonly RSA _merchantKey = RSA.Create();
    readonly ConcurrentDictionary<string, Transaction> _transactions = new();

    class Transaction
    {
        public string Sid, Reference, BlockedBy;
        public decimal Amount;
        public DateTime CardPresented;
        public bool Cancelled;
    }

    /// <summary>How long the customer takes to present the card.</summary>
    public TimeSpan CardWait { get; set; } = TimeSpan.FromMilliseconds(100);
    public string Url { get; private set; }

    SepayServer(WebApplication app, string merchantPublicKeyXml)
    {
        _app = app;
        _merchantKey.FromXmlString(merchantPublicKeyXml);
    }

    /// <summary>Starts the service on 127.0.0.1 (port 0: any free port) for the merchant whose public key (RSA XML) is given; Url is its endpoint.</summary>
    public static async Task<SepayServer> Start(int port, string merchantPublicKeyXml)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var server = new SepayServer(builder.Build(), merchantPublicKeyXml);
        server._app.MapPost("/SepayWECR/wecr.asmx", server.Handle);
        await server._app.StartAsync();
        server.Url = server._app.Urls.First() + "/SepayWECR/wecr.asmx";
        return server;
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public ValueTask DisposeAsync() => _app.DisposeAsync();

    async Task<IResult> Handle(HttpRequest request)
    {
        var operation = (await XDocument.LoadAsync(request.Body, LoadOptions.None, default)).Root.Element(Soap + "Body").Elements().First();
        string Field(string name) => (string)operation.Element(Wecr + name) ?? "";
        var reference = Field("transactionref");
        var signed = new List<string> { Field("type"), Field("apiVersion"), Field("login"), Field("sid"), reference };
        var amount = decimal.Parse(Field("amount") is var a && a != "" ? a : "0", CultureInfo.InvariantCulture);
        if (operation.Name.LocalName == "StartTransaction") signed.AddRange([Field("receiptno"), amount.ToString("#,##0.00", CultureInfo.InvariantCulture)]);
        var signatureValid = _merchantKey.VerifyData(Encoding.ASCII.GetBytes(string.Join(";", signed)), Convert.FromBase64String(Field("signature")), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var answer = new XElement(Wecr + (operation.Name.LocalName + "Response"));
        void Status(string status, string message) => answer.Add(new XElement(Wecr + "status", status), new XElement(Wecr + "message", message));
        _transactions.TryGetValue(reference, out var transaction);
        if (!signatureValid)
            Status("3", "Invalid signature");
        else if (operation.Name.LocalName == "StartTransaction")
        {
            var busy = _transactions.Values.FirstOrDefault(t => t.Sid == Field("sid") && t.Reference != reference && State(t).Status is "15");
            _transactions[reference] = new Transaction { Sid = Field("sid"), Reference = reference, Amount = amount, CardPresented = DateTime.UtcNow + CardWait, BlockedBy = busy?.Reference };
            Status("0", "Transaction started");
        }
        else if (transaction == null)
            Status("4", "Unknown transaction");
        else if (operation.Name.LocalName == "CancelTransaction")
        {
            var inProgress = State(transaction).Status == "15";
            transaction.Cancelled |= inProgress;
            Status(inProgress ? "0" : "1", inProgress ? "Cancelled" : "Transaction is no longer in progress");
        }
        else
        {
            var (status, result) = State(transaction);
            Status(status, result);
            answer.Add(new XElement(Wecr + "transactionref", transaction.BlockedBy ?? reference), new XElement(Wecr + "transactionresult", result), new XElement(Wecr + "transactionerror", status == "13" ? "Card declined" : ""));
        }
        var envelope = new XElement(Soap + "Envelope", new XElement(Soap + "Body", answer));
        return Results.Text(envelope.ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8");
    }

    (string Status, string Result) State(Transaction transaction) =>
        transaction.BlockedBy != null ? ("11", "PENDING")
        : transaction.Cancelled ? ("14", "CANCELLED")
        : DateTime.UtcNow < transaction.CardPresented ? ("15", "IN PROGRESS")
        : Math.Abs(transaction.Amount) * 100 % 100 == 99 ? ("13", "DECLINED")
        : ("0", "APPROVED");
}
