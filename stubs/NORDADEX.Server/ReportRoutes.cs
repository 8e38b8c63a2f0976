// Stand-in: the report pages' reports and accounts, computed from what the other areas store: outwards and inwards
// (OutwardTransaction, Type OU / IN / CUS), invoices (CentringInvoice) with their payments (CustomerAdvance) and
// discounts (CustomerDiscounts), payments (Payments), sales and returns (Sales, SalesReturn and their payment tables),
// purchases (the vendor ledger of MasterRoutes). Stands in for the PDF renderer with a small HTML document.
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using NORDADEX.Shared.DTO;
using static NORDADEX.Server.Store;

namespace NORDADEX.Server
{
    /// <summary>
    /// Builds report tables by filtering the store's JSON records on the request's dates, customer,
    /// site and material, then passes the columns and rows to InvoiceRoutes.Document to render.
    /// Report picks the table builder from ReportDD.Value and returns null for any other value; the
    /// GetReport route turns that null into a not-found message, and sends "CreditNoteStatement" to
    /// InvoiceRoutes instead. Customer and vendor accounts are merged lists of dated debit and
    /// credit lines sorted by date. Statement turns one such list into rows with a running balance,
    /// and the account list routes sum the same lines into a net amount. Activity logs are
    /// filtered, sorted newest first and paged using the posted table state.
    /// </summary>
    public static class ReportRoutes
    {
        private record Table(string[] Columns, List<object[]> Rows);

        private static readonly string[] Charges = { "TotalFreightCharges", "TotalLoadingCharges", "TotalUnloadingCharges", "TotalRepairingCharges", "TotalCleaningCharges", "AdditionalChargeValue1", "AdditionalChargeValue2" };

