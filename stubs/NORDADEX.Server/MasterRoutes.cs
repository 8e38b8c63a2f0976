// Stand-in: the masters' routes beyond the generic CRUD (customers, price lists, out-source rates, godowns,
// the vendor ledger), computed from the stored records.
using System.Text;
using System.Text.Json.Nodes;
using NORDADEX.Shared.DTO;
using static NORDADEX.Server.Store;

namespace NORDADEX.Server
{
    public static class MasterRoutes
    {
        private static DateTime Date(JsonObject record, params string[] fields) =>
            fields.Select(f => record[f] is JsonValue v && DateTime.TryParse(v.ToString(), out var d) ? d : (DateTime?)null).FirstOrDefault(d => d != null) ?? DateTime.MinValue;


        private static JsonObject Contact(JsonObject customer)
        {
            customer["ContactPerson"] ??= "";
            return customer;
        }

        public static void MapMasterRoutes(this WebApplication app)
        {
            // The account type is fixed once the customer has transactions.
            app.MapGet("api/CustomerDetails/CustomerGlobalStatus/{id:long}", (long id, Store store) => new ApplicationDTO
            {
                CustomerAccountTypeDisable = new[] { "OutwardTransaction", "CustomerAdvance", "CentringInvoice" }
                    .Any(table => store.List(table).Any(r => Store.Number(r, "CustomerId") == id))
            });

            // A customer saved with no contact person is stored with empty text, which the customer searches expect.
            app.MapPost("api/CustomerDetails/AddAsync", async (HttpRequest request, Store store) => Results.Ok(store.Add("CustomerDetails", Contact(await Read(request)))));
            app.MapPut("api/CustomerDetails/UpdateAsync", async (HttpRequest request, Store store) =>
                Contact(await Read(request)) is var customer && store.Update("CustomerDetails", customer) ? Results.Ok(customer) : Results.NotFound());

            app.MapGet("api/CustomerDetails/GetCustomerDetails/{id:long}", (long id, Store store) =>
                store.Get("CustomerDetails", id) is { } customer ? Results.Ok(customer) : Results.NotFound());

            app.MapGet("api/CustomerDetails/GetListV2Async", (Store store) => store.List<CustomerDTO>("CustomerDetails"));

            // Stands in for the bio-data PDF: a small HTML document of the stored customer and its sites.
            app.MapGet("api/CustomerDetails/GetBioDataReport/{id:long}", (long id, Store store) =>
            {
                if (store.Get("CustomerDetails", id) is not { } customer) return Results.NotFound();
                var html = new StringBuilder($"<html><body><h1>Bio Data: {Encode(customer["CustomerName"])}</h1><table>");
                foreach (var (key, value) in customer)
                    if (value is JsonValue) html.Append($"<tr><th>{key}</th><td>{Encode(value)}</td></tr>");
                html.Append("</table><h2>Sites</h2><ul>");
                foreach (var site in store.List("SiteLocations").Where(s => Store.Number(s, "CustomerId") == id))
                    html.Append($"<li>{Encode(site["SiteName"])}</li>");
                html.Append("</ul></body></html>");
                return Results.Ok(new HttpFileDTO { FileName = $"biodata-{id}.html", FileData = Encoding.UTF8.GetBytes(html.ToString()) });
            });

            // The sites of one customer.
            app.MapGet("api/SiteLocations/GetListAsync/{customerId:long}", (long customerId, Store store) =>
                store.List("SiteLocations").Where(s => Store.Number(s, "CustomerId") == customerId));

            // Every material with this customer's site rate: the stored price, else the material's own rate.
            app.MapGet("api/MaterialMasters/GetPriceListAsync/{customerId:long}/{siteLocationId:long}", (long customerId, long siteLocationId, Store store) =>
            {
                var prices = store.List("PriceList").Where(p => Store.Number(p, "CustomerId") == customerId && Store.Number(p, "SiteLocationId") == siteLocationId).ToList();
                return store.List("MaterialMasters").Select(material =>
                {
                    var price = prices.FirstOrDefault(p => Store.Number(p, "MaterialId") == Store.IdOf(material));
                    material["PriceListId"] = price == null ? 0 : Store.IdOf(price);
                    material["CustomerId"] = customerId;
                    material["SiteLocationId"] = siteLocationId;
                    material["OriginalRate"] = Store.Number(material, "Rate");
                    material["Rate"] = price == null ? Store.Number(material, "Rate") : Store.Number(price, "Rate");
                    return material;
                }).ToList();
            });

            app.MapPut("api/MaterialMasters/UpdatePriceListAsync", (MaterialPriceDTO item, Store store) =>
            {
                var price = store.List("PriceList").FirstOrDefault(p => Store.Number(p, "CustomerId") == item.CustomerId
                    && Store.Number(p, "SiteLocationId") == item.SiteLocationId && Store.Number(p, "MaterialId") == item.Id);
                var record = new JsonObject { ["CustomerId"] = item.CustomerId, ["SiteLocationId"] = item.SiteLocationId, ["MaterialId"] = item.Id, ["Rate"] = item.Rate };
                if (price == null) return Results.Ok(store.Add("PriceList", record));
                record["Id"] = Store.IdOf(price);
                store.Update("PriceList", record);
                return Results.Ok(record);
            });

            // Every material with the out-source's per-day rate (0 until one is saved).
            app.MapGet("api/OutSourceDetails/customer/GetAsync/{outSourceDetailsId:long}", (long outSourceDetailsId, Store store) =>
            {
                var rates = store.List("OutSourceItemDetails").Where(r => Store.Number(r, "OutSourceDetailsId") == outSourceDetailsId).ToList();
                return store.List("MaterialMasters").Select(material => new OutSourceItemDetailsDto
                {
                    OutSourceDetailsId = outSourceDetailsId,
                    MaterialId = Store.IdOf(material),
                    MaterialName = material["MaterialName"]?.ToString(),
                    PerDayRate = Store.Number(rates.FirstOrDefault(r => Store.Number(r, "MaterialId") == Store.IdOf(material)), "PerDayRate")
                }).ToList();
            });

            app.MapPost("api/OutSourceDetails/AddRateAsync", (List<OutSourceItemDetailsDto> items, Store store) =>
            {
                foreach (var item in items)
                {
                    var rate = store.List("OutSourceItemDetails").FirstOrDefault(r => Store.Number(r, "OutSourceDetailsId") == item.OutSourceDetailsId && Store.Number(r, "MaterialId") == item.MaterialId);
                    if (rate == null)
                        store.Add("OutSourceItemDetails", item);
                    else
                    {
                        rate["PerDayRate"] = item.PerDayRate;
                        store.Update("OutSourceItemDetails", rate);
                    }
                }
                return Results.Ok();
            });

            // Godowns and out-sources share one table: each list has only its own kind.
            app.MapGet("api/OutSourceDetails/GetGoDownListAsync", (Store store) => store.List("OutSourceDetails").Where(o => Flag(o, "IsGoDown")));
            app.MapGet("api/OutSourceDetails/GetListAsync", (Store store) => store.List("OutSourceDetails").Where(o => !Flag(o, "IsGoDown")));

            // The vendor's purchases (credit), purchase returns and payments (debit), oldest first, with the running balance.
            // Payments are the records of table PurchasePayment naming the vendor (VendorId) or one of its purchases (PurchaseDetailId).
            app.MapGet("api/Vendor/VendorLedger/{id:long}", (long id, Store store) => VendorLedger(store, id));
        }

