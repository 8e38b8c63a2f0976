// Stand-in: purchases, purchase returns and their payments; godown and supplier entry requests and godown-to-godown
// requests, with their approval. Everything is read from and computed on the stored records.
using System.Text.Json.Nodes;
using NORDADEX.Shared.Enum;
using NORDADEX.Shared.Models;
using static NORDADEX.Server.Store;

namespace NORDADEX.Server
{
    public static class PurchaseRoutes
    {

        public static void MapPurchaseRoutes(this WebApplication app)
        {
            MapBill(app, "Purchase", "PUR-", "PurhcaseItemDTOs", "PurchaseDetailId", "PurchasePayment");
            MapBill(app, "PurchaseReturn", "PR-", "PurhcaseReturnItemDTOs", "PurchaseReturnDetailId", "PurchaseReturnPayment");

            // Godown entries (isrental false) or supplier inwards (true), each with its godown or supplier and vendor as stored.
            app.MapGet("api/PurchaseEntryRequest/GetListAsync/{isrental:bool}", (bool isrental, Store store) =>
            {
                var places = store.List("OutSourceDetails");
                var vendors = store.List("Vendor");
                return store.List("PurchaseEntryRequest").Where(r => Flag(r, "IsRental") == isrental).Select(r =>
                {
                    var place = places.FirstOrDefault(o => Store.IdOf(o) == Store.Number(r, "OutSourceDetailsId"));
                    r["SelectedOutSourceDetail"] = place?.DeepClone();
                    r["OutSourceCompanyName"] = place?["CompanyName"]?.DeepClone();
                    r["SelectedVendorDetail"] = vendors.FirstOrDefault(v => Store.IdOf(v) == Store.Number(r, "VendorId"))?.DeepClone();
                    return r;
                }).ToList();
            });

            // Saving a stored request from its page approves it: the signed-in user and the day are kept with it.
            app.MapPut("api/PurchaseEntryRequest/UpdateAsync", async (HttpContext context, Store store) =>
            {
                var record = await Read(context.Request);
                var user = (string)context.Items["User"];
                var name = store.List<UserDetails>("UserDetails").FirstOrDefault(u => u.Email == user)?.Name ?? user;
                record["ApproverDetails"] = new JsonObject { ["Name"] = name };
                record["ApprovedDate"] = DateTime.Now;
                return store.Update("PurchaseEntryRequest", record) ? Results.Ok(record) : Results.NotFound();
            });

            app.MapGet("api/StockTransferRequest/GetListAsync/{isrental:bool}", (bool isrental, Store store) =>
                store.List("StockTransferRequest").Where(r => Flag(r, "IsRental") == isrental).ToList());
        }

