// Stand-in: sales, sales returns, quotations and proforma invoices. Each document is stored as a header record
// (numbered from the settings' prefixes) and its item lines in a table of their own; the header's totals, the list's
// customer, paid amount, balance and status, and the report are computed from what is stored.
using System.Text;
using System.Text.Json.Nodes;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Enum;
using static NORDADEX.Server.Store;

namespace NORDADEX.Server
{
    /// <summary>
    /// Registers the same add, update, get and delete routes for four document kinds, so one set of
    /// helpers serves sales, sales returns, quotations and proformas; each kind is a Kind record
    /// naming its tables and fields. Saving a document removes the item array from the header and
    /// stores the items through SaveItems. The header's totals are then recomputed from the stored
    /// items and written back. Add always assigns a new number, while Update keeps the stored
    /// number unless a draft sale becomes an invoice. Full re-attaches the items and the customer
    /// on reading. Payments are kept in their own table, keyed by the parent field, and are summed
    /// for the lists, the pending amount and the HTML report.
    /// </summary>
    public static class SalesRoutes
    {
        // A kind of document: its table, its item list field and table, the item's field naming the document,
        // its date and number fields, its numbering prefix (setting, fallback) and the table of its payments (if any).
        private record Kind(string Table, string ItemsField, string ItemTable, string ParentField, string DateField,
            string NumberField, string PrefixSetting, string Prefix, string PaymentTable);

        private static readonly Kind Sales = new("Sales", "SalesItemDTOs", "SalesItem", "SalesDetailId", "InvoiceDate", "InvoiceNo", "SalesPrefix", "SL", "SalesPayment");
        private static readonly Kind SalesReturn = new("SalesReturn", "SalesReturnItemDTOs", "SalesReturnItem", "SalesReturnDetailId", "InvoiceDate", "InvoiceNo", null, "SR", "SalesReturnPayment");
        private static readonly Kind Quotation = new("Quotation", "QuotationItemDTOs", "QuotationItem", "QuotationDetailId", "QuotationDate", "QuotationNo", "QuotationPrefix", "QT", null);
        private static readonly Kind Proforma = new("Proforma", "ProformaItemDTOs", "ProformaItem", "ProformaDetailId", "ProformaDate", "ProformaNo", "ProformaPrefix", "PF", null);


        private static DateTime? Date(JsonObject record, string field) =>
            record?[field] is JsonValue v && DateTime.TryParse(v.ToString(), out var d) ? d : null;

