// Stand-in for the back office's loyalty cards and invoices, as 007's BosApiService calls them (LoyaltyService, InvoicePaymentService):
// posloyalty/{barcode}/cardInfo|activate|redeem on the seed's loyalty cards (points fall with what is redeemed, never below zero),
// and posinvoices/generate, which makes a one-page PDF invoice of the sale it is sent.
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace BackOffice;

public sealed partial class BackOfficeServer
{
    JsonObject LoyaltyCard(string barcode) => (_seed["loyaltyCards"] as JsonArray ?? []).OfType<JsonObject>().FirstOrDefault(c => (string)c["Barcode"] == barcode);

    /// <summary>The points a seeded loyalty card has now.</summary>
    public decimal LoyaltyPoints(string barcode) => (decimal)LoyaltyCard(barcode)["Points"];

    void MapLoyaltyAndInvoiceRoutes()
    {
        _app.MapGet("/posloyalty/{barcode}/cardInfo", (HttpRequest request, string barcode) => Authorized(request, () =>
            LoyaltyCard(barcode) is { } card ? Results.Text(card.ToJsonString(), "application/json") : Results.NotFound()));
        _app.MapPut("/posloyalty/{barcode}/activate", (HttpRequest request, string barcode, JsonObject body) => Authorized(request, () =>
        {
            if (LoyaltyCard(barcode) is not { } card) return Results.NotFound();
            lock (card)
            {
                card["Activated"] = DateTime.UtcNow;
                card["CustomerDto"] = body["Customer"]?.DeepClone();
            }
            return Results.Ok();
        }));
        _app.MapPut("/posloyalty/{barcode}/redeem", (HttpRequest request, string barcode, JsonObject body) => Authorized(request, () =>
        {
            if (LoyaltyCard(barcode) is not { } card) return Results.NotFound();
            lock (card)
            {
                var left = (decimal)card["Points"] - (decimal)body["Points"];
                if (card["Activated"] == null || left < 0) return Results.BadRequest();
                card["Points"] = left;
            }
            return Results.Ok();
        }));
        _app.MapPost("/posinvoices/generate", (HttpRequest request, JsonObject sale) => Authorized(request, () => Results.File(InvoicePdf(sale), "application/pdf")));
    }

    // A PDF of one page: the invoice's number, the sale's lines and their total.
    static byte[] InvoicePdf(JsonObject sale)
    {
        var saleLines = (sale["SaleLines"] as JsonArray ?? []).OfType<JsonObject>().ToList();
        var lines = new List<string> { $"Invoice {sale["InvoiceNumber"] ?? sale["TicketNumber"]}" };
        lines.AddRange(saleLines.Select(l => $"{(decimal)l["Qty"]:0.###} x {l["ProductTitle"]}  {(decimal)l["Price"]:0.00}"));
        lines.Add($"Total {saleLines.Sum(l => (decimal)l["Qty"] * (decimal)l["Price"]):0.00}");
        var content = "BT /F1 12 Tf 14 TL 50 780 Td " + string.Join(" T* ", lines.Select(l => "(" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj")) + " ET";
        string[] objects =
        [
            "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>", $"<< /Length {content.Length} >>\nstream\n{content}\nendstream",
        ];
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        foreach (var (body, i) in objects.Select((o, i) => (o, i)))
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{body}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(pdf.ToString());
    }
}