        public static List<VendorLedgerDTO> VendorLedger(Store store, long id)
        {
                var purchases = store.List("Purchase").Where(p => Store.Number(p, "VendorId") == id).ToList();
                var lines = purchases.Select(p => (Date(p, "InvoiceDate", "CreatedAt"), No(p), "Purchase", 0m, Store.Number(p, "TotalAmount")))
                    .Concat(store.List("PurchaseReturn").Where(r => Store.Number(r, "VendorId") == id)
                        .Select(r => (Date(r, "InvoiceDate", "CreatedAt"), No(r), "Purchase Return", Store.Number(r, "TotalAmount"), 0m)))
                    .Concat(store.List("PurchasePayment")
                        .Where(p => Store.Number(p, "VendorId") == id || purchases.Any(b => Store.IdOf(b) == Store.Number(p, "PurchaseDetailId")))
                        .Select(p => (Date(p, "PaymentDate", "InvoiceDate", "CreatedAt"), No(p), "Payment", Store.Number(p, "AmountPayable") + Store.Number(p, "Amount"), 0m)))
                    .OrderBy(l => l.Item1);
                var balance = 0m;
                return lines.Select(l => new VendorLedgerDTO
                {
                    InvoiceDate = l.Item1,
                    InvoiceNo = l.Item2,
                    Type = l.Item3,
                    DebitAmount = l.Item4,
                    CreditAmount = l.Item5,
                    Balance = balance += l.Item5 - l.Item4
                }).ToList();
        }

        private static string No(JsonObject record) => record["InvoiceNo"]?.ToString() ?? Store.IdOf(record).ToString();

        private static string Encode(JsonNode value) => System.Net.WebUtility.HtmlEncode(value?.ToString());
    }
}