        public static void MapSalesRoutes(this WebApplication app)
        {
            foreach (var kind in new[] { Sales, SalesReturn, Quotation, Proforma })
            {
                app.MapPost($"api/{kind.Table}/AddAsync", async (HttpRequest request, Store store) => Add(store, kind, await Read(request)));
                app.MapMethods($"api/{kind.Table}/UpdateAsync", new[] { "PUT", "POST" }, async (HttpRequest request, Store store) =>
                    Update(store, kind, await Read(request)) is { } saved ? Results.Ok(saved) : Results.NotFound());
                app.MapGet($"api/{kind.Table}/GetAsync/{{id:long}}", (long id, Store store) =>
                    Full(store, kind, id) is { } record ? Results.Ok(record) : Results.NotFound());
                // A deleted document takes its item lines and payments with it.
                app.MapDelete($"api/{kind.Table}/DeleteAsync/{{id:long}}", (long id, Store store) =>
                {
                    if (!store.Delete(kind.Table, id)) return Results.NotFound();
                    store.Delete(kind.ItemTable, i => Store.Number(i, kind.ParentField) == id);
                    if (kind.PaymentTable != null)
                        store.Delete(kind.PaymentTable, p => Store.Number(p, kind.ParentField) == id);
                    return Results.Ok();
                });
                app.MapDelete($"api/{kind.Table}/DeleteItemAsync/{{id:long}}", (long id, Store store) =>
                {
                    if (store.Get(kind.ItemTable, id) is not { } item) return Results.NotFound();
                    store.Delete(kind.ItemTable, id);
                    if (store.Get(kind.Table, (long)Store.Number(item, kind.ParentField)) is { } header)
                        store.Update(kind.Table, Totals(header, Items(store, kind, Store.IdOf(header))));
                    return Results.Ok();
                });
            }
            app.MapGet("api/Sales/ReportAsync/{id:long}", (long id, Store store) => Report(store, Sales, id, "Sales Invoice"));
            app.MapGet("api/SalesReturn/ReportAsync/{id:long}", (long id, Store store) => Report(store, SalesReturn, id, "Sales Return"));
            app.MapGet("api/Quotation/ReportAsync/{id:long}", (long id, Store store) => Report(store, Quotation, id, "Quotation"));
            app.MapGet("api/ProformaSALES/ReportAsync/{id:long}", (long id, Store store) => Report(store, Proforma, id, "Proforma Invoice"));

            app.MapGet("api/Sales/GetListAsync", (Store store) => PaidList<SalesListDTO>(store, Sales));
            app.MapGet("api/SalesReturn/GetListAsync", (Store store) => PaidList<SalesReturnListDTO>(store, SalesReturn));
            app.MapGet("api/Quotation/GetListAsync", (Store store) => store.List(Quotation.Table).Select(q => new QuotationListDTO
            {
                Id = Store.IdOf(q), QuotationNo = q["QuotationNo"]?.ToString(), QuotationDate = Date(q, "QuotationDate"), DueDate = Date(q, "DueDate"),
                CustomerName = Customer(store, q)?["CustomerName"]?.ToString(), ContactNumber = Customer(store, q)?["ContactNumber"]?.ToString()
            }));
            app.MapGet("api/Proforma/GetListAsync", (Store store) => store.List(Proforma.Table).Select(p => new ProformaListDTO
            {
                Id = Store.IdOf(p), ProformaNo = p["ProformaNo"]?.ToString(), ProformaDate = Date(p, "ProformaDate"), DueDate = Date(p, "DueDate"),
                CustomerName = Customer(store, p)?["CustomerName"]?.ToString(), ContactNumber = Customer(store, p)?["ContactNumber"]?.ToString()
            }));

            // A payment against a sale (or a refund against a sales return): the amount paying, its date, mode, bank and notes.
            app.MapPost("api/Sales/AddPaymentAsync", async (HttpRequest request, Store store) => AddPayment(store, Sales, await Read(request)));
            app.MapPost("api/SalesReturn/AddPaymentAsync", async (HttpRequest request, Store store) => AddPayment(store, SalesReturn, await Read(request)));
        }

        // What the sales not yet paid still owe (the dashboard's pending amount).
        public static decimal Pending(Store store) =>
            store.List(Sales.Table).Where(s => Flag(s, "IsInvoice")).Sum(s => Math.Max(0, Store.Number(s, "TotalAmount") - Paid(store, Sales, s)));

        private static List<JsonObject> Items(Store store, Kind kind, long id) =>
            store.List(kind.ItemTable).Where(i => Store.Number(i, kind.ParentField) == id).ToList();

        private static JsonObject Customer(Store store, JsonObject record) =>
            Store.Number(record, "CustomerId") > 0 ? store.Get("CustomerDetails", (long)Store.Number(record, "CustomerId")) : null;

        // The header's totals from its stored items: taxable amount, tax, round off (to the rupee when asked) and total.
        private static JsonObject Totals(JsonObject header, List<JsonObject> items)
        {
            var taxable = items.Sum(i => Store.Number(i, "NetAmount"));
            var tax = items.Sum(i => Store.Number(i, "TaxAmount"));
            var total = Flag(header, "IsRoundOff") ? Math.Round(taxable + tax, MidpointRounding.AwayFromZero) : taxable + tax;
            header["TaxableAmount"] = taxable;
            header["TotalTax"] = tax;
            header["RoudOffAmount"] = total - taxable - tax;
            header["TotalAmount"] = total;
            return header;
        }

