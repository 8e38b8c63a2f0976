/*
 * Exercises the master-data pages for customers, sites, price lists, vendors, items, godowns and
 * out sources, and reads two server endpoints directly. Page tests first submit a dialog form
 * empty to see its validation message, then submit real values and check both the page markup and
 * StandIn.Store. Records a page needs are seeded with Add, and its result serves as the record's
 * id in later parameters and assertions. The last two tests render nothing: they call the server
 * through Get and check list filtering and a vendor ledger's running balance in the returned JSON.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using AngleSharp.Dom;
using Bunit;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using Xunit;
using Masters = NORDADEX.Client.Pages.Masters;

namespace NORDADEX.Tests
{
    public class CustomerVendorMastersTests : PageTest
    {
        public CustomerVendorMastersTests(StandIn standIn) : base(standIn) { }

        [Fact]
        public void Customers_refuse_an_empty_name_then_add_open_the_bio_data_and_delete()
        {
            var provider = RenderProviders();
            var page = Render<Masters.Customers.Index>();
            // The Add button opens the dialog in the provider, and the empty submit must be
            // refused for the missing customer name.
            Act(page, () => Button(page, "Add").Click());
            provider.WaitForAssertion(() => provider.Find("form"));
            Act(provider, () => provider.Find("form").Submit());
            provider.WaitForAssertion(() => Assert.Contains("The CustomerName field is required", provider.Markup));

            Act(provider, () => Input(provider, "Customer Name").Change("Lakshmi Builders"));
            Act(provider, () => Input(provider, "Contact Number").Change("9840012345"));
            Act(provider, () => Input(provider, "Referral Name").Change("Mohan"));
            Act(provider, () => Input(provider, "Referral Number").Change("9840055555"));
            // The referral fields are stored along with the name, and the assertion below reads
            // them back from the store.
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("Lakshmi Builders", page.Markup));
            Assert.Contains(StandIn.Store.List<CustomerDetailsDto>("CustomerDetails"), c => c.CustomerName == "Lakshmi Builders" && c.ReferralName == "Mohan" && c.ReferralNumber == "9840055555");
            // The id is kept so the deletion can later be confirmed in the store and not only in
            // the markup.
            var id = StandIn.Store.List<CustomerDTO>("CustomerDetails").Single(c => c.CustomerName == "Lakshmi Builders").Id;

            // Bio Data downloads a file through the jsDownloadFile JS call; its second argument is
            // the file's bytes, which must contain the customer's name once decoded as UTF-8.
            Act(page, () => Row(page, "Lakshmi Builders").QuerySelector("button[title='Bio Data']").Click());
            page.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations, i => i.Identifier == "jsDownloadFile"
                && System.Text.Encoding.UTF8.GetString((byte[])i.Arguments[1]).Contains("Lakshmi Builders")));

            // DELETE asks for confirmation, and "Delete!" in the provider confirms it.
            Act(page, () => Row(page, "Lakshmi Builders").QuerySelector("button[title='DELETE']").Click());
            Act(provider, () => Button(provider, "Delete!").Click());
            page.WaitForAssertion(() => Assert.DoesNotContain("Lakshmi Builders", page.Markup));
            // Store.Get returns null once no record has that id.
            Assert.Null(StandIn.Store.Get("CustomerDetails", id));
        }

        [Fact]
        public void Customer_site_links_its_price_list_which_saves_an_edited_rate_and_shows_it_next_time()
        {
            // The material's master rate of 12 differs from the 9.75 saved later, so the list can
            // show both rates side by side.
            var customer = Add("CustomerDetails", new { CustomerName = "Kumar Constructions" });
            var site = Add("SiteLocations", new { CustomerId = customer, SiteName = "Velachery" });
            var material = Add("MaterialMasters", new { MaterialName = "Steel Prop", Rate = 12m });
            // Both page parameters are strings, so the ids are formatted into text; the same
            // builder renders the price list twice.
            Action<ComponentParameterCollectionBuilder<Masters.Customers.PriceList>> ids = p => p.Add(x => x.customerid, $"{customer}").Add(x => x.sitelocationid, $"{site}");

            RenderProviders();
            var sites = Render<Masters.Customers.UpdateCustomerSite>(p => p.Add(x => x.id, $"{customer}"));
            // The site's row links to the price-list route for this customer and site.
            sites.WaitForAssertion(() => Assert.Equal($"/masters/sites/pricelist/{customer}/{site}", Row(sites, "Velachery").QuerySelector("a").GetAttribute("href")));

            var page = Render(ids);
            // The row's button is clicked once to edit, then the rate input is changed, then the
            // button is clicked again to save.
            Act(page, () => Row(page, "Steel Prop").QuerySelector("button").Click());
            Act(page, () => page.Find("tr.mud-table-row input").Change("9.75"));
            Act(page, () => Row(page, "Steel Prop").QuerySelector("button").Click());
            // The saved price row must link the material and the customer with the edited rate;
            // the casts read the JSON values as numbers.
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List("PriceList"), p => (long)p["MaterialId"] == material && (long)p["CustomerId"] == customer && (decimal)p["Rate"] == 9.75m));

            var again = Render(ids);
            // A fresh render must show the first three cells as name, master rate and saved
            // customer rate.
            again.WaitForAssertion(() => Assert.Equal(new[] { "Steel Prop", "12", "9.75" }, Row(again, "Steel Prop").QuerySelectorAll("td").Take(3).Select(td => td.TextContent.Trim())));
        }

        [Fact]
        public void Vendors_refuse_an_empty_name_then_add_and_show_the_ledger()
        {
            var provider = RenderProviders();
            var page = Render<Masters.Vendor.Index>();
            Act(page, () => Button(page, "Add").Click());
            // The name is cleared explicitly before the first submit, so the required message is
            // expected even if the form prefills it.
            Act(provider, () => Input(provider, "Name").Change(""));
            Act(provider, () => provider.Find("form").Submit());
            provider.WaitForAssertion(() => Assert.Contains("The Name field is required", provider.Markup));
            Act(provider, () => Input(provider, "Name").Change("Sri Steel Suppliers"));
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("Sri Steel Suppliers", page.Markup));

            // The vendor's id is read from the store so that a purchase can be seeded against it
            // after the page has saved it.
            var vendor = StandIn.Store.List<Vendor>("Vendor").Single(v => v.Name == "Sri Steel Suppliers").Id;
            Add("Purchase", new { VendorId = vendor, InvoiceNo = "P-101", InvoiceDate = new DateTime(2026, 12, 1), TotalAmount = 5000m });
            Act(page, () => Row(page, "Sri Steel Suppliers").QuerySelector("button[title='LEDGER']").Click());
            // The ledger opens in a dialog, and the seeded purchase's invoice number must appear
            // in its table body.
            provider.WaitForAssertion(() => Assert.Contains("P-101", provider.Find(".mud-dialog tbody").TextContent));
        }

        [Fact]
        public void Items_refuse_an_empty_name_then_add_an_item()
        {
            // The items page asks MudBlazor's resize listener for the browser window size, and
            // this gives that call a result.
            JSInterop.Setup<MudBlazor.Services.BrowserWindowSize>("mudResizeListener.getBrowserWindowSize").SetResult(new() { Width = 1400, Height = 900 });
            RenderProviders();
            var page = Render<Masters.Items.Index>();
            Act(page, () => Button(page, "Add").Click());
            // Save with nothing entered must show the material-name message inside the page, since
            // this form is not in a dialog.
            Act(page, () => Button(page, "Save").Click());
            page.WaitForAssertion(() => Assert.Contains("'Material Name' must not be empty", page.Markup));

            // Input fires the input event rather than change, which these fields are expected to
            // react to.
            Act(page, () => Input(page, "Material Name").Input("Wall Panel"));
            Act(page, () => Input(page, "Per Feet Rate").Input("20"));
            Act(page, () => Button(page, "Save").Click());
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List<MeterialMaster>("MaterialMasters"), m => m.MaterialName == "Wall Panel" && m.Rate == 20m));
        }

        [Fact]
        public void Godowns_refuse_an_empty_name_then_add_a_godown_and_delete_it()
        {
            var provider = RenderProviders();
            var page = Render<Masters.Godown.Index>();
            Act(page, () => Button(page, "Add").Click());
            Act(provider, () => provider.Find("form").Submit());
            provider.WaitForAssertion(() => Assert.Contains("The CompanyName field is required", provider.Markup));
            // The input labelled Godown fills CompanyName, and the record is stored among the out
            // sources with IsGoDown set.
            Act(provider, () => Input(provider, "Godown").Change("Ambattur Yard"));
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("Ambattur Yard", page.Markup));
            Assert.Contains(StandIn.Store.List<OutSourceDetails>("OutSourceDetails"), o => o.CompanyName == "Ambattur Yard" && o.IsGoDown);

            Act(page, () => Row(page, "Ambattur Yard").QuerySelector("button[title='DELETE']").Click());
            Act(provider, () => Button(provider, "Delete!").Click());
            page.WaitForAssertion(() => Assert.DoesNotContain("Ambattur Yard", page.Markup));
        }

        [Fact]
        public void Out_source_is_added_and_its_material_rate_is_edited_and_saved()
        {
            var provider = RenderProviders();
            var page = Render<Masters.OutSources.Index>();
            Act(page, () => Button(page, "Add").Click());
            Act(provider, () => Input(provider, "Supplier").Change("Raja Rentals"));
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("Raja Rentals", page.Markup));
            // The new out source's id is taken from the store to render its rates page; the
            // material is seeded only after it is saved.
            var outSource = StandIn.Store.List<OutSourceDetails>("OutSourceDetails").Single(o => o.CompanyName == "Raja Rentals").Id;
            var material = Add("MaterialMasters", new { MaterialName = "Cup Lock", Rate = 8m });

            var rates = Render<Masters.OutSources.UpdateOutSourceItemDetails>(p => p.Add(x => x.id, $"{outSource}"));
            // The same edit, change and save sequence as the customer price list, but against the
            // out source's per-day rate.
            Act(rates, () => Row(rates, "Cup Lock").QuerySelector("button").Click());
            Act(rates, () => rates.Find("tr.mud-table-row input").Change("7.5"));
            Act(rates, () => Row(rates, "Cup Lock").QuerySelector("button").Click());
            rates.WaitForAssertion(() => Assert.Contains(StandIn.Store.List<OutSourceItemDetailsDto>("OutSourceItemDetails"), r => r.OutSourceDetailsId == outSource && r.MaterialId == material && r.PerDayRate == 7.5m));
            rates.WaitForAssertion(() => Assert.Contains("7.5", Row(rates, "Cup Lock").TextContent));
        }

        [Fact]
        public void Site_needs_a_customer_then_is_stored_for_that_customer()
        {
            var customer = Add("CustomerDetails", new { CustomerName = "Anand Infra" });
            var provider = RenderProviders();
            var page = Render<Masters.SiteLocations.Index>();
            Act(page, () => Button(page, "Add").Click());
            // The dialog component is kept so its model can be set directly once the missing
            // customer has been refused.
            var dialog = provider.WaitForComponent<Masters.Customers.AddSiteLocationDialog>();
            Act(provider, () => Input(provider, "Site Name").Change("Guindy Mall"));
            Act(provider, () => provider.Find("form").Submit());
            provider.WaitForAssertion(() => Assert.Contains("Select a customer", provider.Markup));

            // The customer is set on the dialog's model rather than picked from a list, and the
            // second submit must store the site for it.
            dialog.Instance.siteLocation.CustomerId = customer;
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("Guindy Mall", page.Markup));
            Assert.Contains(StandIn.Store.List<SiteLocations>("SiteLocations"), s => s.SiteName == "Guindy Mall" && s.CustomerId == customer);
        }

        [Fact]
        public async Task Godown_list_has_only_godowns_and_out_source_list_none()
        {
            // One godown and one plain out source, so each endpoint has a record it should keep
            // and one it should leave out.
            Add("OutSourceDetails", new { CompanyName = "Yard One", IsGoDown = true });
            Add("OutSourceDetails", new { CompanyName = "Hire Co", IsGoDown = false });

            var godowns = await Get<List<OutSourceDetails>>("api/OutSourceDetails/GetGoDownListAsync");
            var outSources = await Get<List<OutSourceDetails>>("api/OutSourceDetails/GetListAsync");

            // The godown list may only hold godowns, and the plain list may hold none.
            Assert.All(godowns, g => Assert.True(g.IsGoDown));
            Assert.Contains(godowns, g => g.CompanyName == "Yard One");
            Assert.DoesNotContain(outSources, o => o.IsGoDown);
            Assert.Contains(outSources, o => o.CompanyName == "Hire Co");
        }

        [Fact]
        public async Task Vendor_ledger_credits_purchases_debits_returns_and_payments_in_date_order()
        {
            var vendor = Add("Vendor", new { Name = "Ledger Vendor" });
            // A vendor with nothing recorded yet gives an empty ledger.
            Assert.Empty(await Get<List<VendorLedgerDTO>>($"api/Vendor/VendorLedger/{vendor}"));
            // P-2 is the purchase that the payment below is made against.
            var purchase = Add("Purchase", new { VendorId = vendor, InvoiceNo = "P-2", InvoiceDate = new DateTime(2026, 12, 3), TotalAmount = 2000m });
            Add("Purchase", new { VendorId = vendor, InvoiceNo = "P-1", InvoiceDate = new DateTime(2026, 12, 1), TotalAmount = 5000m });
            // This purchase belongs to another vendor id and must not appear in the ledger.
            Add("Purchase", new { VendorId = vendor + 1000, InvoiceNo = "P-X", InvoiceDate = new DateTime(2026, 12, 2), TotalAmount = 900m });
            // A return of 500 against the same vendor.
            Add("PurchaseReturn", new { VendorId = vendor, InvoiceNo = "R-1", InvoiceDate = new DateTime(2026, 12, 4), TotalAmount = 500m });
            Add("PurchasePayment", new { PurchaseDetailId = purchase, PaymentDate = new DateTime(2026, 12, 5), AmountPayable = 1500m });

            var ledger = await Get<List<VendorLedgerDTO>>($"api/Vendor/VendorLedger/{vendor}");

            Assert.Equal(new[] { "P-1", "P-2", "R-1" }, ledger.Take(3).Select(l => l.InvoiceNo));
            // In date order the rows are P-1 +5000 = 5000, P-2 +2000 = 7000, R-1 -500 = 6500, then
            // the payment -1500 = 5000; P-X falls between them by date but is left out.
            Assert.Equal(new[] { 5000m, 7000m, 6500m, 5000m }, ledger.Select(l => l.Balance));
            // The payment is found through its purchase's vendor and is listed as a debit of 1500.
            Assert.Equal(("Payment", 1500m), (ledger[3].Type, ledger[3].DebitAmount));
        }

        /// <summary>
        /// Calls the server through Client() and reads the JSON reply as T.
        /// </summary>
        private async Task<T> Get<T>(string url) => await Client().GetFromJsonAsync<T>(url);
    }
}
