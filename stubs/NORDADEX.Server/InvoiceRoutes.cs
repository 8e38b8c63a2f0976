// Stand-in: invoices, their payments and discounts, credit-note statements and the advance and discount lists,
// computed from the stored records. Outwards and returns are the stock routes' table OutwardTransaction (Type OU / IN, items
// InOutwardItemDTOs). Table CentringInvoice holds the day bills the stock routes make for an outward (OutwardId, TotalAmount) and
// the monthly bills of a customer's site made here (IsMonthlyBill, IsTax, FromDate, ToDate, lines). Payments are table
// CustomerAdvance, discounts CustomerDiscounts, other vouchers Vouchers; a payment or discount names its
// CenteringInvoiceDetailId, and an invoice's balance is what it bills less them.
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using NORDADEX.Shared.ViewModels;
using static NORDADEX.Server.Store;

namespace NORDADEX.Server
{
    public static class InvoiceRoutes
    {
        private const string Invoices = "CentringInvoice";
        private const string Entries = "OutwardTransaction";
        private static readonly string[] VoucherTables = { "CustomerAdvance", "CustomerDiscounts", "Vouchers" };
        private static readonly string[] Charges = { "TotalFreightCharges", "TotalLoadingCharges", "TotalUnloadingCharges", "TotalRepairingCharges", "TotalCleaningCharges", "AdditionalChargeValue1", "AdditionalChargeValue2" };