        // The next number of the kind (drafts of sales have their own prefix and count).
        private static void Number(Store store, Kind kind, JsonObject record)
        {
            var draft = kind == Sales && Flag(record, "IsDraft");
            var settings = store.List("Settings").FirstOrDefault();
            var prefix = draft ? settings?["DraftSalesPrefix"]?.ToString() ?? "DR" : kind.PrefixSetting == null ? kind.Prefix : settings?[kind.PrefixSetting]?.ToString() ?? kind.Prefix;
            var code = store.Next($"{kind.Table} {(draft ? "draft" : "number")}");
            record["Code"] = code;
            var number = $"{prefix}{code:00000}";
            record["DCode"] = number;
            record[kind.NumberField] = number;
        }

        // Stores the posted items of the document (new ones added, changed ones updated, left-out ones removed).
        private static List<JsonObject> SaveItems(Store store, Kind kind, long id, JsonArray posted)
        {
            var kept = new List<long>();
            foreach (var item in (posted ?? new JsonArray()).OfType<JsonObject>().Select(i => (JsonObject)i.DeepClone()))
            {
                item[kind.ParentField] = id;
                if (Store.IdOf(item) > 0 && store.Update(kind.ItemTable, item)) kept.Add(Store.IdOf(item));
                else kept.Add(Store.IdOf(store.Add(kind.ItemTable, item)));
            }
            store.Delete(kind.ItemTable, i => Store.Number(i, kind.ParentField) == id && !kept.Contains(Store.IdOf(i)));
            return Items(store, kind, id);
        }

        private static JsonObject Add(Store store, Kind kind, JsonObject record)
        {
            var items = record[kind.ItemsField] as JsonArray;
            record.Remove(kind.ItemsField);
            Number(store, kind, record);
            var added = store.Add(kind.Table, record);
            store.Update(kind.Table, Totals(added, SaveItems(store, kind, Store.IdOf(added), items)));
            // What was paid when the invoice was made: all of it, or the amount typed.
            var paid = Flag(added, "IsFullPaid") ? Store.Number(added, "TotalAmount") : Store.Number(added, "PaymentAmount");
            if (kind.PaymentTable != null && Flag(added, "IsInvoice") && paid > 0)
                store.Add(kind.PaymentTable, new JsonObject
                {
                    [kind.ParentField] = Store.IdOf(added), ["Amount"] = paid, ["PaymentDate"] = added[kind.DateField]?.DeepClone(),
                    ["PaymentMode"] = added["PaymentMode"]?.DeepClone(), ["BankDetailsId"] = Store.Number(added["BankAccounts"] as JsonObject, "Id"),
                    ["Notes"] = added["PaymentDescription"]?.DeepClone()
                });
            return Full(store, kind, Store.IdOf(added));
        }

        private static JsonObject Update(Store store, Kind kind, JsonObject record)
        {
            if (store.Get(kind.Table, Store.IdOf(record)) is not { } stored) return null;
            var items = record[kind.ItemsField] as JsonArray;
            record.Remove(kind.ItemsField);
            foreach (var field in new[] { "Code", "DCode", kind.NumberField })
                record[field] = stored[field]?.DeepClone();
            if (kind == Sales && Flag(stored, "IsDraft") && !Flag(record, "IsDraft"))
                Number(store, kind, record); // a draft made an invoice takes the invoice's next number
            store.Update(kind.Table, Totals(record, SaveItems(store, kind, Store.IdOf(record), items)));
            return Full(store, kind, Store.IdOf(record));
        }

        // The stored document with its items and its stored customer.
        private static JsonObject Full(Store store, Kind kind, long id)
        {
            if (store.Get(kind.Table, id) is not { } record) return null;
            record[kind.ItemsField] = new JsonArray(Items(store, kind, id).ToArray<JsonNode>());
            if (Customer(store, record) is { } customer) record["CustomerDetail"] = customer;
            return record;
        }

        private static decimal Paid(Store store, Kind kind, JsonObject record) =>
            store.List(kind.PaymentTable).Where(p => Store.Number(p, kind.ParentField) == Store.IdOf(record)).Sum(p => Store.Number(p, "Amount"));

