/*
 * Tests for the report pages and the account and report endpoints. Each test first stores its
 * records through Add and then either renders a page or posts straight to an endpoint. Page tests
 * drive MudBlazor pickers and buttons, then check one of two results: the table markup, the
 * snackbar text, or the document the page sent through the jsOpenIntoNewTab interop call, which
 * Opened decodes. Endpoint tests check net balances or the decoded report file against totals
 * worked out by hand from the stored amounts.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using Bunit;
using MudBlazor;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using Xunit;
using Pages = NORDADEX.Client.Pages;

namespace NORDADEX.Tests
{
    /// <summary>
    /// Every test builds its own customers, vendors and transactions, and relies on them to find
    /// its rows.
    /// </summary>
    public class ReportTests : PageTest
    {
        public ReportTests(StandIn standIn) : base(standIn) { }

        // The document the page last opened in a new tab.
        private string Opened() => Encoding.UTF8.GetString(Convert.FromBase64String((string)JSInterop.Invocations.Last(i => i.Identifier == "jsOpenIntoNewTab").Arguments[1]));

        /// <summary>
        /// Sets an autocomplete's value the way a user selection would, by raising ValueChanged
        /// rather than setting the property, so the page's own change handler runs.
        /// </summary>
        private static void Pick<TPage, T>(IRenderedComponent<TPage> page, string label, T item) where TPage : class, Microsoft.AspNetCore.Components.IComponent
        {
            // The picker is found by its visible label. First throws if no autocomplete of item
            // type T carries that label, so T must match the page's item type exactly.
            var picker = page.FindComponents<MudAutocomplete<T>>().First(a => a.Instance.Label == label);
            Act(page, () => picker.Instance.ValueChanged.InvokeAsync(item));
        }

        /// <summary>
        /// Raises DateChanged on the date picker with the given label. A null date is passed
        /// through unchanged, which lets a test clear a date.
        /// </summary>
        private static void Date<TPage>(IRenderedComponent<TPage> page, string label, DateTime? date) where TPage : class, Microsoft.AspNetCore.Components.IComponent
        {
            var picker = page.FindComponents<MudDatePicker>().First(d => d.Instance.Label == label);
            Act(page, () => picker.Instance.DateChanged.InvokeAsync(date));
        }

        // A customer's site with an outward of a material dated days ago; gives the ids.
        private (long Customer, long Site, long Material, long Outward) Outward(string customer, string site, decimal qty, int daysAgo = 0)
        {
            var c = Add("CustomerDetails", new { CustomerName = customer, ContactNumber = "9840000000", ContactPerson = customer });
            var s = Add("SiteLocations", new { CustomerId = c, SiteName = site });
            var m = Add("MaterialMasters", new { MaterialName = $"Prop of {site}" });
            return (c, s, m, Add("OutwardTransaction", new { Type = "OU", DraftCode = $"OU-{site}", CustomerId = c, SiteLocationId = s, OutwardDate = DateTime.Today.AddDays(-daysAgo), InOutwardItemDTOs = new[] { new { MaterialId = m, Qty = qty } } }));
        }

        /// <summary>
        /// Books an inward against an existing outward for one material and returns the new
        /// inward's id. The number becomes the draft code that reports show.
        /// </summary>
        private long Inward(long outward, long material, decimal qty, string number, int daysAgo = 0) =>
            Add("OutwardTransaction", new { Type = "IN", DraftCode = number, OutwardId = outward, OutwardDate = DateTime.Today.AddDays(-daysAgo), InOutwardItemDTOs = new[] { new { MaterialId = material, Qty = qty } } });

        /// <summary>
        /// The response status is not checked, so a failed request shows up as a deserialisation
        /// error or a null result rather than an HTTP error.
        /// </summary>
        private async Task<T> Post<T>(string url, object body) => await (await Client().PostAsJsonAsync(url, body)).Content.ReadFromJsonAsync<T>();

        [Fact]
        public void A_range_picked_in_the_range_picker_reaches_its_parent()
        {
            // Stays null unless the component forwards the inner picker's range to
            // DateRangeChanged.
            DateRange picked = null;
            var range = new DateRange(new DateTime(2026, 11, 1), new DateTime(2026, 11, 30));
            RenderProviders();
            var cut = Render<NORDADEX.Client.Components.BlazerDataRangePicker>(p => p.Add(x => x.DateRangeChanged, r => picked = r));
            Act(cut, () => cut.FindComponent<MudDateRangePicker>().Instance.DateRangeChanged.InvokeAsync(range));
            Assert.Equal(range, picked);
        }

        [Fact]
        public void Report_opens_the_chosen_report_of_the_customer_and_warns_when_the_dates_hold_nothing()
        {
            var (customer, _, material, outward) = Outward("Ravi Builders", "Anna Nagar", 40m);
            Inward(outward, material, 15m, "IN-R1");
            RenderProviders();
            var page = Render<Pages.Report.Report>();
            // The From Date field appears only once the page has loaded its settings; acting
            // earlier would race that load.
            page.WaitForAssertion(() => Assert.Contains("From Date", page.Markup)); // the settings are read
            // The radio is chosen by clicking the input inside the label whose text is Inward,
            // which switches the report type to the inward report.
            Act(page, () => page.FindAll("label.mud-radio").First(l => l.TextContent.Trim() == "Inward").QuerySelector("input").Click());
            Pick(page, "Customers(s)", new CustomerDetail { Id = customer, CustomerName = "Ravi Builders" });
            Act(page, () => Button(page, "View").Click());
            // The 15 on this row is the inward's own quantity, not the 40 that went out.
            page.WaitForAssertion(() => Assert.Contains("<td>IN-R1</td><td>Ravi Builders</td><td>Anna Nagar</td><td>Prop of Anna Nagar</td><td>15</td>", Opened()));
            Assert.StartsWith("<html><body><h1>Inward Report</h1>", Opened());

            // Both records are dated today, so a range in a past month holds nothing and the page
            // warns instead of opening a tab.
            Date(page, "From Date", new DateTime(2020, 1, 1));
            Date(page, "To Date", new DateTime(2020, 1, 31));
            Act(page, () => Button(page, "View").Click());
            Snackbars.WaitForAssertion(() => Assert.Contains("No records for this Inward report", Snackbars.Markup));
        }

        [Fact]
        public void Customer_and_vendor_accounts_show_what_is_owed_warn_for_a_party_with_no_records_and_open_a_statement()
        {
            var customer = Add("CustomerDetails", new { CustomerName = "Selvam Infra", ContactNumber = "9840011111", ContactPerson = "Selvam" });
            var idle = Add("CustomerDetails", new { CustomerName = "Idle Traders", ContactNumber = "9840022222", ContactPerson = "Idle" });
            var invoice = Add("CentringInvoice", new { CustomerId = customer, InvoiceDate = DateTime.Today, TotalAmount = 200m, TaxAmount = 36m });
            Add("CustomerAdvance", new { Type = "CAV", CustomerId = customer, CenteringInvoiceDetailId = invoice, AdvanceDate = DateTime.Today, Amount = 150m, InOut = "In" });
            RenderProviders();
            var page = Render<Pages.Report.CustomerWise>();
            // Balance is the invoice total plus tax less the advance: 200 + 36 − 150 = 86.
            page.WaitForAssertion(() => Assert.Contains("₹86.00", Row(page, "Selvam Infra").TextContent));
            Pick(page, "Customers(s)", new CustomerDetail { Id = idle, CustomerName = "Idle Traders" });
            // Choosing another party filters the list, so the first customer's row drops out.
            page.WaitForAssertion(() => Assert.DoesNotContain("Selvam Infra", page.Markup));
            Act(page, () => Button(page, "Pdf").Click());
            // The warning names the picked party and no tab is opened.
            Snackbars.WaitForAssertion(() => Assert.Contains("No records for Idle Traders", Snackbars.Markup));
            Pick(page, "Customers(s)", new CustomerDetail { Id = customer, CustomerName = "Selvam Infra" });
            Act(page, () => Button(page, "Pdf").Click());
            page.WaitForAssertion(() => Assert.Contains("<h1>Customer Statement Selvam Infra</h1><table><tr><th>Balance</th><td>86</td>", Opened()));

            var vendor = Add("Vendor", new { Name = "Kaveri Steel", PhoneNumber = "9444011111", Company = "Kaveri Steel Pvt", OpeningBalance = 1000m });
            Add("Purchase", new { VendorId = vendor, InvoiceNo = "PUR-K1", InvoiceDate = DateTime.Today, TotalAmount = 5000m });
            var vendors = Render<Pages.Report.VendorWise>();
            // The opening balance is added to the purchase: 1000 + 5000 = 6000.
            vendors.WaitForAssertion(() => Assert.Contains("₹6000.00", Row(vendors, "Kaveri Steel").TextContent));
            Pick(vendors, "Vendor(s)", new Vendor { Id = vendor, Name = "Kaveri Steel" });
            Act(vendors, () => Button(vendors, "Pdf").Click());
            // The statement row shows 0 debit, 5000 credit, and a running balance of 6000 that
            // includes the opening balance.
            vendors.WaitForAssertion(() => Assert.Contains("<td>Purchase PUR-K1</td><td>0</td><td>5000</td><td>6000</td>", Opened()));
        }

        [Fact]
        public void Inward_book_refuses_an_empty_from_date_then_lists_the_customer_s_inwards_of_the_dates()
        {
            var (customer, _, material, outward) = Outward("Book Customer", "Guindy", 30m, daysAgo: 20);
            Inward(outward, material, 10m, "IN-B1", daysAgo: 3);
            Inward(outward, material, 5m, "IN-B0", daysAgo: 15);
            var other = Outward("Other Customer", "Porur", 9m);
            Inward(other.Outward, other.Material, 9m, "IN-B2");
            RenderProviders();
            var page = Render<Pages.Report.Transaction.InwardBook>();
            // Clearing the from date must be refused before any query, with the same message used
            // for a from date after the to date.
            Date(page, "From Date", null);
            Act(page, () => Button(page, "View").Click());
            Snackbars.WaitForAssertion(() => Assert.Contains("Choose a from date on or before the to date", Snackbars.Markup));

            // Seven days back covers IN-B1 (three days old) but not IN-B0 (fifteen days). The
            // customer filter also leaves out IN-B2, which belongs to the other customer.
            Date(page, "From Date", DateTime.Today.AddDays(-7));
            var select = page.FindComponents<MudSelect<long>>().First(s => s.Instance.Label == "Customer");
            Act(page, () => select.Instance.ValueChanged.InvokeAsync(customer));
            Act(page, () => Button(page, "View").Click());
            // The first cell of the row is left out of the comparison; the remaining cells are the
            // number, customer, site, material and quantity.
            page.WaitForAssertion(() => Assert.Equal(new[] { "IN-B1", "Book Customer", "Guindy", "Prop of Guindy", "10" },
                Row(page, "IN-B1").QuerySelectorAll("td").Skip(1).Select(td => td.TextContent.Trim())));
            Assert.Single(page.FindAll("tbody tr"));
        }

        [Fact]
        public async Task Customer_account_bills_invoices_with_tax_and_charges_and_sales_less_payments_discounts_and_returns_but_not_expenses()
        {
            var customer = Add("CustomerDetails", new { CustomerName = "Account Customer" });
            // Invoice billed amount is total plus tax plus freight: 100 + 18 + 10 = 128.
            var invoice = Add("CentringInvoice", new { CustomerId = customer, TotalAmount = 100m, TaxAmount = 18m, TotalFreightCharges = 10m });
            Add("CustomerDiscounts", new { CustomerId = customer, CenteringInvoiceDetailId = invoice, Amount = 8m });
            var sale = Add("Sales", new { CustomerId = customer, IsInvoice = true, InvoiceNo = "SL-1", TotalAmount = 500m });
            // A sale with IsInvoice false is left out of the account, so its 999 never appears in
            // the expected sum.
            Add("Sales", new { CustomerId = customer, IsInvoice = false, TotalAmount = 999m });
            Add("SalesPayment", new { SalesDetailId = sale, Amount = 200m });
            var back = Add("SalesReturn", new { CustomerId = customer, TotalAmount = 50m });
            Add("SalesReturnPayment", new { SalesReturnDetailId = back, Amount = 50m });
            Add("Payments", new { CustomerId = customer, PayINOUT = "PayIn", Amount = 100m });
            // An expense payout is not counted against the customer, so the 70 is absent from the
            // expected net.
            Add("Payments", new { CustomerId = customer, PayINOUT = "PayOut", IsExpensesBill = true, Amount = 70m });

            var account = await Post<List<CustomerWiseDTO>>("api/AccountReports/GetAllCustomerAsync", new AccountReportRequest { CustomerId = customer });

            // 128 − 8 discount + 500 sale − 200 sale payment − 50 return + 50 return payment − 100
            // payment in = 320.
            Assert.Equal(128m - 8m + 500m - 200m - 50m + 50m - 100m, Assert.Single(account).NetAmount);
        }

        [Fact]
        public async Task Vendor_account_adds_the_opening_balance_and_takes_payments_made_on_the_payment_page()
        {
            var vendor = Add("Vendor", new { Name = "Account Vendor", OpeningBalance = 1000m });
            Add("Purchase", new { VendorId = vendor, TotalAmount = 5000m });
            Add("PurchaseReturn", new { VendorId = vendor, TotalAmount = 500m });
            Add("PurchasePayment", new { VendorId = vendor, AmountPayable = 1500m });
            Add("Payments", new { VendorId = vendor, PayINOUT = "PayOut", Amount = 1000m });
            Add("Payments", new { VendorId = vendor, PayINOUT = "PayIn", Amount = 200m });
            Add("Payments", new { VendorId = vendor, PayINOUT = "PayOut", IsExpensesBill = true, Amount = 70m });

            var account = await Post<List<VendorWiseDTO>>("api/AccountReports/GetAllVendorAsync", new AccountReportRequest { VendorId = vendor });

            // Opening 1000 + purchase 5000 − return 500 − purchase payment 1500 − payout 1000 +
            // pay-in 200 = 3200. The 70 expense payout is not counted.
            Assert.Equal(1000m + 5000m - 500m - 1500m - 1000m + 200m, Assert.Single(account).NetAmount);
        }

        [Fact]
        public async Task Customer_stock_is_what_went_out_to_the_chosen_sites_less_what_came_back()
        {
            var (customer, site, material, outward) = Outward("Stock Customer", "Tambaram", 40m);
            Inward(outward, material, 15m, "IN-S1");
            var second = Add("SiteLocations", new { CustomerId = customer, SiteName = "Chromepet" });
            // A CUS transaction to the second site counts as stock sent there, alongside the OU
            // outward.
            Add("OutwardTransaction", new { Type = "CUS", CustomerId = customer, SiteLocationId = second, InOutwardItemDTOs = new[] { new { MaterialId = material, Qty = 7m } } });
            // The report entry is taken from the list ReportDD builds, by its Value, so the test
            // uses the same name, text and flags the page would.
            var report = new ReportDTO { CustomerId = customer, ReportDD = new ReportDD().GetReportDD().Single(r => r.Value == "CustomerStock") };

            var all = Encoding.UTF8.GetString((await Post<HttpFileDTO>("api/Report/GetReport", report)).FileData);
            // Limiting the report to the first site must drop the second site's rows entirely.
            report.SelectedMultiSiteLocations = new[] { new SiteLocations { Id = site } };
            var chosen = Encoding.UTF8.GetString((await Post<HttpFileDTO>("api/Report/GetReport", report)).FileData);

            // Stock at the first site is 40 sent out less 15 returned = 25.
            Assert.Contains("<td>Tambaram</td><td>Prop of Tambaram</td><td>25</td>", all);
            Assert.Contains("<td>Chromepet</td><td>Prop of Tambaram</td><td>7</td>", all);
            Assert.DoesNotContain("Chromepet", chosen);
        }

        [Fact]
        public async Task Invoice_report_keeps_day_or_month_bills_and_can_date_records_by_when_they_were_stored()
        {
            var customer = Add("CustomerDetails", new { CustomerName = "Bill Customer" });
            Add("CentringInvoice", new { CustomerId = customer, DraftCode = "INV-D", InvoiceDate = new DateTime(2025, 1, 10), TotalAmount = 100m });
            Add("CentringInvoice", new { CustomerId = customer, DraftCode = "INV-M", IsMonthlyBill = true, FromDate = new DateTime(2025, 1, 1), TotalAmount = 300m });
            var dd = new ReportDD().GetReportDD().Single(r => r.Value == "Invoice");
            // The chosen report entry is copied into a new ReportDD so each call can set
            // FilterIncludeAuditFieldFilter on its own. A null FileData becomes an empty array, so
            // an empty result decodes to "".
            async Task<string> Report(string dayOrMonth, bool stored) => Encoding.UTF8.GetString((await Post<HttpFileDTO>("api/Report/GetReport", new ReportDTO
            {
                CustomerId = customer, FromDate = new DateTime(2025, 1, 1), ToDate = new DateTime(2025, 1, 31), DayOrMonthFilter = dayOrMonth,
                ReportDD = new ReportDD { Value = dd.Value, Text = dd.Text, ReportName = dd.ReportName, FilterIncludeAuditFieldFilter = stored }
            })).FileData ?? Array.Empty<byte>());

            // The Day filter keeps only the bill with an InvoiceDate in range. The monthly bill is
            // matched by its FromDate under Month or All.
            Assert.Contains("INV-D", await Report("Day", false));
            Assert.DoesNotContain("INV-M", await Report("Day", false));
            Assert.DoesNotContain("INV-D", await Report("Month", false));
            Assert.Contains("INV-M", await Report("All", false));
            // With the stored-date filter on, records are dated by when they were saved, so none
            // fall in the requested range.
            Assert.Equal("", await Report("All", true)); // both were stored today, not in January 2025
        }
    }
}
