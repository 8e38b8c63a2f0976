// Stand-in: the dashboard's figures and the invoice balances, computed from the stored records.
using System.Text.Json.Nodes;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Server
{
    public static class DashboardRoutes
    {
        private static bool IsToday(JsonObject record, string field) =>
            record[field] is JsonValue value && (value.TryGetValue(out DateTime date) || DateTime.TryParse(value.ToString(), out date)) && date.Date == DateTime.Today;

        public static void MapDashboardRoutes(this WebApplication app)
        {
            app.MapGet("api/Dashboard/GetDashboardDetails", (Store store) =>
            {
                var customers = store.List("CustomerDetails");
                var advances = store.List("CustomerAdvance");
                var cash = advances
                    .GroupBy(a => (long)Store.Number(a, "CustomerId"))
                    .Select(g =>
                    {
                        var customer = customers.FirstOrDefault(c => Store.IdOf(c) == g.Key);
                        return new CustomerBalanceDTO
                        {
                            CustomerName = customer?["CustomerName"]?.ToString(),
                            CustomerNumber = customer?["ContactNumber"]?.ToString(),
                            Balance = g.Sum(a => a["InOut"]?.ToString() == "Out" ? -Store.Number(a, "Amount") : Store.Number(a, "Amount"))
                        };
                    }).ToList();
                var sites = store.List("SiteLocations");
                var entries = store.List("OutwardTransaction");
                var bills = store.List("CentringInvoice");
                var outwards = entries.Where(o => o["Type"]?.ToString() is null or "OU").ToList();
                var invoices = outwards.Select(o =>
                {
                    var due = DateTime.TryParse(o["DueDate"]?.ToString(), out var date) ? date : DateTime.Today;
                    var customer = customers.FirstOrDefault(c => Store.IdOf(c) == (long)Store.Number(o, "CustomerId"));
                    var site = sites.FirstOrDefault(s => Store.IdOf(s) == (long)Store.Number(o, "SiteLocationId"));
                    return new DashboardInvoiceDTO
                    {
                        OutwardId = Store.IdOf(o),
                        CenteringInvoiceId = (long)Store.Number(o, "CenteringInvoiceId"),
                        CustomerId = (long)Store.Number(o, "CustomerId"),
                        SiteLocationId = (long)Store.Number(o, "SiteLocationId"),
                        DueDate = due,
                        Success = due >= DateTime.Today,
                        CustomerInfo = $"{customer?["CustomerName"]} - {site?["SiteName"]}",
                        AlertMsg = due >= DateTime.Today ? $" due on {due:dd/MM/yyyy}" : $" overdue since {due:dd/MM/yyyy}",
                        OutwardButton = true,
                        InwardButton = true,
                        AdvanceButton = true
                    };
                }).ToList();
                return new DashboardDTO
                {
                    CustomerCount = customers.Count,
                    VendorCount = store.List("Vendor").Count,
                    SalesCount = store.List("Sales").Count,
                    PurchaseCount = store.List("Purchase").Count,
                    SalesPendingAmount = SalesRoutes.Pending(store),
                    TodayCustomerAdvance = advances.Where(a => IsToday(a, "AdvanceDate") && a["InOut"]?.ToString() != "Out").Sum(a => Store.Number(a, "Amount")),
                    TodayCustomerDiscount = store.List("CustomerDiscounts").Where(a => IsToday(a, "AdvanceDate")).Sum(a => Store.Number(a, "Amount")),
                    TodayOutwards = outwards.Count(o => IsToday(o, "OutwardDate")),
                    TodayInwards = entries.Count(o => o["Type"]?.ToString() == "IN" && IsToday(o, "OutwardDate")),
                    TodayInvoices = bills.Count(i => !Store.Flag(i, "IsMonthlyBill") && IsToday(i, "InvoiceDate")),
                    TodayMonthlyInvoices = bills.Count(i => Store.Flag(i, "IsMonthlyBill") && IsToday(i, "CreatedAt")),
                    ExpensesAmount = store.List("ExpenseTransaction").Sum(e => Store.Number(e, "TotalAmount")),
                    TodayPaymentRecipt = store.List("Payments").Where(p => IsToday(p, "PaymentDate") && p["PayINOUT"]?.ToString() == "PayIn").Sum(p => Store.Number(p, "Amount")),
                    InvoiceDTOs = invoices,
                    CashAcBalance = cash,
                    TotalCashAcBalance = cash.Sum(c => c.Balance)
                };
            });

            // The open invoices of a customer's site, as "invoice | balance" for the advance and discount dialogs.
            app.MapGet("api/CentringInvoice/customer/{customerId:long}/siteLocation/{siteLocationId:long}", (long customerId, long siteLocationId, Store store) =>
                store.List("CentringInvoice")
                    .Where(i => Store.Number(i, "CustomerId") == customerId && Store.Number(i, "CustomerSiteId") == siteLocationId && InvoiceRoutes.Balance(store, i) > 0)
                    .Select(i => new DropDownDTO { Value = Store.IdOf(i), Text = $"{Store.IdOf(i)} | {InvoiceRoutes.Balance(store, i)}" }));
        }
    }
}