        private static IResult AddPayment(Store store, Kind kind, JsonObject posted)
        {
            var id = (long)Store.Number(posted, kind.ParentField);
            if (store.Get(kind.Table, id) is null) return Results.NotFound();
            var method = posted["PaymentMethodDTO"] as JsonObject;
            return Results.Ok(store.Add(kind.PaymentTable, new JsonObject
            {
                [kind.ParentField] = id, ["Amount"] = Store.Number(posted, "AmountPayable"), ["PaymentDate"] = method?["PaymentDate"]?.DeepClone(),
                ["PaymentMode"] = method?["PaymentMode"]?.DeepClone(), ["BankDetailsId"] = Store.Number(method?["BankDetails"] as JsonObject, "Id"),
                ["Notes"] = posted["PaymentNotes"]?.DeepClone()
            }));
        }

        // The list of sales (or returns): customer, amount, what is paid, what is left and the status that follows.
        private static IEnumerable<T> PaidList<T>(Store store, Kind kind) where T : new() => store.List(kind.Table).Select(s =>
        {
            var total = Store.Number(s, "TotalAmount");
            var paid = Paid(store, kind, s);
            var customer = Customer(store, s);
            var row = new JsonObject
            {
                ["Id"] = Store.IdOf(s), ["InvoiceNo"] = s["InvoiceNo"]?.DeepClone(), ["SalesDate"] = s[kind.DateField]?.DeepClone(), ["DueDate"] = s["DueDate"]?.DeepClone(),
                ["CustomerName"] = customer?["CustomerName"]?.DeepClone(), ["ContactNumber"] = customer?["ContactNumber"]?.DeepClone(),
                ["TotalAmount"] = total, ["AmountPaid"] = paid, ["AmountPayable"] = total - paid, ["IsInvoice"] = Flag(s, "IsInvoice"),
                ["PaymentStatus"] = (int)(paid >= total && total > 0 ? PaymentStatusEnum.Paid : paid > 0 ? PaymentStatusEnum.PartialPaid : PaymentStatusEnum.Pending)
            };
            return System.Text.Json.JsonSerializer.Deserialize<T>(row, Store.Json);
        }).ToList();

        // Stands in for the PDF: a small HTML document of the stored document, its customer, items, totals (and payments).
        private static IResult Report(Store store, Kind kind, long id, string title)
        {
            if (Full(store, kind, id) is not { } record) return Results.NotFound();
            string E(object value) => System.Net.WebUtility.HtmlEncode(value?.ToString());
            var html = new StringBuilder($"<html><body><h1>{E(title)} {E(record[kind.NumberField])}</h1>")
                .Append($"<p>Date: {Date(record, kind.DateField):dd/MM/yyyy} Due: {Date(record, "DueDate"):dd/MM/yyyy}</p><p>Customer: {E(record["CustomerDetail"]?["CustomerName"])}</p>")
                .Append("<table><tr><th>Item</th><th>Qty</th><th>Unit price</th><th>Net</th><th>Tax</th><th>Total</th></tr>");
            foreach (var i in Items(store, kind, id))
                html.Append($"<tr><td>{E(i["ItemName"])}</td><td>{Store.Number(i, "Quantity")}</td><td>{Store.Number(i, "Amount")}</td><td>{Store.Number(i, "NetAmount")}</td><td>{Store.Number(i, "TaxAmount")}</td><td>{Store.Number(i, "Total")}</td></tr>");
            html.Append($"</table><p>Taxable: {Store.Number(record, "TaxableAmount")} Tax: {Store.Number(record, "TotalTax")} Round off: {Store.Number(record, "RoudOffAmount")} Total: {Store.Number(record, "TotalAmount")}</p>");
            if (kind.PaymentTable != null)
                html.Append($"<p>Paid: {Paid(store, kind, record)} Balance: {Store.Number(record, "TotalAmount") - Paid(store, kind, record)}</p>");
            html.Append($"<p>{E(record["Notes"]?["Note"])}</p><p>{E(record["TermsAndConditions"]?["Description"])}</p><p>{E(record["Signatures"]?["Signature"])}</p></body></html>");
            return Results.Ok(new HttpFileDTO { FileName = $"{kind.Table}-{record[kind.NumberField]}.html", FileData = Encoding.UTF8.GetBytes(html.ToString()) });
        }
    }
}
