// Stand-in: outwards, inwards and stock entries beyond the generic CRUD (numbering, lists, stock, balances, renewals,
// reports, drop-downs), computed from the stored records. Table OutwardTransaction holds every entry; its Type says
// which: OU outward, IN inward (a return, naming its OutwardId), COS company stock, CUS stock at a customer's site.
// An item with no OutSourceId is the company's own stock; one with it is hired from that out-source.
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using static NORDADEX.Server.Store;

namespace NORDADEX.Server
{
    public static class StockRoutes
    {
        private const string Table = "OutwardTransaction";

        private static DateTime Date(JsonObject record, string field) => DateTime.TryParse(Str(record, field), out var d) ? d : DateTime.MinValue;
        private static long? OutSource(JsonObject item) => Id(item, "OutSourceId") is var id and > 0 ? id : null;
        private static string TypeOf(JsonObject record) => Str(record, "Type") ?? "OU";
        private static IEnumerable<JsonObject> Items(JsonObject record) => (record["InOutwardItemDTOs"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
        private static List<JsonObject> OfType(Store store, string type) => store.List(Table).Where(r => TypeOf(r) == type).ToList();
        private static string Name(Store store, string table, long id, string field) => Str(store.Get(table, id), field);

        // How an entry moves the company's stock: stock entries and returns add, outwards take away.
        private static decimal Sign(JsonObject record) => TypeOf(record) switch { "COS" or "IN" => 1, "OU" => -1, _ => 0 };

        private static IEnumerable<(long Material, long? OutSource, decimal Qty, DateTime Date)> Moves(Store store) =>
            store.List(Table).SelectMany(r => Items(r).Select(i => (Id(i, "MaterialId"), OutSource(i), Sign(r) * Store.Number(i, "Qty"), Date(r, "OutwardDate"))));

        // An inward's customer and site are its outward's when it names none.
        private static (long Customer, long Site) Party(Store store, JsonObject record)
        {
            var outward = TypeOf(record) == "IN" && Id(record, "CustomerId") == 0 ? store.Get(Table, Id(record, "OutwardId")) : record;
            return (Id(outward, "CustomerId"), Id(outward, "SiteLocationId"));
        }

        // One period's bill of an outward: its items at their rates, the scaffolding lines and the charges.
        private static decimal Amount(JsonObject record)
        {
            var scaffolding = Str(record, "ExtraInfoJson") is { } json ? JsonSerializer.Deserialize<List<ExtraInfoJsonDTO>>(json, Store.Json).Sum(e => e.Amount) : 0;
            return Items(record).Sum(i => Store.Number(i, "Qty") * Store.Number(i, "ManualRate")) + scaffolding
                + new[] { "FreightCharges", "LoadingCharges", "AdditionalChargeValue1", "AdditionalChargeValue2" }.Sum(f => Store.Number(record, f));
        }

        // The quantities still out at a customer's site (outwards and customer stock less returns), by material and out-source.
        private static List<BalanceMaterialList> Balance(Store store, BalanceMaterialRequestcs request)
        {
            var entries = store.List(Table).Where(r => TypeOf(r) is "OU" or "CUS" or "IN" && Party(store, r) == (request.CustomerId, request.SiteLocationId))
                .Where(r => request.OutwardId == 0 || Store.IdOf(r) == request.OutwardId || Id(r, "OutwardId") == request.OutwardId)
                .Where(r => Date(r, "OutwardDate") >= request.FromDate && (request.ToDate == DateTime.MinValue || Date(r, "OutwardDate") <= request.ToDate));
            return entries.SelectMany(r => Items(r).Select(i => (Item: i, Qty: (TypeOf(r) == "IN" ? -1 : 1) * Store.Number(i, "Qty"))))
                .GroupBy(x => (Material: Id(x.Item, "MaterialId"), OutSource: OutSource(x.Item)))
                .Select(g => new BalanceMaterialList
                {
                    MaterialId = g.Key.Material,
                    MaterialName = Name(store, "MaterialMasters", g.Key.Material, "MaterialName"),
                    Qty = g.Sum(x => x.Qty),
                    PerDayRate = g.Select(x => Store.Number(x.Item, "ManualRate")).LastOrDefault(r => r > 0),
                    OutSourceId = g.Key.OutSource,
                    OutSourceCompanyName = g.Key.OutSource is { } o ? Name(store, "OutSourceDetails", o, "CompanyName") : null
                })
                .Where(b => !request.BalanceMaterial || b.Qty > 0).ToList();
        }

        // A stored outward as the outward lists show it.
        private static OutwardIndexDTO Index(Store store, JsonObject outward)
        {
            var id = Store.IdOf(outward);
            var customer = store.Get("CustomerDetails", Id(outward, "CustomerId"));
            var returns = OfType(store, "IN").Where(r => Id(r, "OutwardId") == id).ToList();
            var returned = returns.SelectMany(Items).Sum(i => Store.Number(i, "Qty"));
            var invoice = Id(outward, "CenteringInvoiceId");
            var paid = invoice == 0 ? 0 : store.List("CustomerAdvance").Concat(store.List("CustomerDiscounts"))
                .Where(a => Id(a, "CenteringInvoiceDetailId") == invoice).Sum(a => Str(a, "InOut") == "Out" ? -Store.Number(a, "Amount") : Store.Number(a, "Amount"));
            var amount = Flag(outward, "IsMonthlyBill") ? 0 : Amount(outward);
            var from = Date(outward, "OutwardDate");
            var due = Date(outward, "DueDate") is var d && d > DateTime.MinValue ? d : from;
            return new OutwardIndexDTO
            {
                OutwardId = id,
                CustomerId = Id(outward, "CustomerId"),
                SiteLocationId = Id(outward, "SiteLocationId"),
                CenteringInvoiceId = invoice,
                DraftCode = Str(outward, "DraftCode"),
                CustomerName = Str(customer, "CustomerName"),
                ContactNumber = Str(customer, "ContactNumber"),
                SiteName = Name(store, "SiteLocations", Id(outward, "SiteLocationId"), "SiteName"),
                TypeOfMaterial = Str(outward, "TypeOfMaterial"),
                IsMonthlyBill = Flag(outward, "IsMonthlyBill"),
                IsTaxBill = Flag(outward, "IsOutwardTaxBill"),
                IsSignature = Flag(outward, "IsSignature"),
                FromDate = from,
                DueDate = due,
                DisplayBillRange = $"{from:dd/MM/yyyy hh:mm tt} - {due:dd/MM/yyyy hh:mm tt}",
                DisplayNote = Str(outward, "Description"),
                TotalAmount = amount,
                TotalAdvance = paid,
                ClosingBalance = paid - amount,
                Inward = returned,
                InwardCount = returns.Count,
                SupplyReturnCode = Items(outward).Sum(i => Store.Number(i, "Qty")) > returned ? "0" : "No"
            };
        }

        // Stores an entry under the next number of its type; a day-bill outward gets its invoice.
        private static JsonObject AddEntry(Store store, IConfiguration config, JsonObject record)
        {
            var type = TypeOf(record);
            var code = store.Next($"{Table} {type}");
            record["Type"] = type;
            record["Code"] = code;
            var number = $"{(string.IsNullOrEmpty(Str(record, "Prefix")) ? type : Str(record, "Prefix"))}{code:00000}";
            record["DCode"] = number;
            record["DraftCode"] = number;
            NumberItems(store, record);
            var added = store.Add(Table, record);
            added["OutwardDetailId"] = Store.IdOf(added);
            if (type == "OU" && !Flag(added, "IsMonthlyBill"))
                added["CenteringInvoiceId"] = Store.IdOf(store.Add("CentringInvoice", new JsonObject
                {
                    ["OutwardId"] = Store.IdOf(added), ["CustomerId"] = Id(added, "CustomerId"), ["CustomerSiteId"] = Id(added, "SiteLocationId"),
                    ["InvoiceDate"] = added["OutwardDate"]?.DeepClone(), ["TotalAmount"] = Amount(added), ["TotalBalance"] = Amount(added),
                    ["DraftCode"] = $"{InvoiceRoutes.Setting(store, config, "InvoicePrefix")}{store.Next("CentringInvoice day"):00000}"
                }));
            store.Update(Table, added);
            return added;
        }

        private static void NumberItems(Store store, JsonObject record)
        {
            var next = store.List(Table).SelectMany(Items).Select(i => Id(i, "OutwardItemDetailId")).DefaultIfEmpty(0).Max();
            foreach (var item in Items(record).Where(i => Id(i, "OutwardItemDetailId") == 0))
                item["OutwardItemDetailId"] = ++next;
        }

        // Stands in for the PDF renderer: a small HTML document of the record and its items.
        private static HttpFileDTO Document(Store store, string title, JsonObject record)
        {
            string Encode(object value) => WebUtility.HtmlEncode(value?.ToString());
            var html = new StringBuilder($"<html><body><h1>{Encode(title)}</h1><table>");
            foreach (var (key, value) in record.Where(p => p.Value is JsonValue))
                html.Append($"<tr><th>{key}</th><td>{Encode(value)}</td></tr>");
            html.Append("</table><table><tr><th>Material</th><th>Qty</th><th>Rate</th></tr>");
            foreach (var item in Items(record))
                html.Append($"<tr><td>{Encode(Str(item, "MaterialName") ?? Name(store, "MaterialMasters", Id(item, "MaterialId"), "MaterialName"))}</td><td>{Store.Number(item, "Qty")}</td><td>{Store.Number(item, "ManualRate")}</td></tr>");
            html.Append("</table></body></html>");
            return new HttpFileDTO { FileName = $"{title}.html", FileData = Encoding.UTF8.GetBytes(html.ToString()) };
        }

        private static IEnumerable<DropDownDTO> DropDown(Store store, string table, string field) =>
            store.List(table).Select(r => new DropDownDTO { Value = Store.IdOf(r), Text = Str(r, field) });

        public static void MapStockRoutes(this WebApplication app)
        {
            app.MapGet("api/DropDown/GetCustomerDD", (Store store) => DropDown(store, "CustomerDetails", "CustomerName"));
            app.MapGet("api/DropDown/GetSiteLocationDD", (Store store) => DropDown(store, "SiteLocations", "SiteName"));
            app.MapGet("api/DropDown/GetOutSourceDD", (Store store) => DropDown(store, "OutSourceDetails", "CompanyName"));
            app.MapGet("api/DropDown/GetUserDetailsDD", (Store store) => DropDown(store, "UserDetails", "Name"));

            app.MapPost($"api/{Table}/AddAsync", async (HttpRequest request, Store store) => Results.Ok(AddEntry(store, app.Configuration, await Read(request))));

            app.MapGet($"api/{Table}/GetAsync/{{id:long}}", (long id, Store store) =>
            {
                if (store.Get(Table, id) is not { } record) return Results.NotFound();
                record["OutwardDetailId"] = id;
                return Results.Ok(record);
            });

            // The page sends back what it shows; the rest, and the number, invoice and returned outward, stay as stored.
            app.MapMethods($"api/{Table}/UpdateAsync", new[] { "PUT", "POST" }, async (HttpRequest request, Store store) =>
            {
                var record = await Read(request);
                var id = Id(record, "OutwardDetailId");
                if (store.Get(Table, id) is not { } stored) return Results.NotFound();
                record["Id"] = id;
                var kept = new[] { "Type", "Code", "DCode", "DraftCode", "CenteringInvoiceId", "OutwardId" };
                foreach (var (key, value) in stored.Where(p => !record.ContainsKey(p.Key) || kept.Contains(p.Key, StringComparer.OrdinalIgnoreCase)).ToList())
                    record[key] = value?.DeepClone();
                NumberItems(store, record);
                store.Update(Table, record);
                if (store.Get("CentringInvoice", Id(record, "CenteringInvoiceId")) is { } invoice)
                {
                    invoice["TotalBalance"] = Store.Number(invoice, "TotalBalance") + Amount(record) - Store.Number(invoice, "TotalAmount");
                    invoice["TotalAmount"] = Amount(record);
                    store.Update("CentringInvoice", invoice);
                }
                return Results.Ok(record);
            });

            // A deleted outward takes its day invoice with it.
            app.MapDelete($"api/{Table}/DeleteAsync/{{id:long}}", (long id, Store store) =>
            {
                if (store.Get(Table, id) is not { } record) return Results.NotFound();
                store.Delete(Table, id);
                store.Delete("CentringInvoice", Id(record, "CenteringInvoiceId"));
                return Results.Ok();
            });

            app.MapDelete($"api/{Table}/DeleteItemsAsync/{{id:long}}", (long id, Store store) =>
            {
                if (store.List(Table).FirstOrDefault(r => Items(r).Any(i => Id(i, "OutwardItemDetailId") == id)) is not { } record) return Results.NotFound();
                var items = (JsonArray)record["InOutwardItemDTOs"];
                items.Remove(items.OfType<JsonObject>().First(i => Id(i, "OutwardItemDetailId") == id));
                store.Update(Table, record);
                return Results.Ok();
            });

            // Stock entries of a type with their customer and site.
            app.MapGet($"api/{Table}/GetListAsync/{{type}}", (string type, Store store) => OfType(store, type).Select(r =>
            {
                r["Date"] = r["OutwardDate"]?.DeepClone();
                r["CustomerDetail"] = store.Get("CustomerDetails", Id(r, "CustomerId"));
                r["SiteLocations"] = store.Get("SiteLocations", Id(r, "SiteLocationId"));
                r["CustomerName"] = Str(r["CustomerDetail"] as JsonObject, "CustomerName");
                r["CustomerPhoneNumber"] = Str(r["CustomerDetail"] as JsonObject, "ContactNumber");
                r["SiteName"] = Str(r["SiteLocations"] as JsonObject, "SiteName");
                return r;
            }).OrderByDescending(Store.IdOf).ToList());

            // The outward list's tabs: 0 pending, 1 payment due, 2 material to return, 3 due for renewal, 4 closed, 5 all.
            app.MapGet($"api/{Table}/GetListAsync/{{type}}/{{filter:int}}", (string type, int filter, Store store) =>
            {
                var all = OfType(store, type).Select(o => Index(store, o)).OrderByDescending(o => o.OutwardId).ToList();
                Func<OutwardIndexDTO, bool>[] tabs =
                {
                    o => !(o.ClosingBalance == 0 && o.SupplyReturnCode == "No"),
                    o => o.ClosingBalance != 0,
                    o => o.SupplyReturnCode == "0",
                    o => o.SupplyReturnCode == "0" && o.DueDate < DateTime.Now,
                    o => o.ClosingBalance == 0 && o.SupplyReturnCode == "No",
                    o => true
                };
                return new OutwardIndexResponse
                {
                    Pending = all.Count(tabs[0]), AdvancePending = all.Count(tabs[1]), ReturnPending = all.Count(tabs[2]),
                    Renewal = all.Count(tabs[3]), Completed = all.Count(tabs[4]), All = all.Count,
                    Elements = all.Where(tabs[Math.Clamp(filter, 0, 5)]).ToList()
                };
            });

            app.MapGet($"api/{Table}/GetInwardDTOsAsync", (Store store) => OfType(store, "IN").Select(r =>
            {
                var (customerId, siteId) = Party(store, r);
                var outward = store.Get(Table, Id(r, "OutwardId"));
                var customer = store.Get("CustomerDetails", customerId);
                return new InwardDTO
                {
                    Id = Store.IdOf(r),
                    DraftCode = Str(r, "DraftCode"),
                    Date = Date(r, "OutwardDate"),
                    IsMonthlyBill = Flag(outward, "IsMonthlyBill"),
                    CustomerName = Str(customer, "CustomerName"),
                    ContactNumber = Str(customer, "ContactNumber"),
                    SiteName = Name(store, "SiteLocations", siteId, "SiteName"),
                    ClosingBalance = outward == null ? 0 : Index(store, outward).ClosingBalance
                };
            }).ToList());

            // The company's own stock of a material now.
            app.MapPost($"api/{Table}/GetStockDetailsAsync", (BalanceMaterialRequestcs request, Store store) => new BalanceMaterialList
            {
                MaterialId = request.MaterialId,
                MaterialName = Name(store, "MaterialMasters", request.MaterialId, "MaterialName"),
                Qty = Moves(store).Where(m => m.Material == request.MaterialId && m.OutSource == null && m.Date <= DateTime.Now).Sum(m => m.Qty)
            });

            // A material's stock now at each godown or out-source (below zero: that much is on hire from it).
            app.MapGet($"api/{Table}/GetStockDetailsAsync/{{materialId:long}}", (long materialId, Store store) =>
                Moves(store).Where(m => m.Material == materialId && m.Date <= DateTime.Now).GroupBy(m => m.OutSource).Select(g => new StockDetailDTO
                {
                    GodownOrSupplier = g.Key is { } o ? Name(store, "OutSourceDetails", o, "CompanyName") : "Internal Stock",
                    AvailableStock = g.Sum(m => m.Qty)
                }).ToList());

            // One godown's stock of a material now, and what outwards dated later have booked of it.
            app.MapGet($"api/{Table}/GetStockDetailsAsync/{{outSourceId:long}}/{{materialId:long}}", (long outSourceId, long materialId, Store store) =>
            {
                var moves = Moves(store).Where(m => m.Material == materialId && (m.OutSource ?? 0) == outSourceId).ToList();
                return new StockDetails
                {
                    ClosingStock = moves.Where(m => m.Date <= DateTime.Now).Sum(m => m.Qty),
                    BookingStock = -moves.Where(m => m.Date > DateTime.Now && m.Qty < 0).Sum(m => m.Qty)
                };
            });

            app.MapPost($"api/{Table}/GetBalanceListAsync", (BalanceMaterialRequestcs request, Store store) => Balance(store, request));

            // The quantities the chosen outwards still have out, as the items of their renewal.
            app.MapPost($"api/{Table}/GetBulkRenewalData", (InOutwardDetailDTO renewal, Store store) =>
                (renewal.OutwardIds ?? Array.Empty<string>()).SelectMany(id => Balance(store, new BalanceMaterialRequestcs
                {
                    CustomerId = renewal.CustomerId, SiteLocationId = renewal.SiteLocationId, OutwardId = long.Parse(id), BalanceMaterial = true
                })).GroupBy(b => (b.MaterialId, b.OutSourceId)).Select(g => new InOutwardItemDTO
                {
                    MaterialId = g.Key.MaterialId, MaterialName = g.First().MaterialName, Qty = g.Sum(b => b.Qty), OriginalQty = g.Sum(b => b.Qty),
                    ManualRate = g.First().PerDayRate, OriginalRate = g.First().PerDayRate, OutSourceId = g.Key.OutSourceId,
                    OutSourceCompanyName = g.First().OutSourceCompanyName, IsDelete = true
                }).ToList());

            // A renewal closes the chosen outwards (their balance comes back in) and sends it out again on a new outward.
            app.MapPost($"api/{Table}/RenewalAsync", async (HttpRequest request, Store store) =>
            {
                var renewal = await Read(request);
                foreach (var id in renewal["OutwardIds"] is JsonArray ids ? ids.Select(i => long.Parse(i.ToString())) : Enumerable.Empty<long>())
                {
                    var balance = Balance(store, new BalanceMaterialRequestcs { CustomerId = Id(renewal, "CustomerId"), SiteLocationId = Id(renewal, "SiteLocationId"), OutwardId = id, BalanceMaterial = true });
                    AddEntry(store, app.Configuration, new JsonObject
                    {
                        ["Type"] = "IN", ["OutwardId"] = id, ["CustomerId"] = Id(renewal, "CustomerId"), ["SiteLocationId"] = Id(renewal, "SiteLocationId"),
                        ["OutwardDate"] = renewal["OutwardDate"]?.DeepClone(), ["Description"] = "Renewal",
                        ["InOutwardItemDTOs"] = JsonSerializer.SerializeToNode(balance.Select(b => new InOutwardItemDTO { MaterialId = b.MaterialId, Qty = b.Qty, OutSourceId = b.OutSourceId }), Store.Json)
                    });
                }
                renewal.Remove("OutwardIds");
                return Results.Ok(AddEntry(store, app.Configuration, renewal));
            });

            // Each site's monthly-bill outwards not yet billed: the month after its last monthly invoice (or from its first outward).
            app.MapGet($"api/{Table}/GetMonthlyBillNotGeneratorListsAsync/{{isTaxPayer:bool}}", (bool isTaxPayer, Store store) =>
                OfType(store, "OU").Where(o => Flag(o, "IsMonthlyBill") && Flag(o, "IsOutwardTaxBill") == isTaxPayer)
                    .GroupBy(o => (Customer: Id(o, "CustomerId"), Site: Id(o, "SiteLocationId"))).Select(g =>
                    {
                        var invoices = store.List("CentringInvoice").Where(i => Flag(i, "IsMonthlyBill") && Flag(i, "IsTax") == isTaxPayer && Id(i, "CustomerId") == g.Key.Customer && Id(i, "CustomerSiteId") == g.Key.Site).ToList();
                        var start = invoices.Count == 0 ? g.Min(o => Date(o, "OutwardDate")).Date : invoices.Max(i => Date(i, "ToDate")).Date.AddDays(1);
                        var end = start.AddMonths(1).AddDays(-1);
                        var ids = g.Select(Store.IdOf).ToList();
                        var customer = store.Get("CustomerDetails", g.Key.Customer);
                        var pending = new PendingDateRangeDTO
                        {
                            CustomerId = g.Key.Customer, SiteLocationId = g.Key.Site, StartDate = start, EndDate = end,
                            CustomerName = Str(customer, "CustomerName"), ContactNumber = Str(customer, "ContactNumber"),
                            SiteName = Name(store, "SiteLocations", g.Key.Site, "SiteName"), PreviousCount = invoices.Count,
                            OutwardCount = g.Count(o => Date(o, "OutwardDate") >= start && Date(o, "OutwardDate") < end.AddDays(1)),
                            InwardCount = OfType(store, "IN").Count(r => ids.Contains(Id(r, "OutwardId")) && Date(r, "OutwardDate") >= start && Date(r, "OutwardDate") < end.AddDays(1))
                        };
                        // Billing goes on while material is still at the site.
                        var stillOut = Balance(store, new BalanceMaterialRequestcs { CustomerId = g.Key.Customer, SiteLocationId = g.Key.Site, BalanceMaterial = true }).Any();
                        return (pending, due: invoices.Count == 0 || pending.OutwardCount > 0 || stillOut);
                    }).Where(p => p.due).Select(p => p.pending).ToList());

            app.MapGet($"api/{Table}/ReportAsync/{{id:long}}/type/{{type}}/reporttitle/{{title}}", (long id, string type, string title, Store store) =>
                store.Get(Table, id) is { } record && TypeOf(record) == type ? Results.Ok(Document(store, $"{title} {Str(record, "DraftCode")}", record)) : Results.NotFound());

            app.MapGet("api/CentringInvoice/ReportFeetAsync/{id:long}", (long id, Store store) =>
                store.Get("CentringInvoice", id) is { } invoice ? Results.Ok(Document(store, $"Invoice (feet) {id}", invoice)) : Results.NotFound());
        }
    }
}