        // A bill table (purchases or returns): numbered on add, its items numbered within the table, its payments in
        // paymentTable (the one made on the bill itself too), its list with the amount paid and the payment status.
        private static void MapBill(WebApplication app, string table, string prefix, string items, string billIdField, string paymentTable)
        {
            app.MapPost($"api/{table}/AddAsync", async (HttpRequest request, Store store) =>
            {
                var record = store.Add(table, await Read(request));
                var id = Store.IdOf(record);
                record["DCode"] = prefix + id;
                record["InvoiceNo"] = prefix + id;
                NumberItems(store, table, items, billIdField, record);
                store.Update(table, record);
                var paid = Flag(record, "IsFullPaid") ? Store.Number(record, "TotalAmount") : Store.Number(record, "PaymentAmount");
                if (paid > 0 && !Flag(record, "IsDraft"))
                    store.Add(paymentTable, Payment(record, id, billIdField, paid, record["InvoiceDate"], record["PaymentMode"], record["PaymentDescription"]));
                return Results.Ok(record);
            });

            app.MapMethods($"api/{table}/UpdateAsync", new[] { "PUT", "POST" }, async (HttpRequest request, Store store) =>
            {
                var record = await Read(request);
                record["InvoiceNo"] = record["DCode"]?.DeepClone();
                NumberItems(store, table, items, billIdField, record);
                return store.Update(table, record) ? Results.Ok(record) : Results.NotFound();
            });

            // A deleted bill takes its payments with it (its items are stored in it).
            app.MapDelete($"api/{table}/DeleteAsync/{{id:long}}", (long id, Store store) =>
            {
                if (!store.Delete(table, id)) return Results.NotFound();
                store.Delete(paymentTable, p => Store.Number(p, billIdField) == id);
                return Results.Ok();
            });

            app.MapDelete($"api/{table}/DeleteItemAsync/{{id:long}}", (long id, Store store) =>
            {
                var bill = store.List(table).FirstOrDefault(b => (b[items] as JsonArray)?.Any(i => Store.IdOf((JsonObject)i) == id) == true);
                if (bill == null) return Results.NotFound();
                var list = (JsonArray)bill[items];
                list.Remove(list.First(i => Store.IdOf((JsonObject)i) == id));
                store.Update(table, bill);
                return Results.Ok();
            });

            // A payment towards a stored bill, dated as the payment dialog says.
            app.MapPost($"api/{table}/AddPaymentAsync", async (HttpRequest request, Store store) =>
            {
                var body = await Read(request);
                var billId = (long)Store.Number(body, billIdField);
                if (store.Get(table, billId) is not { } bill) return Results.NotFound();
                var method = body["PaymentMethodDTO"] as JsonObject;
                var payment = Payment(bill, billId, billIdField, Store.Number(body, "AmountPayable"), method?["PaymentDate"], method?["PaymentMode"], body["PaymentNotes"]);
                payment["BankDetails"] = method?["BankDetails"]?.DeepClone();
                return Results.Ok(store.Add(paymentTable, payment));
            });

            app.MapGet($"api/{table}/GetListAsync", (Store store) =>
            {
                var vendors = store.List("Vendor");
                var payments = store.List(paymentTable);
                return store.List(table).Select(bill =>
                {
                    var id = Store.IdOf(bill);
                    var vendor = vendors.FirstOrDefault(v => Store.IdOf(v) == Store.Number(bill, "VendorId"));
                    var total = Store.Number(bill, "TotalAmount");
                    var paid = payments.Where(p => Store.Number(p, billIdField) == id).Sum(p => Store.Number(p, "AmountPayable"));
                    return new
                    {
                        Id = id,
                        InvoiceNo = bill["InvoiceNo"]?.ToString(),
                        SalesDate = bill["InvoiceDate"]?.DeepClone(),
                        DueDate = bill["DueDate"]?.DeepClone(),
                        VendorName = vendor?["Name"]?.ToString(),
                        ContactNumber = vendor?["PhoneNumber"]?.ToString(),
                        TotalAmount = total,
                        AmountPaid = paid,
                        AmountPayable = total - paid,
                        PaymentStatus = paid <= 0 ? PaymentStatusEnum.Pending : paid >= total ? PaymentStatusEnum.Paid : PaymentStatusEnum.PartialPaid,
                        IsInvoice = Flag(bill, "IsInvoice")
                    };
                }).ToList();
            });
        }

        private static JsonObject Payment(JsonObject bill, long billId, string billIdField, decimal amount, JsonNode date, JsonNode mode, JsonNode notes) => new()
        {
            [billIdField] = billId,
            ["VendorId"] = bill["VendorId"]?.DeepClone(),
            ["AmountPayable"] = amount,
            ["PaymentDate"] = date?.DeepClone(),
            ["PaymentMode"] = mode?.DeepClone(),
            ["PaymentNotes"] = notes?.DeepClone()
        };

        // New items (Id 0) get the next ids of the table's items; every item names its bill.
        private static void NumberItems(Store store, string table, string items, string billIdField, JsonObject record)
        {
            var next = store.List(table).SelectMany(b => (b[items] as JsonArray)?.Select(i => Store.IdOf((JsonObject)i)) ?? Enumerable.Empty<long>()).DefaultIfEmpty(0).Max();
            foreach (var item in (record[items] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
            {
                if (Store.IdOf(item) == 0) item["Id"] = ++next;
                item[billIdField] = Store.IdOf(record);
            }
        }
    }
}