        private static DateTime? Date(JsonObject record, string field) =>
            record?[field] is JsonValue v && (v.TryGetValue(out DateTime d) || DateTime.TryParse(v.ToString(), out d)) && d > DateTime.MinValue ? d : null;
        private static string TypeOf(JsonObject entry) => Str(entry, "Type") ?? "OU";
        private static IEnumerable<JsonObject> Items(JsonObject entry) => (entry["InOutwardItemDTOs"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
        private static T As<T>(JsonObject record) where T : new() => record == null ? new T() : record.Deserialize<T>(Store.Json);
        private static JsonObject Json<T>(T item) => Store.Parse(JsonSerializer.Serialize(item, Store.Json));

        // What an invoice bills: a day bill its amount; a monthly bill its rent, tax and charges.
        private static decimal Amount(JsonObject invoice) => Store.Number(invoice, "TotalAmount") + Store.Number(invoice, "TaxAmount") + Charges.Sum(f => Store.Number(invoice, f));

        private static decimal Paid(Store store, long invoiceId, string table) => store.List(table)
            .Where(v => Id(v, "CenteringInvoiceDetailId") == invoiceId).Sum(v => Str(v, "InOut") == "Out" ? -Store.Number(v, "Amount") : Store.Number(v, "Amount"));

        public static decimal Balance(Store store, JsonObject invoice) =>
            Amount(invoice) - Paid(store, Store.IdOf(invoice), "CustomerAdvance") - Paid(store, Store.IdOf(invoice), "CustomerDiscounts");

        private static bool IsMonthly(JsonObject invoice, bool tax) => Flag(invoice, "IsMonthlyBill") && Flag(invoice, "IsTax") == tax;

        // The stored setting (once the settings page has read them) or its default in appsettings.json.
        // A setting: the stored one, else its default in appsettings.json.
        public static string Setting(Store store, IConfiguration config, string name) =>
            Str(store.List("Settings").FirstOrDefault(), name) ?? config[$"Settings:{name}"];

        // An invoice as the invoice lists show it; a day bill's number is the invoice prefix and its place among the day bills.
        private static CenteringInvoiceDetails Details(Store store, IConfiguration config, JsonObject invoice)
        {
            var id = Store.IdOf(invoice);
            var outward = store.Get(Entries, Id(invoice, "OutwardId"));
            var from = Date(invoice, "FromDate") ?? Date(invoice, "InvoiceDate") ?? Date(outward, "OutwardDate") ?? DateTime.Today;
            var advance = Paid(store, id, "CustomerAdvance");
            var discount = Paid(store, id, "CustomerDiscounts");
            var balance = Amount(invoice) - advance - discount;
            return new CenteringInvoiceDetails
            {
                Id = id,
                DraftCode = Str(invoice, "DraftCode") ?? $"{Setting(store, config, "InvoicePrefix")}{store.List(Invoices).Count(i => !Flag(i, "IsMonthlyBill") && Store.IdOf(i) <= id):00000}",
                CustomerId = Id(invoice, "CustomerId"),
                SiteLocationId = Id(invoice, "CustomerSiteId"),
                CustomerDetail = As<CustomerDetail>(store.Get("CustomerDetails", Id(invoice, "CustomerId"))),
                SiteLocations = As<SiteLocations>(store.Get("SiteLocations", Id(invoice, "CustomerSiteId"))),
                FromDate = from,
                ToDate = Date(invoice, "ToDate") ?? Date(outward, "DueDate") ?? from,
                TotalAmount = Store.Number(invoice, "TotalAmount"),
                TaxAmount = Store.Number(invoice, "TaxAmount"),
                TotalFreightCharges = Store.Number(invoice, "TotalFreightCharges"),
                TotalLoadingCharges = Store.Number(invoice, "TotalLoadingCharges"),
                TotalUnloadingCharges = Store.Number(invoice, "TotalUnloadingCharges"),
                TotalRepairingCharges = Store.Number(invoice, "TotalRepairingCharges"),
                TotalCleaningCharges = Store.Number(invoice, "TotalCleaningCharges"),
                TotalAdditionalChargeValue1 = Store.Number(invoice, "AdditionalChargeValue1"),
                TotalAdditionalChargeValue2 = Store.Number(invoice, "AdditionalChargeValue2"),
                TotalAdvance = advance,
                TotalDiscount = discount,
                ClosingBalance = balance,
                Status = balance <= 0 ? 2 : 1,
                CreatedAt = Date(invoice, "CreatedAt") ?? DateTime.MinValue
            };
        }

        // The monthly bills of each customer's site the filter names (0: every one) for its period, from the site's
        // monthly outwards: each quantity taken is billed from its day (or the period's first) to the day it came back
        // (a return goes to the outward it names, else to the earliest quantities still out) or to the period's last day, at its rate; a GST bill
        // adds the material's tax, half CGST and half SGST. Charges are those of the entries dated in the period.
        private static List<CentringInvoiceDTO> Bills(Store store, CenteringInvoiceVM filter)
        {
            var (from, to) = (filter.FromDate.Date, filter.ToDate.Date);
            var entries = store.List(Entries);
            JsonObject Find(string table, long id) => store.List(table).FirstOrDefault(r => Store.IdOf(r) == id);
            (long Customer, long Site) Party(JsonObject entry) => TypeOf(entry) == "IN" && Id(entry, "CustomerId") == 0
                ? (Id(entries.FirstOrDefault(o => Store.IdOf(o) == Id(entry, "OutwardId")), "CustomerId"), Id(entries.FirstOrDefault(o => Store.IdOf(o) == Id(entry, "OutwardId")), "SiteLocationId"))
                : (Id(entry, "CustomerId"), Id(entry, "SiteLocationId"));
            return entries.Where(o => TypeOf(o) == "OU" && Flag(o, "IsMonthlyBill") && Flag(o, "IsOutwardTaxBill") == filter.IsTax && Date(o, "OutwardDate")?.Date <= to
                    && (filter.CustomerId == 0 || Id(o, "CustomerId") == filter.CustomerId) && (filter.CustomerSiteId == 0 || Id(o, "SiteLocationId") == filter.CustomerSiteId))
                .GroupBy(Party).Select(site =>
                {
                    var returns = entries.Where(r => TypeOf(r) == "IN" && Party(r) == site.Key && Date(r, "OutwardDate")?.Date <= to).OrderBy(r => Date(r, "OutwardDate")).ToList();
                    var lines = new List<CentringInvoiceItemDetailDTO>();
                    foreach (var material in site.SelectMany(o => Items(o).Select(i => Id(i, "MaterialId"))).Distinct())
                    {
                        var master = Find("MaterialMasters", material);
                        var gst = filter.IsTax ? Store.Number(Find("Taxs", Id(master, "TaxId")), "GST") : 0;
                        var backs = returns.SelectMany(r => Items(r).Where(i => Id(i, "MaterialId") == material).Select(i => (Entry: r, Left: Store.Number(i, "Qty")))).ToArray();
                        foreach (var (outward, item) in site.OrderBy(o => Date(o, "OutwardDate")).SelectMany(o => Items(o).Where(i => Id(i, "MaterialId") == material).Select(i => (o, i))))
                        {
                            var taken = Date(outward, "OutwardDate").Value.Date;
                            var left = Store.Number(item, "Qty");
                            void Line(JsonObject back, decimal qty, DateTime end)
                            {
                                var days = (end - (taken > from ? taken : from)).Days + 1;
                                var amount = qty * Store.Number(item, "ManualRate") * days;
                                var half = Math.Round(amount * gst / 200, 2);
                                lines.Add(new CentringInvoiceItemDetailDTO
                                {
                                    MaterialName = Str(master, "MaterialName"), SupplyDate = taken, SupplyCode = Str(outward, "DraftCode"), SQty = Store.Number(item, "Qty"),
                                    SupplyReturnDate = end, SupplyReturnCode = Str(back, "DraftCode"), IQty = back == null ? 0 : qty, Qty = qty, TotalDays = days,
                                    PerDayRate = Store.Number(item, "ManualRate"), TaxableAmount = amount, GST = gst, CGST = half, SGST = half, Total = amount + 2 * half
                                });
                            }
                            for (var k = 0; k < backs.Length && left > 0; k++)
                            {
                                var day = Date(backs[k].Entry, "OutwardDate").Value.Date;
                                if (backs[k].Left <= 0 || day < taken || Id(backs[k].Entry, "OutwardId") is var of and not 0 && of != Store.IdOf(outward)) continue;
                                var back = Math.Min(left, backs[k].Left);
                                backs[k].Left -= back;
                                left -= back;
                                if (day >= from) Line(backs[k].Entry, back, day);
                            }
                            if (left > 0) Line(null, left, to);
                        }
                    }
                    var dated = site.Concat(returns).Where(e => Date(e, "OutwardDate")?.Date >= from).ToList();
                    var bill = new CentringInvoiceDTO
                    {
                        CustomerId = site.Key.Customer, CustomerSiteId = site.Key.Site, FromDate = from, ToDate = to, IsMonthlyBill = true, IsTax = filter.IsTax,
                        CustomerName = Str(Find("CustomerDetails", site.Key.Customer), "CustomerName"),
                        SiteLocationName = Str(Find("SiteLocations", site.Key.Site), "SiteName"),
                        CentringInvoiceItemDetailDTOs = lines,
                        TotalAmount = lines.Sum(l => l.TaxableAmount),
                        TaxAmount = lines.Sum(l => l.CGST + l.SGST),
                        TotalFreightCharges = dated.Sum(e => Store.Number(e, "FreightCharges")),
                        TotalLoadingCharges = dated.Sum(e => Store.Number(e, "LoadingCharges")),
                        AdditionalChargeKey1 = dated.Select(e => Str(e, "AdditionalChargeKey1")).FirstOrDefault(k => !string.IsNullOrEmpty(k)),
                        AdditionalChargeValue1 = dated.Sum(e => Store.Number(e, "AdditionalChargeValue1")),
                        AdditionalChargeKey2 = dated.Select(e => Str(e, "AdditionalChargeKey2")).FirstOrDefault(k => !string.IsNullOrEmpty(k)),
                        AdditionalChargeValue2 = dated.Sum(e => Store.Number(e, "AdditionalChargeValue2")),
                        // What the site's earlier bills of this kind still owe.
                        OpeningBalance = store.List(Invoices).Where(i => IsMonthly(i, filter.IsTax) && Id(i, "CustomerSiteId") == site.Key.Site && Date(i, "ToDate") < from).Sum(i => Balance(store, i))
                    };
                    bill.ClosingBalance = bill.OpeningBalance + Amount(Json(bill));
                    return bill;
                }).Where(b => b.CentringInvoiceItemDetailDTOs.Any()).ToList();
        }

        // A stored monthly bill with its payments and discounts as they stand now.
        private static JsonObject WithPayments(Store store, JsonObject invoice)
        {
            var id = Store.IdOf(invoice);
            invoice["TotalAdvance"] = Paid(store, id, "CustomerAdvance");
            invoice["TotalDiscount"] = Paid(store, id, "CustomerDiscounts");
            invoice["ClosingBalance"] = Store.Number(invoice, "OpeningBalance") + Balance(store, invoice);
            return invoice;
        }

        // An advance or discount as its list shows it, with its customer, site and invoice.
        private static JournalEntries Entry(Store store, IConfiguration config, JsonObject voucher)
        {
            var entry = As<JournalEntries>(voucher);
            entry.Date = Date(voucher, "AdvanceDate") ?? entry.Date;
            entry.SiteLocationId = Id(voucher, "CustomerSiteId");
            var invoice = Id(voucher, "CenteringInvoiceDetailId");
            entry.CenteringInvoiceDetailId = invoice > 0 ? invoice : null;
            entry.CustomerDetail = As<CustomerDetail>(store.Get("CustomerDetails", entry.CustomerId));
            entry.SiteLocations = As<SiteLocations>(store.Get("SiteLocations", entry.SiteLocationId));
            entry.CenteringInvoiceDetails = store.Get(Invoices, invoice) is { } stored ? Details(store, config, stored) : null;
            return entry;
        }

        // A credit-note customer's statement, oldest first: invoices are credit (owed), payments and discounts debit,
        // other vouchers on their own side. A voucher's journal id names its table too (id * 10 + table), for its update.
        private static List<CreditNoteDTO> Statement(Store store, IConfiguration config, long customerId)
        {
            var invoices = store.List(Invoices).Where(i => Id(i, "CustomerId") == customerId).Select(i => (Details: Details(store, config, i), Invoice: i)).Select(i => new CreditNoteDTO
            {
                CustomerId = customerId, DateTime = i.Details.FromDate, Description = $"Invoice {i.Details.DraftCode}", CreditAmount = Amount(i.Invoice),
                OutwardId = Id(i.Invoice, "OutwardId"), CenteringInvoiceId = i.Details.Id, AllowDebitAmountReadonly = true, AllowCreditAmountReadonly = true
            });
            var vouchers = VoucherTables.SelectMany((table, t) => store.List(table).Where(v => Id(v, "CustomerId") == customerId).Select(v =>
            {
                var debit = Str(v, "DrCr") == "Cr" || Str(v, "InOut") == "Out" ? 0 : Store.Number(v, "Amount");
                return new CreditNoteDTO
                {
                    CustomerId = customerId, DateTime = Date(v, "AdvanceDate") ?? DateTime.MinValue, Description = $"{Str(v, "Type")} {Str(v, "Code")} {Str(v, "Description")}".Trim(),
                    DebitAmount = debit, CreditAmount = Store.Number(v, "Amount") - debit, JournalEntryId = Store.IdOf(v) * 10 + t,
                    AllowDebitAmountReadonly = debit == 0, AllowCreditAmountReadonly = debit != 0
                };
            }));
            var balance = 0m;
            return invoices.Concat(vouchers).OrderBy(l => l.DateTime).Select(l => { l.Balance = balance += l.CreditAmount - l.DebitAmount; return l; }).ToList();
        }

        // Stands in for the PDF renderer: a small HTML document of headed fields and a table.
        // Stands in for the PDF renderer: a title, its fields, then a table of rows (with a header row where columns are given).
        public static HttpFileDTO Document(string title, IEnumerable<(string, object)> fields, IEnumerable<object[]> rows = null, IEnumerable<string> columns = null)
        {
            string Encode(object value) => WebUtility.HtmlEncode(value?.ToString());
            var html = new StringBuilder($"<html><body><h1>{Encode(title)}</h1><table>");
            foreach (var (key, value) in fields)
                html.Append($"<tr><th>{Encode(key)}</th><td>{Encode(value)}</td></tr>");
            html.Append("</table><table>");
            if (columns != null)
                html.Append("<tr>" + string.Concat(columns.Select(c => $"<th>{Encode(c)}</th>")) + "</tr>");
            foreach (var row in rows ?? Enumerable.Empty<object[]>())
                html.Append("<tr>" + string.Concat(row.Select(c => $"<td>{Encode(c)}</td>")) + "</tr>");
            html.Append("</table></body></html>");
            return new HttpFileDTO { FileName = title.Replace(' ', '-') + ".html", FileData = Encoding.UTF8.GetBytes(html.ToString()) };
        }

        private static HttpFileDTO Bill(Store store, IConfiguration config, JsonObject invoice)
        {
            var details = Details(store, config, invoice);
            var lines = As<CentringInvoiceDTO>(invoice).CentringInvoiceItemDetailDTOs.Select(l => new[]
                { l.MaterialName, $"{l.SupplyDate:dd-MM-yyyy}", $"{l.SQty}", $"{l.SupplyReturnDate:dd-MM-yyyy}", $"{l.Qty}", $"{l.TotalDays}", $"{l.PerDayRate}", $"{l.Total}" });
            return Document($"Invoice {details.DraftCode}", new (string, object)[]
            {
                ("Customer", details.CustomerDetail.CustomerName), ("Site", details.SiteLocations.SiteName), ("Period", $"{details.FromDate:dd-MM-yyyy} - {details.ToDate:dd-MM-yyyy}"),
                ("Rent", details.TotalAmount), ("Tax", details.TaxAmount), ("Amount", Amount(invoice)), ("Paid", details.TotalAdvance), ("Discount", details.TotalDiscount), ("Balance", details.ClosingBalance)
            }, lines);
        }

        // The report page's credit-note statement of a customer (api/Report/GetReport, ReportRoutes.cs).
        public static HttpFileDTO CreditNoteStatement(Store store, IConfiguration config, ReportDTO report)
        {
            var lines = Statement(store, config, report.CustomerId);
            if (!lines.Any())
                return new HttpFileDTO { StatusCode = HttpStatusCode.NotFound, Message = "No credit note entries for this customer" };
            return Document($"{report.ReportDD.ReportName} {Str(store.Get("CustomerDetails", report.CustomerId), "CustomerName")}", new (string, object)[] { ("Balance", lines.Last().Balance) },
                lines.Select(l => new[] { $"{l.DateTime:dd-MM-yyyy}", l.Description, $"{l.DebitAmount}", $"{l.CreditAmount}", $"{l.Balance}" }));
        }

        public static void MapInvoiceRoutes(this WebApplication app)
        {
            var config = app.Configuration;

            app.MapGet($"api/{Invoices}/GetListAsync", (Store store) =>
                store.List(Invoices).Where(i => !Flag(i, "IsMonthlyBill")).Select(i => Details(store, config, i)).OrderByDescending(i => i.Id).ToList());
            app.MapGet($"api/{Invoices}/GetMonthlyListAsync", (Store store) =>
                store.List(Invoices).Where(i => IsMonthly(i, false)).Select(i => Details(store, config, i)).OrderByDescending(i => i.Id).ToList());
            app.MapGet($"api/{Invoices}/GetMonthlyGSTListAsync", (Store store) =>
                store.List(Invoices).Where(i => IsMonthly(i, true)).Select(i => Details(store, config, i)).OrderByDescending(i => i.Id).ToList());

            app.MapGet($"api/{Invoices}/GetAsync/{{id:long}}", (long id, Store store) =>
                store.Get(Invoices, id) is { } invoice ? Results.Ok(WithPayments(store, invoice)) : Results.NotFound());

            app.MapPost($"api/{Invoices}/GetMonthlyInvoiceDetails", (CenteringInvoiceVM filter, Store store) => Bills(store, filter));

            // Makes the monthly bill of the chosen site and period, numbered from the settings' prefix; nothing when the
            // site has nothing to bill or a bill of that kind already covers part of the period.
            app.MapPost($"api/{Invoices}/AddAsync", (CenteringInvoiceVM filter, Store store) =>
            {
                if (filter.CustomerId == 0 || filter.CustomerSiteId == 0 || Bills(store, filter).FirstOrDefault() is not { } bill
                    || store.List(Invoices).Any(i => IsMonthly(i, filter.IsTax) && Id(i, "CustomerSiteId") == filter.CustomerSiteId && Date(i, "FromDate") <= filter.ToDate.Date && Date(i, "ToDate") >= filter.FromDate.Date))
                    return Results.Ok();
                var code = store.Next($"{Invoices} {(filter.IsTax ? "GST" : "monthly")}");
                var record = Json(bill);
                record["Code"] = code;
                record["DraftCode"] = $"{Setting(store, config, filter.IsTax ? "MonthlyInvoiceGSTPrefix" : "MonthlyInvoicePrefix")}{code:00000}";
                return Results.Ok(store.Add(Invoices, record));
            });

            foreach (var route in new[] { "ReportAsync", "MonthlyReportAsync", "MonthlyGSTReportAsync" })
                app.MapGet($"api/{Invoices}/{route}/{{id:long}}", (long id, Store store) =>
                    store.Get(Invoices, id) is { } invoice ? Results.Ok(Bill(store, config, invoice)) : Results.NotFound());

            // The listed monthly bills of the filter's site and period in one document.
            foreach (var (route, tax) in new[] { ("GetMonthlyMultipleInvoicePDFReport", false), ("GetMonthlyGSTMultipleInvoicePDFReport", true) })
                app.MapPost($"api/{Invoices}/{route}", (CenteringInvoiceVM filter, Store store) =>
                {
                    var bills = store.List(Invoices).Where(i => IsMonthly(i, tax) && (filter.CustomerId == 0 || Id(i, "CustomerId") == filter.CustomerId)
                        && (filter.CustomerSiteId == 0 || Id(i, "CustomerSiteId") == filter.CustomerSiteId) && Date(i, "FromDate") >= filter.FromDate.Date && Date(i, "ToDate") <= filter.ToDate.Date)
                        .Select(i => Details(store, config, i)).ToList();
                    return Document($"Monthly invoices {filter.FromDate:dd-MM-yyyy} - {filter.ToDate:dd-MM-yyyy}", new (string, object)[] { ("Invoices", bills.Count), ("Balance", bills.Sum(b => b.ClosingBalance)) },
                        bills.Select(b => new[] { b.DraftCode, b.CustomerDetail.CustomerName, b.SiteLocations.SiteName, $"{b.FromDate:dd-MM-yyyy} - {b.ToDate:dd-MM-yyyy}", $"{b.TotalAmount + b.TaxAmount}", $"{b.ClosingBalance}" }));
                });

            // A voucher of an invoice's dialogs or the credit-note page: payments (CAV) are advances, discounts (CDC) discounts.
            app.MapPost("api/Vouchers/AddAsync", (VoucherDTO voucher, Store store) => store.Add(voucher.Type switch { "CAV" => VoucherTables[0], "CDC" => VoucherTables[1], _ => VoucherTables[2] }, Json(new
            {
                voucher.Type, voucher.DrCr, voucher.Code, AdvanceDate = voucher.VoucherDate, voucher.Amount, InOut = "In", voucher.CustomerId, CustomerSiteId = voucher.SiteLocationId,
                voucher.CenteringInvoiceDetailId, Description = voucher.Narration, voucher.IsMonthlyBill
            })));

            // The credit-note page changes a voucher's date and amount by its journal id.
            app.MapMethods("api/Vouchers/UpdateAsync", new[] { "PUT", "POST" }, (VoucherDTO voucher, Store store) =>
            {
                var table = VoucherTables[(int)Math.Min(voucher.Id % 10, VoucherTables.Length - 1)];
                if (store.Get(table, voucher.Id / 10) is not { } stored) return Results.NotFound();
                stored["AdvanceDate"] = voucher.VoucherDate.ToString("o");
                stored["Amount"] = voucher.Amount;
                store.Update(table, stored);
                return Results.Ok(stored);
            });

            app.MapGet("api/CreditNotes/GetListAsync/{customerId:long}", (long customerId, Store store) => Statement(store, config, customerId));

            // Customers of a type whose name holds the typed text ("NoData": any), as "name |#id".
            app.MapGet("api/CustomerDetails/GetListAsyncV2/{customerType}/filter/{name}", (string customerType, string name, Store store) =>
                store.List("CustomerDetails").Where(c => Str(c, "CustomerType") == customerType && (name == "NoData" || (Str(c, "CustomerName") ?? "").Contains(name, StringComparison.OrdinalIgnoreCase)))
                    .Select(c => new DropDownDTO { Value = Store.IdOf(c), Text = $"{Str(c, "CustomerName")} |#{Store.IdOf(c)}" }));

            foreach (var table in VoucherTables.Take(2))
            {
                app.MapGet($"api/{table}/GetListAsync", (Store store) => store.List(table).Select(v => Entry(store, config, v)).OrderByDescending(e => e.Date).ToList());
                app.MapGet($"api/{table}/ReportAsync/{{id:long}}/type/{{type}}/reporttitle/{{title}}", (long id, string type, string title, Store store) =>
                {
                    if (store.Get(table, id) is not { } voucher) return Results.NotFound();
                    var entry = Entry(store, config, voucher);
                    return Results.Ok(Document($"{title} {type}{id:00000}", new (string, object)[]
                    {
                        ("Date", $"{entry.Date:dd-MM-yyyy}"), ("Customer", entry.CustomerDetail.CustomerName), ("Site", entry.SiteLocations.SiteName),
                        ("Invoice", entry.CenteringInvoiceDetails?.DraftCode), ("Mode", entry.Code), ("Amount", entry.Amount), ("Narration", entry.Description)
                    }));
                });
            }
        }
    }
}
