// Stand-in: payments, expense transactions and loans beyond the generic CRUD, computed from the stored records:
// numbers from the settings' prefixes, the payment lists with their parties and expenses, what each expense has
// been paid and still owes, and each loan's amount less the loan payments that name its loan number.
using System.Text.Json;
using System.Text.Json.Nodes;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Enum;
using static NORDADEX.Server.Store;

namespace NORDADEX.Server
{
    public static class PaymentRoutes
    {
        public static void MapPaymentRoutes(this WebApplication app)
        {
            // A payment is stored as posted, numbered from the payment prefix, with its party's ids and its date.
            app.MapPost("api/Payments/AddAsync", async (HttpRequest request, Store store) =>
                Results.Ok(AddPayment(store, await Read(request), InvoiceRoutes.Setting(store, app.Configuration, "PaymentPrefix"))));

            app.MapMethods("api/Payments/UpdateAsync", new[] { "PUT", "POST" }, async (HttpRequest request, Store store) =>
            {
                var posted = await Read(request);
                if (store.Get("Payments", Id(posted, "PaymentsId")) is not { } payment) return Results.NotFound();
                var number = payment["DraftCode"]?.DeepClone();
                foreach (var (key, value) in posted)
                    payment[key] = value?.DeepClone();
                payment["DraftCode"] = number;
                store.Update("Payments", Parties(payment));
                return Results.Ok(payment);
            });

            app.MapGet("api/Payments/GetDataAsync/{id:long}", (long id, Store store) =>
            {
                if (store.Get("Payments", id) is not { } payment) return Results.NotFound();
                payment["PaymentsId"] = id;
                return Results.Ok(payment);
            });

            app.MapGet("api/Payments/GetListAsync", (Store store) => Payments(store, null));
            app.MapGet("api/Payments/Customer/GetListAsync/{id:long}", (long id, Store store) => Payments(store, id));
            app.MapGet("api/Payments/GetListAsync/{type:int}", (int type, Store store) => Payments(store, null, type));
            app.MapGet("api/Payments/Customer/GetListAsync/{id:long}/{type:int}", (long id, int type, Store store) => Payments(store, id, type));

            // An expense is numbered from the expenses prefix; marked as paid, it is paid in full by one payment.
            app.MapPost("api/ExpenseTransaction/AddAsync", async (HttpRequest request, Store store) =>
            {
                var expense = store.Add("ExpenseTransaction", Parties(await Read(request)));
                expense["ExpenseDetailId"] = Store.IdOf(expense);
                expense["DraftCode"] = $"{InvoiceRoutes.Setting(store, app.Configuration, "ExpensesPrefix")}{Store.IdOf(expense)}";
                store.Update("ExpenseTransaction", expense);
                if (expense["IsPaidTransaction"] is JsonValue paid && paid.GetValue<bool>())
                    AddPayment(store, ExpensePayment(expense, Store.Number(expense, "TotalAmount"), expense), InvoiceRoutes.Setting(store, app.Configuration, "PaymentPrefix"));
                return Results.Ok(expense);
            });

            app.MapMethods("api/ExpenseTransaction/UpdateAsync", new[] { "PUT", "POST" }, async (HttpRequest request, Store store) =>
            {
                var expense = Parties(await Read(request));
                expense["Id"] = Id(expense, "ExpenseDetailId");
                expense["DraftCode"] = store.Get("ExpenseTransaction", Store.IdOf(expense))?["DraftCode"]?.DeepClone();
                expense.Remove("PaymentsInOutDTOs");
                return store.Update("ExpenseTransaction", expense) ? Results.Ok(expense) : Results.NotFound();
            });

            // Pays the amount typed as AmountPayable towards the stored expense.
            app.MapPost("api/ExpenseTransaction/AddPaymentAsync", async (HttpRequest request, Store store) =>
            {
                var posted = await Read(request);
                if (store.Get("ExpenseTransaction", Id(posted, "ExpenseDetailId")) is not { } expense) return Results.NotFound();
                return Results.Ok(AddPayment(store, ExpensePayment(expense, Store.Number(posted, "AmountPayable"), posted), InvoiceRoutes.Setting(store, app.Configuration, "PaymentPrefix")));
            });

            app.MapGet("api/ExpenseTransaction/GetListAsync", (Store store) => Expenses(store, null));
            app.MapGet("api/ExpenseTransaction/Customer/GetListAsync/{id:long}", (long id, Store store) => Expenses(store, id));

            // A loan without a number takes the next one; its amount is shown less what its loan payments paid.
            app.MapPost("api/Loan/AddAsync", async (HttpRequest request, Store store) =>
            {
                var loan = await Read(request);
                if (Store.Number(loan, "LoanNo") <= 0)
                    loan["LoanNo"] = store.List("Loan").Select(l => Store.Number(l, "LoanNo")).DefaultIfEmpty(0).Max() + 1;
                return Results.Ok(store.Add("Loan", loan));
            });

            app.MapMethods("api/Loan/UpdateAsync", new[] { "PUT", "POST" }, async (HttpRequest request, Store store) =>
            {
                var loan = await Read(request);
                loan["LoanAmount"] = Store.Number(loan, "LoanAmount") + Paid(store, loan);
                return store.Update("Loan", loan) ? Results.Ok(loan) : Results.NotFound();
            });

            app.MapGet("api/Loan/GetListAsync", (Store store) => WithEmployee(store, "Loan").Select(loan =>
            {
                loan["LoanAmount"] = Store.Number(loan, "LoanAmount") - Paid(store, loan);
                return loan;
            }));

            app.MapGet("api/LoanPayment/GetListAsync", (Store store) => WithEmployee(store, "LoanPayment"));
        }



