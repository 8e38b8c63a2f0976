/*
 * Drives the billing pages and their server routes end to end. Each test seeds customers, sites,
 * materials, outward and return entries, invoices, payments or discounts into StandIn.Store
 * through Add. It then renders a MudBlazor page with bUnit, acts on it as a user would, and checks
 * the markup, the snackbars, the JavaScript calls the page made or the rows left in the store. All
 * dates are offsets from the first day of the current month, so amounts that depend on its length
 * are written in terms of Days. Some tests skip the pages and call the HTTP routes through
 * Client() to pin down billing rules: how returns are matched to outwards, how bills are numbered,
 * and how balances and running statements are computed.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using AngleSharp.Dom;
using Bunit;
using MudBlazor;
using NORDADEX.Shared.DTO;
using NORDADEX.Server;
using NORDADEX.Shared.Models;
using Xunit;
using Transactions = NORDADEX.Client.Pages.Transactions;

namespace NORDADEX.Tests
{
    // Outwards and returns are stored as the stock routes store them (table OutwardTransaction, Type OU / IN).
    public class InvoiceTests : PageTest
    {
        public InvoiceTests(StandIn standIn) : base(standIn) { }

        /// <summary>
        /// First day of the current month. Every seeded date is an offset from it, so each run
        /// bills the month it runs in.
        /// </summary>
        private static readonly DateTime Month = new(DateTime.Today.Year, DateTime.Today.Month, 1);
        /// <summary>
        /// Length of that month, 28 to 31. The GST expectations scale with it; for example, 100
        /// pieces at rate 1 over a 30-day month come to 3000.
        /// </summary>
        private static readonly int Days = DateTime.DaysInMonth(Month.Year, Month.Month);

        /// <summary>
        /// Seeds a customer of type CreditNote, a tax at the given GST rate, one site, and one
        /// material of rate 2 bound to that tax, and returns the three ids. Each call adds its own
        /// tax and material rows, so two sites never share a material.
        /// </summary>
        private (long Customer, long Site, long Material) Site(string customer, string site, decimal gst = 0)
        {
            var c = Add("CustomerDetails", new { CustomerName = customer, ContactNumber = "9840012345", CustomerType = "CreditNote" });
            var tax = Add("Taxs", new Taxs { TaxName = $"GST {gst}", GST = gst });
            return (c, Add("SiteLocations", new { CustomerId = c, SiteName = site }), Add("MaterialMasters", new { MaterialName = "Steel Prop", Rate = 2m, TaxId = tax }));
        }

        /// <summary>
        /// Stores one monthly-bill outward or return with a single item directly in the table. The
        /// day is an offset from Month and may be negative, which dates the entry before the
        /// period. The DraftCode joins type, day and qty with hyphens, so Entry(s, "OU", -5, 10) is
        /// numbered "OU--5-10". A nonzero outward links a return to the outward it brings back.
        /// </summary>
        private long Entry((long Customer, long Site, long Material) s, string type, int day, decimal qty, decimal rate = 0, bool tax = false, long outward = 0, decimal freight = 0) =>
            Add("OutwardTransaction", new
            {
                Type = type, DraftCode = $"{type}-{day}-{qty}", CustomerId = s.Customer, SiteLocationId = s.Site, OutwardDate = Month.AddDays(day), OutwardId = outward,
                IsMonthlyBill = true, IsOutwardTaxBill = tax, FreightCharges = freight, InOutwardItemDTOs = new[] { new { MaterialId = s.Material, Qty = qty, ManualRate = rate } }
            });

        /// <summary>
        /// Without a number this stores a day invoice running from Month to the next day. With a
        /// number it stores a monthly invoice covering the whole month under that DraftCode, which
        /// is the code the monthly pages list by.
        /// </summary>
        private long Invoice((long Customer, long Site, long Material) s, decimal amount, string number = null) => Add("CentringInvoice", number == null
            ? new CentringInvoiceDTO { CustomerId = s.Customer, CustomerSiteId = s.Site, FromDate = Month, ToDate = Month.AddDays(1), TotalAmount = amount }
            : new CentringInvoiceDTO { CustomerId = s.Customer, CustomerSiteId = s.Site, FromDate = Month, ToDate = Month.AddMonths(1).AddDays(-1), TotalAmount = amount, IsMonthlyBill = true, DraftCode = number });

        /// <summary>
        /// Toolbar buttons of a page, in document order. The tests address them by position (2, 3,
        /// 4, 5), so reordering the toolbar changes which action each index triggers.
        /// </summary>
        private static IElement[] Tools<T>(IRenderedComponent<T> page) where T : Microsoft.AspNetCore.Components.IComponent =>
            page.FindAll(".mud-grid-item > button").ToArray();

        // Picks a select's value and waits for what the page does with it (loading the next select's items).
        private static void Pick<TValue>(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> cut, string label, TValue value)
        {
            // The select is found by Label among selects whose value type is exactly TValue, so a
            // long-valued select must be picked with a long. The ValueChanged task is captured
            // inside Act and waited on outside it for up to 15 seconds, so the page's follow-up
            // loading runs before the test continues.
            Task done = null;
            Act(cut, () => done = cut.FindComponents<MudSelect<TValue>>().First(s => s.Instance.Label == label).Instance.ValueChanged.InvokeAsync(value));
            done.Wait(TimeSpan.FromSeconds(15));
        }

        // Waits until the page or dialog has loaded what it shows (its overlay is gone).
        private static void Ready(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> cut, string form = ".mud-dialog form") =>
            cut.WaitForAssertion(() => { Assert.NotEmpty(cut.FindAll(form)); Assert.Empty(cut.FindAll($"{form} .mud-overlay")); });

        // Waits for what no render announces (a file the page opened, a record stored).
        private static void Eventually(Action assertion)
        {
            // Retries the assertion every 100 ms. The filter stops catching once tries reaches
            // 150, so the 151st failure propagates and the wait tops out near 15 seconds.
            for (var tries = 0; ; tries++)
                try { assertion(); return; }
                catch (Exception) when (tries < 150) { Thread.Sleep(100); }
        }

        /// <summary>
        /// Returns the text of the last JavaScript call with this identifier. The second argument
        /// is either raw bytes or a base64 string, decoded as UTF-8. When no such call exists yet
        /// it returns an empty string, so an Assert.Contains inside Eventually keeps retrying
        /// instead of failing on null.
        /// </summary>
        private string Opened(string identifier) => JSInterop.Invocations.Where(i => i.Identifier == identifier)
            .Select(i => System.Text.Encoding.UTF8.GetString(i.Arguments[1] as byte[] ?? Convert.FromBase64String((string)i.Arguments[1]))).LastOrDefault() ?? "";

        /// <summary>
        /// A day invoice of 1500 with a 400 payment shows Partial Paid, and a second site's 900
        /// invoice paid in full shows Paid. The report opened from the success button carries 1100,
        /// which is 1500 less the 400 paid. A ToDate three days before the month's first day makes
        /// the range run backwards and is refused by snackbar. The error button then removes the
        /// invoice from both the page and the store.
        /// </summary>
        [Fact]
        public void Day_invoices_show_the_stored_bills_with_their_payments_open_the_report_refuse_a_wrong_date_range_and_delete()
        {
            var s = Site("Meena Traders", "Porur");
            var invoice = Invoice(s, 1500m);
            Add("CustomerAdvance", new { CustomerId = s.Customer, CustomerSiteId = s.Site, CenteringInvoiceDetailId = invoice, Amount = 400m, InOut = "In" });
            // Same customer and material on a new site. The tuple's second element is a call, so
            // it gets no inferred name, hence Item2 below.
            var paid = (s.Customer, Add("SiteLocations", new { CustomerId = s.Customer, SiteName = "Besant Nagar" }), s.Material);
            Add("CustomerAdvance", new { CustomerId = paid.Customer, CustomerSiteId = paid.Item2, CenteringInvoiceDetailId = Invoice(paid, 900m), Amount = 900m, InOut = "In" });
            RenderProviders();
            var page = Render<Transactions.Invoice.Index>();
            page.WaitForAssertion(() => Assert.Contains("Partial Paid", Row(page, "Porur").TextContent));
            Assert.Equal("Paid", Row(page, "Besant Nagar").QuerySelector(".mud-column-status-paid")?.TextContent);
            Assert.Contains("1500", Row(page, "Porur").TextContent);

            Act(page, () => Row(page, "Porur").QuerySelector(".mud-button-filled-success").Click());
            Eventually(() => Assert.Contains("1100", Opened("jsOpenIntoNewTab")));

            // The date input takes dd/MM/yyyy text; the change alone triggers the range check,
            // with no button press.
            Act(page, () => Input(page, "ToDate").Change(Month.AddDays(-3).ToString("dd/MM/yyyy")));
            Snackbars.WaitForAssertion(() => Assert.Contains("FromDate and ToDate Range wrong", Snackbars.Markup));

            Act(page, () => Row(page, "Porur").QuerySelector(".mud-button-filled-error").Click());
            page.WaitForAssertion(() => Assert.DoesNotContain("Porur", page.Markup));
            Assert.Null(StandIn.Store.Get("CentringInvoice", invoice));
        }

        /// <summary>
        /// Tools[4], which makes the bill, is refused while no site is chosen. Tools[5] opens the
        /// not-billed list, whose grouped rows must be expanded before a site row's button can be
        /// pressed. Once the site is picked, Tools[4] bills the seeded outward of 100 at rate 2
        /// with 500 freight, together with the return of 40 on day 9.
        /// </summary>
        [Fact]
        public void Monthly_invoice_is_refused_without_a_site_then_made_for_the_site_the_not_billed_list_picks()
        {
            var s = Site("Ravi Builders", "Anna Nagar");
            var outward = Entry(s, "OU", 0, 100, 2, freight: 500);
            Entry(s, "IN", 9, 40, outward: outward);
            // The returned component hosts the dialogs, so dialog clicks go through provider and
            // page clicks go through page.
            var provider = RenderProviders();
            var page = Render<Transactions.MonthlyInvoice.Index>();
            page.WaitForAssertion(() => Assert.Equal(6, Tools(page).Length));
            Act(page, () => Tools(page)[4].Click());
            Snackbars.WaitForAssertion(() => Assert.Contains("Customer and Site Location Mandatory", Snackbars.Markup));

            Act(page, () => Tools(page)[5].Click());
            Act(provider, () => Button(provider, "Expand all groups").Click());
            Act(provider, () => Row(provider, "Anna Nagar").QuerySelector("button").Click());
            Act(page, () => Tools(page)[4].Click());
            // The 5020 shown on the row is the stored TotalAmount of 4520 plus the 500 kept apart
            // in TotalFreightCharges.
            page.WaitForAssertion(() => Assert.Contains("5020", Row(page, "Anna Nagar").TextContent));
            var bill = StandIn.Store.List<CentringInvoiceDTO>("CentringInvoice").Single(i => i.CustomerSiteId == s.Site);
            Assert.Equal((4520m, 500m, 2), (bill.TotalAmount, bill.TotalFreightCharges, bill.CentringInvoiceItemDetailDTOs.Count));
            Assert.Contains(bill.DraftCode, Row(page, "Anna Nagar").TextContent);

            // Tools[3] opens the saved bill's report in a new tab, and that report must carry the
            // bill's DraftCode.
            Act(page, () => Tools(page)[3].Click());
            Eventually(() => Assert.Contains(bill.DraftCode, Opened("jsOpenIntoNewTab")));
        }

        /// <summary>
        /// One taxed outward of 100 at rate 1 under 18% GST, billed for the whole month. The line
        /// amount is 100 × Days and the tax is 18 × Days, split into two halves of 9 × Days, for a
        /// total of 118 × Days. In a 30-day month that gives 3000, 540, 270, 270 and 3540.
        /// </summary>
        [Fact]
        public void Monthly_GST_preview_computes_the_site_lines_with_their_tax()
        {
            var s = Site("Kumar Constructions", "Velachery", gst: 18);
            Entry(s, "OU", 0, 100, 1, tax: true);
            RenderProviders();
            var page = Render<Transactions.MonthlyGSTInvoice.Index>();
            page.WaitForAssertion(() => Assert.Equal(6, Tools(page).Length));
            // The customer and site filters here are autocompletes of DropDownDTO, set through
            // ValueChanged in that order.
            var filters = page.FindComponents<MudAutocomplete<DropDownDTO>>();
            Act(page, () => filters[0].Instance.ValueChanged.InvokeAsync(new DropDownDTO { Value = s.Customer, Text = "Kumar Constructions" }));
            Act(page, () => filters[1].Instance.ValueChanged.InvokeAsync(new DropDownDTO { Value = s.Site, Text = "Velachery" }));
            Act(page, () => Tools(page)[2].Click());
            // Tools[2] saves the chosen filters to localStorage under filterData. That JSON is
            // read back from the recorded call and served to the Details page's getItem, because
            // this JSInterop returns only what has been set up.
            var filter = (string)JSInterop.Invocations.Last(i => i.Identifier == "localStorage.setItem" && (string)i.Arguments[0] == "filterData").Arguments[1];

            JSInterop.Setup<string>("localStorage.getItem", "filterData").SetResult(filter);
            var details = Render<Transactions.MonthlyGSTInvoice.Details>();
            details.WaitForAssertion(() => Assert.Contains($"Material Tax Amount:{18 * Days}", details.Markup));
            // Skip(10) lands on the row's amount column. Adding a column before it would shift
            // every expected value by one.
            Assert.Equal(new[] { $"{100 * Days}", "18 %", $"{9 * Days}", $"{9 * Days}", $"{118 * Days}" }, Row(details, "OU-0-100").QuerySelectorAll("td").Skip(10).Select(td => td.TextContent.Trim()));
        }

        /// <summary>
        /// A monthly invoice of 3000 takes a payment of 1000, then a discount of 200, through the
        /// row menu's dialogs. Its details page is left showing a balance of 1800.
        /// </summary>
        [Fact]
        public void Payment_and_discount_dialogs_of_a_monthly_invoice_lower_its_balance()
        {
            var s = Site("Lakshmi Builders", "Guindy");
            var invoice = Invoice(s, 3000m, "MI-T1");
            // The menu items live in a popover, so the popover provider must be rendered for them
            // to exist. Snackbars is replaced with a provider rendered here.
            var popovers = Render<MudPopoverProvider>();
            Snackbars = Render<MudSnackbarProvider>();
            var provider = Render<MudDialogProvider>();
            foreach (var (item, table, amount) in new[] { ("Payment", "CustomerAdvance", "1000"), ("Discount", "CustomerDiscounts", "200") })
            {
                // The index is rendered afresh on each pass, so its row reflects what the previous
                // dialog stored.
                var page = Render<Transactions.MonthlyInvoice.Index>();
                page.WaitForAssertion(() => Row(page, "MI-T1"));
                Act(page, () => Row(page, "MI-T1").QuerySelector(".mud-menu button").Click());
                Act(popovers, () => popovers.FindAll(".mud-list-item").First(i => i.TextContent.Contains(item)).Click());
                Act(provider, () => Input(provider, "Payment Amount").Change(amount));
                Act(provider, () => provider.Find("form").Submit());
                // Payments are written to CustomerAdvance and discounts to CustomerDiscounts. Both
                // are tied to the invoice by CenteringInvoiceDetailId.
                page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List(table), v => Store.Number(v, "CenteringInvoiceDetailId") == invoice && Store.Number(v, "Amount") == decimal.Parse(amount)));
            }

            var details = Render<Transactions.MonthlyInvoice.Details>(p => p.Add(x => x.id, $"{invoice}"));
            details.WaitForAssertion(() => Assert.Contains("Balance Amount: 1800", details.Markup));
        }

        /// <summary>
        /// The credit-note statement lists nothing until a customer is chosen. Once one is, its
        /// monthly invoice of 5020 appears. A Dr voucher of 2500 brings the running balance to 2520
        /// and is stored as a CustomerAdvance. Print opens a report naming the customer.
        /// </summary>
        [Fact]
        public void Credit_note_statement_of_a_customer_takes_a_voucher_and_prints()
        {
            var s = Site("Selvam Infra", "Tambaram");
            Invoice(s, 5020m, "MI-C1");
            var provider = RenderProviders();
            var page = Render<Transactions.CreditNote.Index>();
            Act(page, () => Button(page, "Search").Click());
            Assert.DoesNotContain("MI-C1", page.Markup);
            var customer = page.FindComponent<MudAutocomplete<string>>();
            // Calls the autocomplete's own search to get the exact string value the page expects.
            // Single fails if the text matches more than one customer.
            var found = customer.Instance.SearchFunc("Selvam", default).Result.Single();
            Act(page, () => customer.Instance.ValueChanged.InvokeAsync(found));
            Act(page, () => Button(page, "Search").Click());
            page.WaitForAssertion(() => Assert.Contains("5020", Row(page, "Invoice MI-C1").TextContent));

            Act(page, () => Button(page, "Add Voucher").Click());
            Act(provider, () => Input(provider, "Voucher Date").Change(Month.AddDays(4).ToString("dd/MM/yyyy")));
            // Each pick waits for the next select's items to load, so the order is voucher type,
            // then voucher, then payment mode.
            Pick(provider, "Type of Vouchers", "Dr");
            Pick(provider, "Select Voucher", "CAV");
            Pick(provider, "Payment Mode", "UPI");
            Act(provider, () => Input(provider, "Payment Amount").Change("2500"));
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("2520", Row(page, "CAV UPI").TextContent));
            Assert.Contains(StandIn.Store.List("CustomerAdvance"), a => Store.Number(a, "CustomerId") == s.Customer && Store.Number(a, "Amount") == 2500m);

            Act(page, () => Button(page, "Print").Click());
            Eventually(() => Assert.Contains("Selvam Infra", Opened("jsOpenIntoNewTab")));
        }

        // With the customer type shown in the settings, the Customers dialog makes a credit-note customer, which the credit-note page offers.
        [Fact]
        public void A_customer_made_a_credit_note_customer_is_offered_on_the_credit_note_page()
        {
            // The Account Type select shows only when CustomerTypeDDVisible is on, so the setting
            // is switched on through the settings routes before the Customers page is rendered.
            var settings = Client().GetFromJsonAsync<SettingsViewModel>("api/Settings/GetAsync").Result;
            settings.CustomerTypeDDVisible = true;
            Client().PutAsJsonAsync("api/Settings/UpdateAsync", settings).Wait();
            var provider = RenderProviders();
            var customers = Render<NORDADEX.Client.Pages.Masters.Customers.Index>();
            Act(customers, () => Button(customers, "Add").Click());
            provider.WaitForAssertion(() => provider.Find("form"));
            Act(provider, () => provider.FindComponents<MudSelect<string>>().Single(x => x.Instance.Label == "Account Type").Instance.ValueChanged.InvokeAsync("CreditNote"));
            Act(provider, () => Input(provider, "Customer Name").Change("Ravi Credit Builders"));
            Act(provider, () => provider.Find("form").Submit());
            customers.WaitForAssertion(() => Assert.Contains("Ravi Credit Builders", customers.Markup));

            var page = Render<Transactions.CreditNote.Index>();
            // The new customer is offered by the credit-note search because its Account Type was
            // set to CreditNote.
            Assert.StartsWith("Ravi Credit Builders", page.FindComponent<MudAutocomplete<string>>().Instance.SearchFunc("Ravi Cr", default).Result.Single());
        }

        /// <summary>
        /// The discount dialog fills the amount with the picked invoice's balance, 4000 here. An
        /// amount of 0.5 is refused and 300 is saved. The entry is then edited to 350 through the
        /// info button and deleted through the error button and its confirmation.
        /// </summary>
        [Fact]
        public void Discounts_refuse_less_than_a_rupee_then_add_edit_and_delete()
        {
            var s = Site("Arun Estates", "Adyar");
            var invoice = Invoice(s, 4000m);
            var provider = RenderProviders();
            var page = Render<Transactions.Discounts.Index>();
            Act(page, () => Button(page, "Add").Click());
            Ready(provider);
            // Customer, site and invoice are picked in this order because each pick loads the next
            // select's items.
            Pick(provider, "Customers(s)", s.Customer);
            Pick(provider, "Sites (s)", s.Site);
            Pick(provider, "Invoice Balance", invoice);
            provider.WaitForAssertion(() => Assert.Equal("4000", Input(provider, "Discount Amount").GetAttribute("value")));
            Act(provider, () => Input(provider, "Discount Amount").Change("0.5"));
            Act(provider, () => provider.Find("form").Submit());
            Snackbars.WaitForAssertion(() => Assert.Contains("Discount value not allowed below 1", Snackbars.Markup));
            Act(provider, () => Input(provider, "Discount Amount").Change("300"));
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("300", Row(page, "Arun Estates").TextContent));

            Act(page, () => Row(page, "Arun Estates").QuerySelector(".mud-button-filled-info").Click());
            Ready(provider);
            Act(provider, () => Input(provider, "Discount Amount").Change("350"));
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("350", Row(page, "Arun Estates").TextContent));

            Act(page, () => Row(page, "Arun Estates").QuerySelector(".mud-button-filled-error").Click());
            Act(provider, () => Button(provider, "Delete!").Click());
            page.WaitForAssertion(() => Assert.DoesNotContain(StandIn.Store.List("CustomerDiscounts"), d => Store.Number(d, "CustomerId") == s.Customer));
        }

        /// <summary>
        /// An advance saved without a payment mode fails validation on the Code field. With Cash it
        /// saves 750. It is then edited to 900, prints a receipt naming the customer, and is
        /// deleted.
        /// </summary>
        [Fact]
        public void Advances_refuse_a_payment_without_a_mode_then_add_edit_print_and_delete()
        {
            var s = Site("Bala Homes", "Perambur");
            var invoice = Invoice(s, 2000m);
            var provider = RenderProviders();
            var page = Render<Transactions.Advances.Index>();
            Act(page, () => Button(page, "Add").Click());
            Ready(provider);
            Pick(provider, "Customers(s)", s.Customer);
            Pick(provider, "Sites (s)", s.Site);
            Pick(provider, "Invoice Balance", invoice);
            Act(provider, () => Input(provider, "Payment Amount").Change("750"));
            Act(provider, () => provider.Find("form").Submit());
            provider.WaitForAssertion(() => Assert.Contains("The Code field is required", provider.Markup));
            Pick(provider, "Payment Mode", "Cash");
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("750", Row(page, "Bala Homes").TextContent));

            Act(page, () => Row(page, "Bala Homes").QuerySelector(".mud-button-filled-info").Click());
            Ready(provider);
            Act(provider, () => Input(provider, "Payment Amount").Change("900"));
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("900", Row(page, "Bala Homes").TextContent));
            Act(page, () => Row(page, "Bala Homes").QuerySelector(".mud-button-filled-success").Click());
            Eventually(() => Assert.Contains("Bala Homes", Opened("jsOpenIntoNewTab")));

            Act(page, () => Row(page, "Bala Homes").QuerySelector(".mud-button-filled-error").Click());
            Act(provider, () => Button(provider, "Delete!").Click());
            page.WaitForAssertion(() => Assert.DoesNotContain(StandIn.Store.List("CustomerAdvance"), a => Store.Number(a, "CustomerId") == s.Customer));
        }

        /// <summary>
        /// Two customers exist, each with one site. After the second customer is picked, Sites must
        /// hold that customer's own site rather than a site of the first. The advance and discount
        /// dialogs, the quotation page and the customer stock page are each checked this way.
        /// </summary>
        [Fact]
        public void A_customer_picked_for_an_advance_a_discount_a_quotation_or_customer_stock_takes_one_of_its_own_sites()
        {
            Site("Anbu Homes", "Ennore");
            var s = Site("Chitra Homes", "Velachery");
            var provider = RenderProviders();
            void TakesItsSite(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> cut)
            {
                Pick(cut, "Customers(s)", s.Customer);
                cut.WaitForAssertion(() => Assert.Equal(s.Site, cut.FindComponents<MudSelect<long>>().First(x => x.Instance.Label == "Sites (s)").Instance.Value));
            }
            // Both dialogs open into the same provider, so each is cancelled before the next index
            // opens its own.
            foreach (var index in new IRenderedComponent<Microsoft.AspNetCore.Components.IComponent>[] { Render<Transactions.Advances.Index>(), Render<Transactions.Discounts.Index>() })
            {
                Act(index, () => Button(index, "Add").Click());
                Ready(provider);
                TakesItsSite(provider);
                Act(provider, () => Button(provider, "Cancel").Click());
            }
            var quotation = Render<Transactions.Quotation.AddOrUpdate>();
            // The quotation is a page rather than a dialog, so readiness is checked on its bare
            // form.
            Ready(quotation, "form");
            TakesItsSite(quotation);
            var stock = Render<Transactions.CustomerStock.AddOrUpdate>();
            // The customer stock page picks a first customer and site by itself. Waiting for a
            // nonzero SiteLocationId keeps that from overwriting the test's pick.
            stock.WaitForAssertion(() => Assert.NotEqual(0L, stock.Instance.InOutwardDetailDTO.SiteLocationId));
            TakesItsSite(stock);
        }

        /// <summary>
        /// Save appears only after an item is in the list. The add button is the last button in the
        /// grid item holding the Rate label. The saved quotation is an OutwardTransaction row of
        /// type QU with quantity 25 at rate 4.
        /// </summary>
        [Fact]
        public void Quotation_offers_no_save_until_an_item_is_added_then_stores_its_items()
        {
            var s = Site("Devi Constructions", "Avadi");
            RenderProviders();
            var page = Render<Transactions.Quotation.AddOrUpdate>();
            Ready(page, "form");
            Pick(page, "Customers(s)", s.Customer);
            Pick(page, "Sites (s)", s.Site);
            Pick(page, "Material (s)", s.Material);
            Assert.DoesNotContain(page.FindAll("button"), b => b.TextContent.Trim() == "Save");
            Act(page, () => Input(page, "Qty").Change("25"));
            Act(page, () => Input(page, "Rate").Change("4"));
            Act(page, () => page.FindAll(".mud-grid-item").Last(i => i.QuerySelectorAll("label").Any(l => l.TextContent == "Rate")).QuerySelectorAll("button").Last().Click());
            Act(page, () => Button(page, "Save").Click());
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List<InOutwardDetailDTO>("OutwardTransaction"), q => q.Type == "QU" && q.CustomerId == s.Customer
                && q.SiteLocationId == s.Site && q.InOutwardItemDTOs.Sum(i => i.Qty) == 25 && q.InOutwardItemDTOs.All(i => i.ManualRate == 4)));
        }

        /// <summary>
        /// Worked case at rate 1. The earlier outward of 10 has 4 returned before the period, so 6
        /// are still out on day 0. The return of 6 on day 7 names no outward, so it takes those 6,
        /// billed over days 0 to 7: 8 days, total 48. The outward of 20 on day 2 gets its own
        /// return of 6 on day 5, billed over days 2 to 5: 4 days, total 24. It keeps 14 out to the
        /// month's end, which is Days − 2 days. The 4 returned before the period are not billed.
        /// </summary>
        [Fact]
        public async Task Monthly_bill_gives_a_return_to_its_own_outward_else_to_the_earliest_quantity_and_bills_only_the_period()
        {
            var s = Site("Rule Site One", "Kodambakkam");
            var before = Entry(s, "OU", -5, 10, 1);
            var inPeriod = Entry(s, "OU", 2, 20, 1);
            Entry(s, "IN", -2, 4, outward: before);
            Entry(s, "IN", 5, 6, outward: inPeriod);
            Entry(s, "IN", 7, 6);
            var bills = await (await Client().PostAsJsonAsync("api/CentringInvoice/GetMonthlyInvoiceDetails", new { CustomerId = s.Customer, CustomerSiteId = s.Site, FromDate = Month, ToDate = Month.AddMonths(1).AddDays(-1) }))
                .Content.ReadFromJsonAsync<List<CentringInvoiceDTO>>();
            var lines = bills.Single().CentringInvoiceItemDetailDTOs.Select(l => (l.SupplyCode, l.Qty, l.TotalDays, l.Total)).ToList();
            Assert.Equal(new[]
            {
                ("OU--5-10", 6m, 8, 48m),   // the return naming no outward meets the earliest quantity still out, billed from the period's first day
                ("OU-2-20", 6m, 4, 24m),    // its own return, billed from its own day
                ("OU-2-20", 14m, Days - 2, 14m * (Days - 2))
            }, lines);
        }

        /// <summary>
        /// The GST prefix is set to GSTR- in the settings. Two sites then get consecutive
        /// five-digit numbers after it. A second bill for the first site's same period comes back
        /// as an empty body, recorded as null.
        /// </summary>
        [Fact]
        public async Task Monthly_bills_are_numbered_from_the_settings_prefix_and_a_period_is_billed_once()
        {
            var client = Client();
            var settings = await client.GetFromJsonAsync<SettingsViewModel>("api/Settings/GetAsync");
            settings.MonthlyInvoiceGSTPrefix = "GSTR-";
            await client.PutAsJsonAsync("api/Settings/UpdateAsync", settings);
            var sites = new[] { Site("Rule Site Two", "Ennore", 12), Site("Rule Site Three", "Minjur", 12) };
            var codes = new List<string>();
            // The first site comes round again at the end and gets one more entry, yet its period,
            // already billed, is not billed again.
            foreach (var s in sites.Append(sites[0]))
            {
                Entry(s, "OU", 1, 10, 1, tax: true);
                var added = await (await client.PostAsJsonAsync("api/CentringInvoice/AddAsync", new { CustomerId = s.Customer, CustomerSiteId = s.Site, FromDate = Month, ToDate = Month.AddMonths(1).AddDays(-1), IsTax = true }))
                    .Content.ReadAsStringAsync();
                codes.Add(added == "" ? null : Store.Parse(added)["DraftCode"].ToString());
            }
            // The starting number depends on bills made before this test, so only the step of one
            // from it is checked.
            var first = int.Parse(codes[0]["GSTR-".Length..]);
            Assert.Equal(new[] { $"GSTR-{first:00000}", $"GSTR-{first + 1:00000}", null }, codes);
        }

        /// <summary>
        /// The open invoice of 1000 has 300 paid in, 100 refunded out and 50 discounted: 1000 − 300
        /// + 100 − 50 = 750. The 500 invoice paid in full drops out. The route therefore lists only
        /// the open invoice, as "id | balance".
        /// </summary>
        [Fact]
        public async Task An_invoice_balance_counts_payments_refunds_and_discounts_and_the_dialogs_list_only_open_invoices()
        {
            var s = Site("Rule Site Four", "Tiruvottiyur");
            var open = Invoice(s, 1000m);
            var paid = Invoice(s, 500m);
            Add("CustomerAdvance", new { CustomerId = s.Customer, CenteringInvoiceDetailId = open, Amount = 300m, InOut = "In" });
            Add("CustomerAdvance", new { CustomerId = s.Customer, CenteringInvoiceDetailId = open, Amount = 100m, InOut = "Out" });
            Add("CustomerDiscounts", new { CustomerId = s.Customer, CenteringInvoiceDetailId = open, Amount = 50m, InOut = "In" });
            Add("CustomerAdvance", new { CustomerId = s.Customer, CenteringInvoiceDetailId = paid, Amount = 500m, InOut = "In" });
            var open_ = await Client().GetFromJsonAsync<List<DropDownDTO>>($"api/CentringInvoice/customer/{s.Customer}/siteLocation/{s.Site}");
            Assert.Equal(new[] { $"{open} | 750" }, open_.Select(d => d.Text));
        }

        /// <summary>
        /// The statement opens at the 1000 invoice. A Dr voucher of 100 lowers the balance to 900,
        /// and a Cr voucher of 40 raises it to 940. Changing the Dr voucher to 250 through its
        /// line's JournalEntryId gives 750 and 790. Each voucher line locks the side it does not
        /// use.
        /// </summary>
        [Fact]
        public async Task A_credit_note_voucher_is_changed_through_its_journal_id_and_the_statement_runs_the_balance()
        {
            var s = Site("Rule Site Five", "Madhavaram");
            Invoice(s, 1000m, "MI-R5");
            var client = Client();
            await client.PostAsJsonAsync("api/Vouchers/AddAsync", new VoucherDTO { CustomerId = s.Customer, VoucherDate = Month.AddDays(3), DrCr = "Dr", Type = "CDC", Code = "Discount", Narration = "", Amount = 100m });
            await client.PostAsJsonAsync("api/Vouchers/AddAsync", new VoucherDTO { CustomerId = s.Customer, VoucherDate = Month.AddDays(4), DrCr = "Cr", Type = "OTH", Code = "Cartage", Narration = "", Amount = 40m });
            var statement = await client.GetFromJsonAsync<List<CreditNoteDTO>>($"api/CreditNotes/GetListAsync/{s.Customer}");
            Assert.Equal(new[] { 1000m, 900m, 940m }, statement.Select(l => l.Balance));

            await client.PutAsJsonAsync("api/Vouchers/UpdateAsync", new VoucherDTO { Id = statement[1].JournalEntryId, VoucherDate = Month.AddDays(3), Amount = 250m });
            statement = await client.GetFromJsonAsync<List<CreditNoteDTO>>($"api/CreditNotes/GetListAsync/{s.Customer}");
            Assert.Equal(new[] { 1000m, 750m, 790m }, statement.Select(l => l.Balance));
            Assert.True(statement[1].AllowCreditAmountReadonly && statement[2].AllowDebitAmountReadonly);
        }
    }
}
