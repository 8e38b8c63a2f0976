/*
 * Exercises the outward, return, renewal and stock pages and the OutwardTransaction routes. Each
 * test seeds masters and a company stock entry. It then either fills a page as a user would,
 * through Choose, Input and the add buttons, or posts entries through Post. Finally it checks the
 * stored rows, the markup, the recorded JavaScript calls or the figures the routes compute. Every
 * entry type shares one table and is told apart by Type: OU for outwards, IN for returns, COS for
 * company stock and CUS for customer stock. The later tests pin down the rules for stock, site
 * balances, numbering, invoice lifetime and the pending monthly bill lists.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using Xunit;
using Transactions = NORDADEX.Client.Pages.Transactions;

namespace NORDADEX.Tests
{
    public class OutwardInwardStockTests : PageTest
    {
        public OutwardInwardStockTests(StandIn standIn) : base(standIn) { }

        private const string Table = "OutwardTransaction";

        // A customer with a site and a material of type Pieces, and the company's stock of it.
        private (long Customer, long Site, long Material) Masters(string customer, string site, string material, decimal stock)
        {
            var c = Add("CustomerDetails", new { CustomerName = customer, ContactNumber = "9840000000" });
            var s = Add("SiteLocations", new { CustomerId = c, SiteName = site });
            var m = Add("MaterialMasters", new { MaterialName = material, TypeOfMaterial = "Pieces", Rate = 12m });
            // Company stock is itself a COS entry dated yesterday with one item, giving the
            // material that quantity on hand.
            Add(Table, new { Type = "COS", OutwardDate = DateTime.Now.AddDays(-1), InOutwardItemDTOs = new[] { new { MaterialId = m, Qty = stock } } });
            return (c, s, m);
        }

        /// <summary>
        /// Reads the raw rows of one Type and deserializes them with the server's own JSON options.
        /// OutwardDetailId is set from Store.IdOf, so tests can reopen, edit or delete a row by its
        /// id.
        /// </summary>
        private List<InOutwardDetailDTO> Stored(string type) => StandIn.Store.List(Table).Where(r => r["Type"]?.ToString() == type)
            .Select(r => { var d = r.Deserialize<InOutwardDetailDTO>(NORDADEX.Server.Store.Json); d.OutwardDetailId = NORDADEX.Server.Store.IdOf(r); return d; }).ToList();

        /// <summary>
        /// With 100 in stock, a quantity of 150 is refused by snackbar. Then 30 at 12.5 is saved
        /// with an OU number and listed with its amount of 375 (30 × 12.5). It is edited through
        /// the id parameter, where the Vehicle Number field is stored as LrNo, and removed through
        /// the delete parameter.
        /// </summary>
        [Fact]
        public void Outward_entry_refuses_more_than_the_stock_then_saves_lists_edits_and_deletes()
        {
            Masters("Ravi Infra", "Adyar", "Jack Prop", 100);
            RenderProviders();
            var page = Render<Transactions.Outward.AddOrUpdate>();
            Choose<DropDownDTO>(page, "Customers(s)", "Ravi Infra");
            Choose<DropDownDTO>(page, "Site(s)", "Adyar");
            Choose<MaterialPriceDTO>(page, "Material (s)", "Jack Prop");
            page.WaitForAssertion(() => Assert.Equal("100", Input(page, "Available Stocks").GetAttribute("value")));
            Act(page, () => Input(page, "Qty").Change("150"));
            Snackbars.WaitForAssertion(() => Assert.Contains("Stock Only 100 But you tring 150 not allowed.", Snackbars.Markup));
            Act(page, () => Input(page, "Qty").Change("30"));
            Act(page, () => Input(page, "Rate").Change("12.5"));
            // The add button is the last button in the grid item around Rate. The item must reach
            // the table before the form is submitted.
            Act(page, () => Input(page, "Rate").Closest(".mud-grid-item").QuerySelectorAll("button").Last().Click());
            page.WaitForAssertion(() => Assert.Contains("Jack Prop", page.Find(".mud-table-body").TextContent));
            Act(page, () => page.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains(Stored("OU"), o => o.InOutwardItemDTOs.Single().Qty == 30 && o.InOutwardItemDTOs[0].ManualRate == 12.5m));
            var outward = Stored("OU").Last();
            Assert.StartsWith("OU", outward.DraftCode);

            var list = Render<Transactions.Outward.Index>();
            list.WaitForAssertion(() => Assert.Contains("Ravi Infra", Row(list, outward.DraftCode).TextContent));
            Assert.Contains("375", Row(list, outward.DraftCode).TextContent);

            var edit = Render<Transactions.Outward.AddOrUpdate>(p => p.Add(x => x.id, $"{outward.OutwardDetailId}"));
            edit.WaitForAssertion(() => Assert.Contains("Jack Prop", edit.Find(".mud-table-body").TextContent));
            Act(edit, () => Input(edit, "Vehicle Number").Change("TN01AB1234"));
            Act(edit, () => edit.Find("form").Submit());
            edit.WaitForAssertion(() => Assert.Equal("TN01AB1234", StandIn.Store.Get(Table, outward.OutwardDetailId)["LrNo"]?.ToString()));

            var delete = Render<Transactions.Outward.AddOrUpdate>(p => p.Add(x => x.delete, "delete").Add(x => x.id, $"{outward.OutwardDetailId}"));
            delete.WaitForAssertion(() => Assert.Contains("Delete", delete.Find("button[type='submit']").TextContent));
            Act(delete, () => delete.Find("form").Submit());
            delete.WaitForAssertion(() => Assert.Null(StandIn.Store.Get(Table, outward.OutwardDetailId)));
        }

        // A monthly outward takes the quantities typed, and the site's monthly bill bills them.
        [Fact]
        public void Monthly_outward_keeps_the_typed_quantities_which_its_monthly_bill_bills()
        {
            var (customer, site, prop) = Masters("Kumaran Estates", "Tambaram", "Steel Prop 2m", 100);
            // A second material with 50 of its own in stock, so the outward carries two lines.
            var cuplock = Add("MaterialMasters", new { MaterialName = "Cup Lock 1m", TypeOfMaterial = "Pieces", Rate = 4m });
            Add(Table, new { Type = "COS", OutwardDate = DateTime.Now.AddDays(-1), InOutwardItemDTOs = new[] { new { MaterialId = cuplock, Qty = 50m } } });
            RenderProviders();
            var page = Render<Transactions.Outward.AddOrUpdate>();
            Choose<DropDownDTO>(page, "Customers(s)", "Kumaran Estates");
            Choose<DropDownDTO>(page, "Site(s)", "Tambaram");
            // Monthly Bill is a switch, set through its ValueChanged rather than a click.
            Act(page, () => page.FindComponents<MudSwitch<bool>>().First(s => s.Instance.Label == "Monthly Bill").Instance.ValueChanged.InvokeAsync(true));
            foreach (var (material, qty) in new[] { ("Steel Prop 2m", "10"), ("Cup Lock 1m", "5") })
            {
                Choose<MaterialPriceDTO>(page, "Material (s)", material);
                page.WaitForAssertion(() => Assert.Contains(page.FindComponents<MudHidden>(), h => Equals(h.Instance.UserAttributes.GetValueOrDefault("Label"), "Include") && Equals(h.Instance.UserAttributes["Value"], 1m))); // the stock is read
                Act(page, () => Input(page, "Qty").Change(qty));
                Act(page, () => Input(page, "Rate").Closest(".mud-grid-item").QuerySelectorAll("button").Last().Click());
                page.WaitForAssertion(() => Assert.Contains(material, page.Find(".mud-table-body").TextContent));
            }
            Act(page, () => page.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains(Stored("OU"), o => o.CustomerId == customer));
            // The items are stored in the order they were added.
            Assert.Equal(new[] { (prop, 10m), (cuplock, 5m) }, Stored("OU").Single(o => o.CustomerId == customer).InOutwardItemDTOs.Select(i => (i.MaterialId, i.Qty)));

            // The bill runs from today for one month, so the outward made today falls inside it
            // and each item is billed at its typed quantity.
            var bill = Client().PostAsJsonAsync("api/CentringInvoice/GetMonthlyInvoiceDetails", new { CustomerId = customer, CustomerSiteId = site, FromDate = DateTime.Today, ToDate = DateTime.Today.AddMonths(1).AddDays(-1) })
                .Result.Content.ReadFromJsonAsync<List<CentringInvoiceDTO>>().Result.Single();
            Assert.Equal(new[] { 10m, 5m }, bill.CentringInvoiceItemDetailDTOs.Select(l => l.Qty));
        }

        /// <summary>
        /// An outward of 10 at 5, dated three days ago and due yesterday, is overdue. Its DC print
        /// carries its number, and its invoice print carries the amount 50. On the Renewal tab the
        /// customer, site and material type filter the list down to that one row. Ticking the row
        /// stores its id, and Renewal navigates to the renewal page.
        /// </summary>
        [Fact]
        public void Outward_list_filters_its_tabs_prints_and_renews_the_chosen_overdue_outward()
        {
            var (customer, site, material) = Masters("Sri Devi Homes", "Anna Nagar", "Cup Lock 2m", 50);
            var overdue = Post<InOutwardDetailDTO>("AddAsync", Outward(customer, site, material, 10, 5m, DateTime.Now.AddDays(-3), DateTime.Now.AddDays(-1)));
            RenderProviders();
            var list = Render<Transactions.Outward.Index>();
            list.WaitForAssertion(() => Assert.Contains(overdue.DraftCode, list.Markup));

            Act(list, () => Row(list, overdue.DraftCode).QuerySelector("button[title='DC']").Click());
            // The print arguments here are base64 strings, so they are decoded through Text.
            list.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations, i => i.Identifier == "jsOpenIntoNewTab" && Text(i.Arguments[1]).Contains(overdue.DraftCode)));
            Act(list, () => Row(list, overdue.DraftCode).QuerySelector("button[title='Invoice']").Click());
            list.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations, i => i.Identifier == "jsOpenIntoNewTab" && Text(i.Arguments[1]).Contains("Amount") && Text(i.Arguments[1]).Contains("50")));

            Act(list, () => list.FindAll(".mud-tab").First(t => t.TextContent.Contains("Renewal")).Click());
            Choose<DropDownDTO>(list, "Customers(s)", "Sri Devi Homes");
            Choose<DropDownDTO>(list, "Site(s)", "Anna Nagar");
            Act(list, () => _ = list.FindComponents<MudSelect<string>>().First(x => x.Instance.Label == "Type Of Material").Instance.ValueChanged.InvokeAsync("Pieces"));
            Act(list, () => list.FindAll("button").First(b => b.TextContent.Trim() == "Search").Click());
            list.WaitForAssertion(() => Assert.Single(list.FindAll(".mud-table-body tr")));
            Act(list, () => Row(list, overdue.DraftCode).QuerySelector("input[type='checkbox']").Change(true));
            list.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations, i => i.Identifier == "localStorage.setItem" && (string)i.Arguments[0] == "RenewalOutwardIds"));
            Act(list, () => list.FindAll("button").First(b => b.TextContent.Trim() == "Renewal").Click());
            Assert.EndsWith("/transactions/outward/addorupdaterenewal/renewal", Services.GetRequiredService<NavigationManager>().Uri);

            // The setItem calls are only recorded, so the renewal page's four getItem reads are
            // served by hand. They return the values the list stored, with the outward ids as a
            // JSON array of strings.
            foreach (var (key, value) in new[] { ("RenewalCustomerId", $"{customer}"), ("RenewalSiteLocationId", $"{site}"), ("RenewalTypeOfMaterial", "Pieces"), ("RenewalOutwardIds", $"[\"{overdue.OutwardDetailId}\"]") })
                JSInterop.Setup<string>("localStorage.getItem", key).SetResult(value);
            var renewal = Render<Transactions.Outward.AddOrUpdate>(p => p.Add(x => x.type, "renewal"));
            renewal.WaitForAssertion(() => Assert.Contains("Cup Lock 2m", renewal.Find(".mud-table-body").TextContent));
            Act(renewal, () => renewal.Find("form").Submit());
            // Renewal brings the overdue outward back as an IN entry described as Renewal and
            // linked to it by OutwardId, and sends the same 10 out again under a new outward.
            renewal.WaitForAssertion(() => Assert.Contains(Stored("IN"), i => i.Description == "Renewal" && StandIn.Store.Get(Table, i.OutwardDetailId)["OutwardId"]?.ToString() == $"{overdue.OutwardDetailId}"));
            Assert.Contains(Stored("OU"), o => o.CustomerId == customer && o.OutwardDetailId != overdue.OutwardDetailId && o.InOutwardItemDTOs.Single().Qty == 10);
        }

        [Fact]
        public void Old_outward_entry_saves_and_both_old_and_order_lists_show_it()
        {
            Masters("Mani Traders", "Porur", "Beam 3m", 20);
            Add("OutSourceDetails", new { CompanyName = "Hire Point" }); // the old entry takes the first out-source
            RenderProviders();
            var page = Render<Transactions.OutwardOld.AddOrUpdate>();
            // The old outward page uses autocompletes over CustomerDetail, SiteLocations and
            // MeterialMaster rather than DropDownDTO.
            Choose<CustomerDetail>(page, "Customers(s)", "Mani Traders");
            Choose<SiteLocations>(page, "Site(s)", "Porur");
            Choose<MeterialMaster>(page, "Material (s)", "Beam 3m");
            Act(page, () => Input(page, "Qty").Change("4"));
            Act(page, () => Input(page, "Rate").Closest(".mud-grid-item").QuerySelectorAll("button").Last().Click());
            page.WaitForAssertion(() => Assert.Contains("Beam 3m", page.Find(".mud-table-body").TextContent));
            Act(page, () => page.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains(Stored("OU"), o => o.InOutwardItemDTOs.Any(i => i.MaterialName == "Beam 3m" && i.Qty == 4)));
            // Both the old list and the orders list find the saved outward by this number.
            var number = Stored("OU").Single(o => o.InOutwardItemDTOs.Any(i => i.MaterialName == "Beam 3m")).DraftCode;

            var old = Render<Transactions.OutwardOld.Index>();
            old.WaitForAssertion(() => Assert.Contains("Mani Traders", Row(old, number).TextContent));
            var orders = Render<Transactions.OutwardsOrder.Index>();
            orders.WaitForAssertion(() => Assert.Contains("Porur", Row(orders, number).TextContent));
        }

        [Fact]
        public void A_customer_picked_for_an_old_outward_or_an_outward_order_takes_one_of_its_own_sites()
        {
            Masters("Anbu Traders", "Ennore", "Beam 2m", 5);
            Masters("Chitra Traders", "Velachery", "Beam 4m", 5);
            RenderProviders();
            foreach (var page in new IRenderedComponent<IComponent>[] { Render<Transactions.OutwardOld.AddOrUpdate>(), Render<Transactions.OutwardsOrder.AddOrUpdate>() })
            {
                // Once the overlay is gone, picking the second customer must switch Site(s) to
                // that customer's own site.
                page.WaitForAssertion(() => Assert.Empty(page.FindAll(".mud-overlay"))); // the page has picked its first customer and site
                Choose<CustomerDetail>(page, "Customers(s)", "Chitra Traders");
                page.WaitForAssertion(() => Assert.Equal("Velachery", page.FindComponents<MudAutocomplete<SiteLocations>>().First(a => a.Instance.Label == "Site(s)").Instance.Text));
            }
        }

        [Fact]
        public void Inward_list_shows_a_stored_return_with_its_customer_and_downloads_its_report()
        {
            var (customer, site, material) = Masters("Kavin Constructions", "Tambaram", "Sheet 4ft", 30);
            // The return of 5 against an outward of 12 gets an IN number. The Inward list shows it
            // with the customer and site of its outward.
            var outward = Post<InOutwardDetailDTO>("AddAsync", Outward(customer, site, material, 12, 3m, DateTime.Now.AddHours(-5), DateTime.Now.AddDays(1)));
            var inward = Post<InOutwardDetailDTO>("AddAsync", new { Type = "IN", OutwardId = outward.OutwardDetailId, OutwardDate = DateTime.Now.AddHours(-1), InOutwardItemDTOs = new[] { new { MaterialId = material, Qty = 5m } } });
            Assert.StartsWith("IN", inward.DraftCode);

            RenderProviders();
            var page = Render<Transactions.Inward.Index>();
            page.WaitForAssertion(() => Assert.Contains("Kavin Constructions", Row(page, inward.DraftCode).TextContent));
            Assert.Contains("Tambaram", Row(page, inward.DraftCode).TextContent);
            Act(page, () => Row(page, inward.DraftCode).QuerySelectorAll("button").Last().Click());
            // The last button of the row downloads a report as raw bytes, which must contain the
            // material name.
            page.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations, i => i.Identifier == "jsDownloadFile"
                && System.Text.Encoding.UTF8.GetString((byte[])i.Arguments[1]).Contains("Sheet 4ft")));
        }

        [Fact]
        public void Company_and_customer_stock_entries_are_added_and_listed()
        {
            // Stock starts at 0, so only this test's entries count.
            var (customer, site, material) = Masters("Arun Estates", "Guindy", "Clamp", 0);
            RenderProviders();
            var company = Render<Transactions.CompanyStock.AddOrUpdate>();
            // The company stock page preselects a material. Waiting for that default keeps it from
            // replacing the test's pick.
            company.WaitForAssertion(() => Assert.NotEqual(0L, company.FindComponent<MudSelect<long>>().Instance.Value));
            Act(company, () => _ = company.FindComponents<MudSelect<long>>().Single().Instance.ValueChanged.InvokeAsync(material));
            Act(company, () => Input(company, "Qty").Change("250"));
            Act(company, () => Input(company, "Qty").Closest(".mud-grid-item").QuerySelectorAll("button").Last().Click());
            Act(company, () => company.Find("form").Submit());
            company.WaitForAssertion(() => Assert.Contains(Stored("COS"), c => c.InOutwardItemDTOs.Any(i => i.MaterialId == material && i.Qty == 250)));
            var number = Stored("COS").Single(c => c.InOutwardItemDTOs.Any(i => i.MaterialId == material && i.Qty == 250)).DraftCode;
            var companyList = Render<Transactions.CompanyStock.Index>();
            companyList.WaitForAssertion(() => Assert.Contains(number, companyList.Markup));

            var atSite = Render<Transactions.CustomerStock.AddOrUpdate>();
            // The page picks a first customer and then, its sites loaded, a first site: choose ours after that, on the renderer's turn.
            atSite.WaitForAssertion(() => Assert.NotEqual(0L, atSite.Instance.InOutwardDetailDTO.SiteLocationId));
            // Both ids are assigned inside Act, so the page re-renders with them before the
            // material is picked.
            Act(atSite, () => (atSite.Instance.InOutwardDetailDTO.CustomerId, atSite.Instance.InOutwardDetailDTO.SiteLocationId) = (customer, site));
            Act(atSite, () => _ = atSite.FindComponents<MudSelect<long>>().First(x => x.Instance.Label == "Material (s)").Instance.ValueChanged.InvokeAsync(material));
            Act(atSite, () => Input(atSite, "Qty").Change("15"));
            Act(atSite, () => Input(atSite, "Rate").Closest(".mud-grid-item").QuerySelectorAll("button").Last().Click());
            Act(atSite, () => atSite.Find("form").Submit());
            atSite.WaitForAssertion(() => Assert.Contains(Stored("CUS"), c => c.CustomerId == customer && c.InOutwardItemDTOs.Single().Qty == 15));
            var siteList = Render<Transactions.CustomerStock.Index>();
            siteList.WaitForAssertion(() => Assert.Contains("Guindy", Row(siteList, "Arun Estates").TextContent));
        }

        // The stand-in as a database: a deleted outward takes its day invoice; ids and numbers neither come back nor move.
        [Fact]
        public void A_deleted_outward_takes_its_day_invoice_and_no_id_or_number_comes_back_or_moves()
        {
            var (customer, site, material) = Masters("Ganesh Flats", "Perungudi", "Beam 2m", 50);
            (long Id, long Invoice, string Number) Outward(decimal qty)
            {
                // The class's static Outward is named in full because this local function hides
                // it. The JSON the route returns gives the row id, its CenteringInvoiceId and its
                // DraftCode.
                var stored = Post<System.Text.Json.Nodes.JsonObject>("AddAsync", OutwardInwardStockTests.Outward(customer, site, material, qty, 10m, DateTime.Now, null));
                return (NORDADEX.Server.Store.IdOf(stored), NORDADEX.Server.Store.Id(stored, "CenteringInvoiceId"), NORDADEX.Server.Store.Str(stored, "DraftCode"));
            }
            // Looks up an invoice's number in the invoice list, giving null once that invoice is
            // gone.
            string Number(long invoice) => Get<List<CenteringInvoiceDetails>>("api/CentringInvoice/GetListAsync").SingleOrDefault(i => i.Id == invoice)?.DraftCode;
            var (first, second) = (Outward(1), Outward(2));
            var secondNumber = Number(second.Invoice);
            // Deleting the first outward removes its invoice, while the second keeps its number.
            Client().DeleteAsync($"api/{Table}/DeleteAsync/{first.Id}").Wait();
            Assert.Null(Number(first.Invoice));
            Assert.Equal(secondNumber, Number(second.Invoice));

            Client().DeleteAsync($"api/{Table}/DeleteAsync/{second.Id}").Wait();
            var third = Outward(3);
            // After both deletes, the third outward gets a higher id and a higher invoice id, and
            // neither its own number nor its invoice's matches the second's.
            Assert.True(third.Id > second.Id && third.Invoice > second.Invoice);
            Assert.NotEqual((second.Number, secondNumber), (third.Number, Number(third.Invoice)));
        }

        // A site's monthly GST bills not yet made are looked up apart from its plain monthly bills.
        [Fact]
        public void A_plain_monthly_bill_leaves_the_month_of_the_gst_bills_not_yet_made()
        {
            var (customer, site, material) = Masters("Priya Towers", "Guindy", "Span 3m", 10);
            var monthly = Outward(customer, site, material, 4, 2m, new DateTime(2026, 5, 5), null);
            // This outward is both a monthly bill and a taxed one.
            monthly.IsMonthlyBill = monthly.IsOutwardTaxBill = true;
            Post<InOutwardDetailDTO>("AddAsync", monthly);
            // A plain monthly bill, with no tax flag, covers the outward's period. The GST pending
            // list at /true still starts at the outward's date, so that plain bill does not count
            // for GST.
            Add("CentringInvoice", new { IsMonthlyBill = true, CustomerId = customer, CustomerSiteId = site, FromDate = new DateTime(2026, 5, 5), ToDate = new DateTime(2026, 6, 4) });
            var pending = Get<List<PendingDateRangeDTO>>($"api/{Table}/GetMonthlyBillNotGeneratorListsAsync/true").Single(p => p.CustomerId == customer);
            Assert.Equal(new DateTime(2026, 5, 5), pending.StartDate);
        }

        [Fact]
        public void Monthly_bill_outwards_with_no_bill_are_listed_and_one_is_chosen()
        {
            var (customer, site, material) = Masters("Meena Developers", "Velachery West", "Span 2m", 10);
            var monthly = Outward(customer, site, material, 6, 2m, new DateTime(2026, 3, 5), null);
            monthly.IsMonthlyBill = true;
            Post<InOutwardDetailDTO>("AddAsync", monthly);
            // The list at /false gives the monthly outward with no bill a range from its date to
            // one month later less a day, with one outward counted.
            var pending = Get<List<PendingDateRangeDTO>>($"api/{Table}/GetMonthlyBillNotGeneratorListsAsync/false");
            var entry = pending.Single(p => p.CustomerId == customer);
            Assert.Equal((new DateTime(2026, 3, 5), new DateTime(2026, 4, 4), 1), (entry.StartDate, entry.EndDate, entry.OutwardCount));

            var provider = RenderProviders();
            IDialogReference dialog = null;
            // The pending list opens as a dialog through its list parameter. The reference is kept
            // so the test can read what the dialog closes with.
            provider.InvokeAsync(async () => dialog = await Services.GetRequiredService<IDialogService>().ShowAsync<Transactions.MonthlyInvoiceNotGeneratorList>("", new DialogParameters { { "list", pending } }));
            provider.WaitForAssertion(() => Assert.Contains("Meena Developers", provider.Markup));
            // The lower-case filter text still finds the customer.
            Act(provider, () => provider.FindComponent<MudTextField<string>>().Find("input").Change("meena"));
            Act(provider, () => provider.FindAll("button").First(b => b.TextContent.Contains("Expand all groups")).Click());
            provider.WaitForAssertion(() => Assert.Contains("05-03-2026", Row(provider, "Velachery West").TextContent));
            Act(provider, () => Row(provider, "Velachery West").QuerySelector("button").Click());
            // Pressing the row's button closes the dialog with that PendingDateRangeDTO as its
            // data. Result.Result blocks until it does.
            Assert.Equal(site, ((PendingDateRangeDTO)dialog.Result.Result.Data).SiteLocationId);
        }

        [Fact]
        public void Stock_falls_with_what_goes_out_rises_with_returns_and_counts_hired_and_later_outwards_apart()
        {
            // There are 100 in stock. Own stock sends out 30 two hours ago and takes 10 back, the
            // hire source sends out 5, and 7 are dated two days ahead. Internal stock is 100 − 30
            // + 10 = 80. The hired 5 count against the hire source as −5. The future 7 appear as
            // booking stock and are not taken from closing stock.
            var (customer, site, material) = Masters("Stock Rule Co", "Site A", "Rule Prop", 100);
            var hire = Add("OutSourceDetails", new { CompanyName = "Rule Hire" });
            var own = Post<InOutwardDetailDTO>("AddAsync", Outward(customer, site, material, 30, 1m, DateTime.Now.AddHours(-2), null));
            var hired = Outward(customer, site, material, 5, 1m, DateTime.Now.AddHours(-2), null);
            hired.InOutwardItemDTOs[0].OutSourceId = hire;
            Post<InOutwardDetailDTO>("AddAsync", hired);
            Post<InOutwardDetailDTO>("AddAsync", new { Type = "IN", OutwardId = own.OutwardDetailId, OutwardDate = DateTime.Now.AddHours(-1), InOutwardItemDTOs = new[] { new { MaterialId = material, Qty = 10m } } });
            Post<InOutwardDetailDTO>("AddAsync", Outward(customer, site, material, 7, 1m, DateTime.Now.AddDays(2), null));

            Assert.Equal(80, Post<BalanceMaterialList>("GetStockDetailsAsync", new BalanceMaterialRequestcs { MaterialId = material }).Qty);
            var byGodown = Get<List<StockDetailDTO>>($"api/{Table}/GetStockDetailsAsync/{material}");
            Assert.Equal(new[] { ("Internal Stock", 80m), ("Rule Hire", -5m) }, byGodown.Select(g => (g.GodownOrSupplier, g.AvailableStock)).OrderBy(g => g.Item1));
            var godown = Get<StockDetails>($"api/{Table}/GetStockDetailsAsync/0/{material}");
            Assert.Equal((80m, 7m), (godown.ClosingStock, godown.BookingStock));
        }

        [Fact]
        public void Site_balance_is_outwards_and_customer_stock_less_returns_and_one_outward_counts_alone()
        {
            // Site balance is 30 out, plus 15 customer stock, less 10 returned, which is 35 at the
            // outward's rate of 4. Asked about the one outward only, the balance is 30 − 10 = 20.
            var (customer, site, material) = Masters("Balance Rule Co", "Site B", "Rule Sheet", 100);
            var outward = Post<InOutwardDetailDTO>("AddAsync", Outward(customer, site, material, 30, 4m, DateTime.Now.AddDays(-2), null));
            Post<InOutwardDetailDTO>("AddAsync", new { Type = "CUS", CustomerId = customer, SiteLocationId = site, OutwardDate = DateTime.Now.AddDays(-3), InOutwardItemDTOs = new[] { new { MaterialId = material, Qty = 15m } } });
            Post<InOutwardDetailDTO>("AddAsync", new { Type = "IN", OutwardId = outward.OutwardDetailId, OutwardDate = DateTime.Now.AddDays(-1), InOutwardItemDTOs = new[] { new { MaterialId = material, Qty = 10m } } });

            var all = Post<List<BalanceMaterialList>>("GetBalanceListAsync", new BalanceMaterialRequestcs { CustomerId = customer, SiteLocationId = site, BalanceMaterial = true });
            var one = Post<List<BalanceMaterialList>>("GetBalanceListAsync", new BalanceMaterialRequestcs { CustomerId = customer, SiteLocationId = site, OutwardId = outward.OutwardDetailId });
            Assert.Equal(("Rule Sheet", 35m, 4m), (all.Single().MaterialName, all.Single().Qty, all.Single().PerDayRate));
            Assert.Equal(20, one.Single().Qty);
        }

        [Fact]
        public void Entries_are_numbered_by_type_and_an_update_keeps_the_number_and_reprices_the_invoice()
        {
            // Two OU entries get consecutive numbers after the two-letter prefix. A COS number is
            // its prefix followed by five digits.
            var (customer, site, material) = Masters("Number Rule Co", "Site C", "Rule Beam", 10);
            var first = Post<InOutwardDetailDTO>("AddAsync", Outward(customer, site, material, 2, 10m, DateTime.Now, null));
            var second = Post<InOutwardDetailDTO>("AddAsync", Outward(customer, site, material, 1, 10m, DateTime.Now, null));
            Assert.Equal(int.Parse(first.DraftCode[2..]) + 1, int.Parse(second.DraftCode[2..]));
            Assert.Matches("^COS\\d{5}$", Post<InOutwardDetailDTO>("AddAsync", new { Type = "COS", OutwardDate = DateTime.Now }).DraftCode);

            var number = first.DraftCode;
            first.InOutwardItemDTOs[0].Qty = 3;
            // With DraftCode and DCode cleared before the update, the stored number must still be
            // kept. The linked invoice is repriced to 3 × 10 = 30, both in total and in balance.
            first.DraftCode = first.DCode = null;
            Client().PutAsJsonAsync($"api/{Table}/UpdateAsync", first).Result.EnsureSuccessStatusCode();
            var stored = StandIn.Store.Get(Table, first.OutwardDetailId);
            Assert.Equal(number, stored["DraftCode"]?.ToString());
            var invoice = StandIn.Store.Get("CentringInvoice", (long)NORDADEX.Server.Store.Number(stored, "CenteringInvoiceId"));
            Assert.Equal((30m, 30m), (NORDADEX.Server.Store.Number(invoice, "TotalAmount"), NORDADEX.Server.Store.Number(invoice, "TotalBalance")));
        }

        [Fact]
        public void An_outward_closes_when_its_material_is_back_and_its_bill_paid()
        {
            // An outward of 4 at 5, due tomorrow, owes 20. It shows −20 on tab 1 and
            // SupplyReturnCode "0" on tab 2, and is absent from tab 4. Once all 4 come back and 20
            // is paid against its invoice, tab 4 lists it with balance 0, "No" and one inward, and
            // tab 0 no longer lists it.
            var (customer, site, material) = Masters("Close Rule Co", "Site D", "Rule Jack", 10);
            var outward = Post<InOutwardDetailDTO>("AddAsync", Outward(customer, site, material, 4, 5m, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1)));
            // Finds this outward on one numbered tab of the list route, giving null when that tab
            // leaves it out.
            OutwardIndexDTO Find(int tab) => Get<OutwardIndexResponse>($"api/{Table}/GetListAsync/OU/{tab}").Elements.SingleOrDefault(o => o.OutwardId == outward.OutwardDetailId);
            Assert.Equal((-20m, "0"), (Find(1).ClosingBalance, Find(2).SupplyReturnCode));
            Assert.Null(Find(4));

            Post<InOutwardDetailDTO>("AddAsync", new { Type = "IN", OutwardId = outward.OutwardDetailId, OutwardDate = DateTime.Now, InOutwardItemDTOs = new[] { new { MaterialId = material, Qty = 4m } } });
            var invoice = (long)NORDADEX.Server.Store.Number(StandIn.Store.Get(Table, outward.OutwardDetailId), "CenteringInvoiceId");
            Add("CustomerAdvance", new { CustomerId = customer, CustomerSiteId = site, CenteringInvoiceDetailId = invoice, Amount = 20m, InOut = "In" });
            Assert.Equal((0m, "No", 1), (Find(4).ClosingBalance, Find(4).SupplyReturnCode, Find(4).InwardCount));
            Assert.Null(Find(0));
        }

        /// <summary>
        /// Builds an outward with one item. Passing null for due leaves DueDate unset.
        /// </summary>
        private static InOutwardDetailDTO Outward(long customer, long site, long material, decimal qty, decimal rate, DateTime date, DateTime? due) => new()
        {
            Type = "OU", Prefix = "OU", CustomerId = customer, SiteLocationId = site, OutwardDate = date, DueDate = due,
            InOutwardItemDTOs = new() { new InOutwardItemDTO { MaterialId = material, Qty = qty, ManualRate = rate } }
        };

        /// <summary>
        /// Posts to a route of this table and blocks on both the reply and its parsing.
        /// </summary>
        private T Post<T>(string route, object body) => Client().PostAsJsonAsync($"api/{Table}/{route}", body).Result.Content.ReadFromJsonAsync<T>().Result;

        private T Get<T>(string url) => Client().GetFromJsonAsync<T>(url).Result;

        /// <summary>
        /// Decodes a base64 string argument. A byte[] argument fails the cast.
        /// </summary>
        private static string Text(object base64) => System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)base64));

        // Picks an entry of an autocomplete as a user would: searches the typed text and takes the match.
        private static void Choose<T>(IRenderedComponent<IComponent> page, string label, string text)
        {
            Act(page, () =>
            {
                var box = page.FindComponents<MudAutocomplete<T>>().First(a => a.Instance.Label == label);
                // Runs the search with empty text and takes the first item whose display text
                // starts with the given text. A text that prefixes two entries therefore takes the
                // earlier one.
                var item = box.Instance.SearchFunc("", default).Result.First(i => box.Instance.ToStringFunc(i).StartsWith(text));
                _ = box.Instance.ValueChanged.InvokeAsync(item);
            });
            // Waits until the box shows the pick, which the page's dependent loading follows.
            page.WaitForAssertion(() => Assert.StartsWith(text, page.FindComponents<MudAutocomplete<T>>().First(a => a.Instance.Label == label).Instance.Text));
        }
    }
}