        // A stored date, whether it came as JSON text or was set here; dates set here are kept as text.
        private static DateTime? Date(JsonNode value) =>
            value is JsonValue v && v.TryGetValue(out DateTime date) || DateTime.TryParse(value?.ToString(), out date) ? date : null;

        // The customer, vendor and category ids of the objects the forms pick; a payment's date is the one its method names.
        private static JsonObject Parties(JsonObject record)
        {
            foreach (var (picked, field) in new[] { ("CustomerDetail", "CustomerId"), ("Vendor", "VendorId"), ("Category", "CategoryId") })
                if (record[picked] is JsonObject item && Store.IdOf(item) > 0)
                    record[field] = Store.IdOf(item);
            record["PaymentDate"] = (Date(record["PaymentMethodDTO"]?["PaymentDate"]) ?? Date(record["PaymentDate"]))?.ToString("o");
            return record;
        }

        private static JsonObject AddPayment(Store store, JsonObject payment, string prefix)
        {
            var added = store.Add("Payments", Parties(payment));
            added["DraftCode"] = $"{prefix}{Store.IdOf(added)}";
            store.Update("Payments", added);
            return added;
        }

        // A payment out towards an expense, with the method, date and notes of the form that pays it.
        private static JsonObject ExpensePayment(JsonObject expense, decimal amount, JsonObject form)
        {
            var payment = Store.Parse("{}");
            payment["PayINOUT"] = "PayOut";
            payment["IsExpensesBill"] = true;
            payment["ExpenseDetailId"] = Store.IdOf(expense);
            payment["Amount"] = amount;
            payment["CustomerDetail"] = expense["CustomerDetail"]?.DeepClone();
            payment["Vendor"] = expense["Vendor"]?.DeepClone();
            payment["PaymentMethodDTO"] = form["PaymentMethodDTO"]?.DeepClone();
            payment["PaymentDate"] = (Date(form["PaymentMethodDTO"]?["PaymentDate"]) ?? Date(expense["ExpenseDate"]) ?? DateTime.Now).ToString("o");
            payment["Notes"] = form == expense ? form["PaymentMethodDTO"]?["Description"]?.DeepClone() : form["Notes"]?.DeepClone();
            return payment;
        }

        // A stored payment is paid: none waits pending, and a cancelled one is deleted.
        private static List<PaymentsListDTO> Payments(Store store, long? customerId, int status) =>
            status == (int)PaymentStatusEnum.Paid ? Payments(store, customerId) : new List<PaymentsListDTO>();

        private static List<PaymentsListDTO> Payments(Store store, long? customerId)
        {
            var customers = store.List("CustomerDetails");
            var vendors = store.List("Vendor");
            var expenses = store.List("ExpenseTransaction");
            string Name(List<JsonObject> table, JsonObject payment, string field, string name) =>
                table.FirstOrDefault(r => Store.IdOf(r) == Id(payment, field) && Store.IdOf(r) > 0)?[name]?.ToString();
            return store.List("Payments").Where(p => customerId == null || Id(p, "CustomerId") == customerId).Select(p =>
            {
                var expense = expenses.FirstOrDefault(e => Store.IdOf(e) == Id(p, "ExpenseDetailId"));
                return new PaymentsListDTO
                {
                    Id = Store.IdOf(p),
                    Amount = Store.Number(p, "Amount"),
                    PayInOutStatus = p["PayINOUT"]?.ToString() == "PayOut" ? "PAY OUT" : "PAY IN",
                    PaymentMode = p["PaymentMethodDTO"]?["PaymentMode"]?.ToString(),
                    DraftCode = p["DraftCode"]?.ToString(),
                    PaymentDate = Date(p["PaymentDate"]) ?? DateTime.MinValue,
                    CustomerName = Name(customers, p, "CustomerId", "CustomerName"),
                    VendorName = Name(vendors, p, "VendorId", "Name"),
                    ExDraftCode = expense?["DraftCode"]?.ToString(),
                    ExpenseDate = Date(expense?["ExpenseDate"]),
                    Notes = p["Notes"]?.ToString(),
                    CreatedAt = Date(p["CreatedAt"])
                };
            }).ToList();
        }

        private static List<ExpenseDetailDTO> Expenses(Store store, long? customerId)
        {
            var payments = store.List("Payments");
            return store.List("ExpenseTransaction").Where(e => customerId == null || Id(e, "CustomerId") == customerId).Select(e =>
            {
                var expense = e.Deserialize<ExpenseDetailDTO>(Store.Json);
                expense.PaymentsInOutDTOs = payments.Where(p => Id(p, "ExpenseDetailId") == Store.IdOf(e)).Select(p =>
                {
                    var payment = p.Deserialize<PaymentInOutDTO>(Store.Json);
                    payment.PaymentsId = Store.IdOf(p);
                    payment.PaymentMode = payment.PaymentMethodDTO?.PaymentMode;
                    payment.DisplayNote = payment.Notes;
                    return payment;
                }).ToList();
                expense.AmountPaid = expense.PaymentsInOutDTOs.Sum(p => p.Amount);
                expense.AmountPayable = expense.TotalAmount - expense.AmountPaid;
                return expense;
            }).ToList();
        }

        private static decimal Paid(Store store, JsonObject loan) =>
            store.List("LoanPayment").Where(p => Store.Number(p, "LoanNo") == Store.Number(loan, "LoanNo")).Sum(p => Store.Number(p, "PaymentAmount"));

        private static List<JsonObject> WithEmployee(Store store, string table)
        {
            var employees = store.List("EmpDetails");
            var records = store.List(table);
            foreach (var record in records)
                record["EmployeeDetails"] = employees.FirstOrDefault(e => Store.IdOf(e) == Id(record, "EmpDetailId") && Store.IdOf(e) > 0)?.DeepClone();
            return records;
        }
    }
}