        private static DateTime Date(JsonObject record, params string[] fields) =>
            fields.Select(f => DateTime.TryParse(Str(record, f), out var d) ? d : (DateTime?)null).FirstOrDefault(d => d > DateTime.MinValue) ?? DateTime.MinValue;
        private static IEnumerable<JsonObject> Items(JsonObject entry) => (entry["InOutwardItemDTOs"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
        private static string Name(Store store, string table, long id, string field) => Str(store.Get(table, id), field);
        private static string Day(DateTime date) => $"{date:dd-MM-yyyy}";

        // A record's date for the report's dates: its own, or when it was stored when the settings say so.
        private static bool InDates(ReportDTO report, JsonObject record, params string[] fields)
        {
            var date = report.ReportDD?.FilterIncludeAuditFieldFilter == true ? Date(record, "CreatedAt") : Date(record, fields.Append("CreatedAt").ToArray());
            return date.Date >= report.FromDate.Date && date.Date <= report.ToDate.Date;
        }

        // An inward's customer and site are its outward's when it names none.
        private static (long Customer, long Site) Party(Store store, JsonObject entry) =>
            Str(entry, "Type") == "IN" && Id(entry, "CustomerId") == 0 && store.Get("OutwardTransaction", Id(entry, "OutwardId")) is { } outward
                ? (Id(outward, "CustomerId"), Id(outward, "SiteLocationId")) : (Id(entry, "CustomerId"), Id(entry, "SiteLocationId"));

        // The item lines of the outwards (OU) or inwards (IN) of the report's dates, customer, site and material (0: any).
        private static Table Entries(Store store, ReportDTO report, string type) => new(new[] { "Date", "Number", "Customer", "Site", "Material", "Qty" },
            store.List("OutwardTransaction").Where(e => (Str(e, "Type") ?? "OU") == type && InDates(report, e, "OutwardDate")).Select(e => (Entry: e, Party: Party(store, e)))
                .Where(e => (report.CustomerId == 0 || e.Party.Customer == report.CustomerId) && (report.SiteLocationId == 0 || e.Party.Site == report.SiteLocationId))
                .OrderBy(e => Date(e.Entry, "OutwardDate"))
                .SelectMany(e => Items(e.Entry).Where(i => report.MaterialId == 0 || Id(i, "MaterialId") == report.MaterialId).Select(i => new object[]
                {
                    Day(Date(e.Entry, "OutwardDate")), Str(e.Entry, "DraftCode"), Name(store, "CustomerDetails", e.Party.Customer, "CustomerName"),
                    Name(store, "SiteLocations", e.Party.Site, "SiteName"), Name(store, "MaterialMasters", Id(i, "MaterialId"), "MaterialName"), Store.Number(i, "Qty")
                })).ToList());

        // What is still at the customer's chosen sites (none chosen: all its sites), by site and material: taken out less brought back.
        private static Table CustomerStock(Store store, ReportDTO report)
        {
            var sites = (report.SelectedMultiSiteLocations ?? Enumerable.Empty<NORDADEX.Shared.Models.SiteLocations>()).Select(s => s.Id).Where(s => s > 0).ToList();
            return new(new[] { "Customer", "Site", "Material", "Qty" }, store.List("OutwardTransaction").Where(e => Str(e, "Type") is null or "OU" or "CUS" or "IN")
                .Select(e => (Entry: e, Party: Party(store, e), Sign: Str(e, "Type") == "IN" ? -1 : 1))
                .Where(e => (report.CustomerId == 0 || e.Party.Customer == report.CustomerId) && (sites.Count == 0 || sites.Contains(e.Party.Site)))
                .SelectMany(e => Items(e.Entry).Where(i => report.MaterialId == 0 || Id(i, "MaterialId") == report.MaterialId).Select(i => (e.Party, Material: Id(i, "MaterialId"), Qty: e.Sign * Store.Number(i, "Qty"))))
                .GroupBy(m => (m.Party, m.Material)).Where(g => g.Sum(m => m.Qty) != 0).Select(g => new object[]
                {
                    Name(store, "CustomerDetails", g.Key.Party.Customer, "CustomerName"), Name(store, "SiteLocations", g.Key.Party.Site, "SiteName"),
                    Name(store, "MaterialMasters", g.Key.Material, "MaterialName"), g.Sum(m => m.Qty)
                }).ToList());
        }

        // An invoice bills its rent, tax and charges; its payments and discounts name it.
        private static decimal Billed(JsonObject invoice) => Store.Number(invoice, "TotalAmount") + Store.Number(invoice, "TaxAmount") + Charges.Sum(f => Store.Number(invoice, f));

        private static decimal Paid(Store store, string table, string field, long id) => store.List(table).Where(p => Id(p, field) == id)
            .Sum(p => Str(p, "InOut") == "Out" ? -Store.Number(p, "Amount") : Store.Number(p, "Amount"));

        // The day bills, the monthly bills or both ("All") of the report's dates and customer.
        private static Table Invoices(Store store, ReportDTO report) => new(new[] { "Date", "Number", "Customer", "Site", "Bill", "Amount", "Paid", "Balance" },
            store.List("CentringInvoice").Where(i => InDates(report, i, "FromDate", "InvoiceDate") && (report.CustomerId == 0 || Id(i, "CustomerId") == report.CustomerId))
                .Where(i => report.DayOrMonthFilter switch { "Day" => !Flag(i, "IsMonthlyBill"), "Month" => Flag(i, "IsMonthlyBill"), _ => true })
                .Select(i =>
                {
                    var paid = Paid(store, "CustomerAdvance", "CenteringInvoiceDetailId", Store.IdOf(i)) + Paid(store, "CustomerDiscounts", "CenteringInvoiceDetailId", Store.IdOf(i));
                    return new object[]
                    {
                        Day(Date(i, "FromDate", "InvoiceDate", "CreatedAt")), Str(i, "DraftCode") ?? $"{Store.IdOf(i)}", Name(store, "CustomerDetails", Id(i, "CustomerId"), "CustomerName"),
                        Name(store, "SiteLocations", Id(i, "CustomerSiteId"), "SiteName"), Flag(i, "IsMonthlyBill") ? "Month" : "Day", Billed(i), paid, Billed(i) - paid
                    };
                }).ToList());

        // The payments of the report's dates and customer: those of the payment pages and those made on invoices.
        private static Table Payments(Store store, ReportDTO report) => new(new[] { "Date", "Number", "Customer", "In", "Out" },
            store.List("Payments").Select(p => (Record: p, Date: Date(p, "PaymentDate"), No: Str(p, "DraftCode"), Out: Str(p, "PayINOUT") == "PayOut"))
                .Concat(store.List("CustomerAdvance").Select(a => (Record: a, Date: Date(a, "AdvanceDate"), No: $"{Str(a, "Type")} {Str(a, "Code")}".Trim(), Out: Str(a, "InOut") == "Out")))
                .Where(p => InDates(report, p.Record, "PaymentDate", "AdvanceDate") && (report.CustomerId == 0 || Id(p.Record, "CustomerId") == report.CustomerId))
                .OrderBy(p => p.Date).Select(p => new object[]
                {
                    Day(p.Date), p.No, Name(store, "CustomerDetails", Id(p.Record, "CustomerId"), "CustomerName"),
                    p.Out ? 0m : Store.Number(p.Record, "Amount"), p.Out ? Store.Number(p.Record, "Amount") : 0m
                }).ToList());

        private static Table Sales(Store store, ReportDTO report) => new(new[] { "Date", "Number", "Customer", "Amount", "Paid", "Balance" },
            store.List("Sales").Where(s => Flag(s, "IsInvoice") && InDates(report, s, "InvoiceDate") && (report.CustomerId == 0 || Id(s, "CustomerId") == report.CustomerId))
                .OrderBy(s => Date(s, "InvoiceDate")).Select(s =>
                {
                    var paid = Paid(store, "SalesPayment", "SalesDetailId", Store.IdOf(s));
                    return new object[] { Day(Date(s, "InvoiceDate")), Str(s, "InvoiceNo"), Name(store, "CustomerDetails", Id(s, "CustomerId"), "CustomerName"), Store.Number(s, "TotalAmount"), paid, Store.Number(s, "TotalAmount") - paid };
                }).ToList());

        // The report the report page chose; null when it is not one of these.
        public static HttpFileDTO Report(Store store, ReportDTO report)
        {
            var table = report.ReportDD?.Value switch
            {
                "Outward" => Entries(store, report, "OU"),
                "Inward" => Entries(store, report, "IN"),
                "CustomerStock" => CustomerStock(store, report),
                "Invoice" => Invoices(store, report),
                "Payment" => Payments(store, report),
                "Sales" => Sales(store, report),
                _ => null
            };
            if (table == null) return null;
            if (table.Rows.Count == 0) return new HttpFileDTO { StatusCode = HttpStatusCode.NotFound, Message = $"No records for this {report.ReportDD.Text} report" };
            var fields = new List<(string, object)> { ("Customer", report.CustomerId == 0 ? "All" : Name(store, "CustomerDetails", report.CustomerId, "CustomerName")) };
            if (report.ReportDD.FromDateToDateVisible) fields.Add(("Dates", $"{Day(report.FromDate)} - {Day(report.ToDate)}"));
            return InvoiceRoutes.Document(report.ReportDD.ReportName, fields, table.Rows, table.Columns);
        }

        // A customer's account, oldest first: what is billed (debit) and what is paid or returned (credit).
        private static List<(DateTime Date, string Text, decimal Debit, decimal Credit)> CustomerLines(Store store, long id)
        {
            var sales = store.List("Sales").Where(s => Id(s, "CustomerId") == id && Flag(s, "IsInvoice")).ToList();
            var returns = store.List("SalesReturn").Where(s => Id(s, "CustomerId") == id).ToList();
            return store.List("CentringInvoice").Where(i => Id(i, "CustomerId") == id).Select(i => (Date(i, "FromDate", "InvoiceDate", "CreatedAt"), $"Invoice {Str(i, "DraftCode") ?? $"{Store.IdOf(i)}"}", Billed(i), 0m))
                .Concat(sales.Select(s => (Date(s, "InvoiceDate", "CreatedAt"), $"Sales {Str(s, "InvoiceNo")}", Store.Number(s, "TotalAmount"), 0m)))
                .Concat(store.List("SalesPayment").Where(p => sales.Any(s => Store.IdOf(s) == Id(p, "SalesDetailId"))).Select(p => (Date(p, "PaymentDate", "CreatedAt"), "Sales payment", 0m, Store.Number(p, "Amount"))))
                .Concat(returns.Select(r => (Date(r, "InvoiceDate", "CreatedAt"), $"Sales return {Str(r, "InvoiceNo")}", 0m, Store.Number(r, "TotalAmount"))))
                .Concat(store.List("SalesReturnPayment").Where(p => returns.Any(r => Store.IdOf(r) == Id(p, "SalesReturnDetailId"))).Select(p => (Date(p, "PaymentDate", "CreatedAt"), "Refund", Store.Number(p, "Amount"), 0m)))
                .Concat(store.List("CustomerAdvance").Concat(store.List("CustomerDiscounts")).Where(a => Id(a, "CustomerId") == id)
                    .Select(a => (Date(a, "AdvanceDate", "CreatedAt"), $"{Str(a, "Type")} {Str(a, "Code")} {Str(a, "Description")}".Trim(), Str(a, "InOut") == "Out" ? Store.Number(a, "Amount") : 0m, Str(a, "InOut") == "Out" ? 0m : Store.Number(a, "Amount"))))
                .Concat(store.List("Payments").Where(p => Id(p, "CustomerId") == id && !Flag(p, "IsExpensesBill"))
                    .Select(p => (Date(p, "PaymentDate", "CreatedAt"), $"Payment {Str(p, "DraftCode")}", Str(p, "PayINOUT") == "PayOut" ? Store.Number(p, "Amount") : 0m, Str(p, "PayINOUT") == "PayOut" ? 0m : Store.Number(p, "Amount"))))
                .OrderBy(l => l.Item1).ToList();
        }

        // A vendor's account, oldest first: the opening balance and purchases (credit: owed to the vendor), returns and
        // payments (debit) of the vendor ledger, and the payment pages' payments to (debit) or from (credit) the vendor.
        private static List<(DateTime Date, string Text, decimal Debit, decimal Credit)> VendorLines(Store store, long id) =>
            new[] { (DateTime.MinValue, "Opening balance", 0m, Store.Number(store.Get("Vendor", id), "OpeningBalance")) }.Where(l => l.Item4 != 0)
                .Concat(MasterRoutes.VendorLedger(store, id).Select(l => (l.InvoiceDate, $"{l.Type} {l.InvoiceNo}", l.DebitAmount, l.CreditAmount)))
                .Concat(store.List("Payments").Where(p => Id(p, "VendorId") == id && !Flag(p, "IsExpensesBill"))
                    .Select(p => (Date(p, "PaymentDate", "CreatedAt"), $"Payment {Str(p, "DraftCode")}", Str(p, "PayINOUT") == "PayIn" ? 0m : Store.Number(p, "Amount"), Str(p, "PayINOUT") == "PayIn" ? Store.Number(p, "Amount") : 0m)))
                .OrderBy(l => l.Item1).ToList();

        private static HttpFileDTO Statement(string title, List<(DateTime Date, string Text, decimal Debit, decimal Credit)> lines, bool owedByParty)
        {
            var balance = 0m;
            var rows = lines.Select(l => new object[] { l.Date == DateTime.MinValue ? "" : Day(l.Date), l.Text, l.Debit, l.Credit, balance += owedByParty ? l.Debit - l.Credit : l.Credit - l.Debit }).ToList();
            return InvoiceRoutes.Document(title, new (string, object)[] { ("Balance", balance) }, rows, new[] { "Date", "Entry", "Debit", "Credit", "Balance" });
        }

        public static void MapReportRoutes(this WebApplication app)
        {
            app.MapPost("api/Report/GetReport", (ReportDTO report, Store store) => report.ReportDD?.Value == "CreditNoteStatement"
                ? InvoiceRoutes.CreditNoteStatement(store, app.Configuration, report)
                : Report(store, report) ?? new HttpFileDTO { StatusCode = HttpStatusCode.NotFound, Message = $"{report.ReportDD?.Text} is not available" });

            // The inward book: one row an inward item.
            app.MapPost("api/StockReports/GetTranInwardBookAsync", (ReportDTO report, Store store) =>
            {
                var table = Entries(store, report, "IN");
                return table.Rows.Select(r => table.Columns.Zip(r).ToDictionary(c => c.First, c => c.Second)).ToList();
            });

            app.MapPost("api/AccountReports/GetAllCustomerAsync", (AccountReportRequest request, Store store) =>
                store.List("CustomerDetails").Where(c => request.CustomerId is null or 0 || Store.IdOf(c) == request.CustomerId).Select(c => new CustomerWiseDTO
                {
                    CustomerName = Str(c, "CustomerName"), ContactNumber = Str(c, "ContactNumber"), ContactPerson = Str(c, "ContactPerson"), GST = Str(c, "Gst"),
                    NetAmount = CustomerLines(store, Store.IdOf(c)).Sum(l => l.Debit - l.Credit)
                }).ToList());

            // A vendor's contact person is its company: the vendor record has no other.
            app.MapPost("api/AccountReports/GetAllVendorAsync", (AccountReportRequest request, Store store) =>
                store.List("Vendor").Where(v => request.VendorId is null or 0 || Store.IdOf(v) == request.VendorId).Select(v => new VendorWiseDTO
                {
                    VendorName = Str(v, "Name"), ContactNumber = Str(v, "PhoneNumber"), ContactPerson = Str(v, "Company"), GST = Str(v, "GSTIN"),
                    NetAmount = VendorLines(store, Store.IdOf(v)).Sum(l => l.Credit - l.Debit)
                }).ToList());

            // The statement of the chosen customer or vendor; a warning when none is chosen or it has no records.
            app.MapPost("api/AccountReports/GetReport", (AccountReportRequest request, Store store) =>
            {
                var vendor = request.ReportType == "Vendor";
                var party = vendor ? store.Get("Vendor", request.VendorId ?? 0) : store.Get("CustomerDetails", request.CustomerId ?? 0);
                if (party == null)
                    return new HttpFileDTO { StatusCode = HttpStatusCode.NotFound, Message = $"Choose a {request.ReportType?.ToLower()} first" };
                var name = Str(party, vendor ? "Name" : "CustomerName");
                var lines = vendor ? VendorLines(store, Store.IdOf(party)) : CustomerLines(store, Store.IdOf(party));
                return lines.Count == 0 ? new HttpFileDTO { StatusCode = HttpStatusCode.NotFound, Message = $"No records for {name}" }
                    : Statement($"{request.ReportType} Statement {name}", lines, !vendor);
            });

            // The stored activity logs of the dates, holding the searched text, one page of the table at a time.
            app.MapPost("api/ActivityLogs/GetAsync", (ActivityLogRequest request, Store store) =>
            {
                var logs = store.List("ActivityLogs").Where(l => Date(l, "CreatedAt").Date >= request.FromDate.Date && Date(l, "CreatedAt").Date <= request.ToDate.Date)
                    .Where(l => string.IsNullOrEmpty(request.SearchString) || l.Any(p => p.Value?.ToString().Contains(request.SearchString, StringComparison.OrdinalIgnoreCase) == true))
                    .OrderByDescending(l => Date(l, "CreatedAt")).ToList();
                var state = request.TableState is JsonElement s && s.ValueKind == JsonValueKind.Object ? Store.Parse(s.GetRawText()) : null;
                var size = Id(state, "PageSize") is var n and > 0 ? (int)n : logs.Count;
                return new { TotalItems = logs.Count, Elements = logs.Skip((int)Id(state, "Page") * size).Take(size).ToList() };
            });
        }
    }
}
