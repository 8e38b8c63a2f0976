/*
 * Drives purchase and purchase return entry, their payment dialogs, the godown and supplier
 * request flows and the godown-to-godown list through bUnit, and checks the tax and round-off
 * helpers directly. Masters seeds an 18% tax, two items and a vendor. Pick, AddItem, Totals and
 * PlusButton work on any page type, and Request fills a request form that the router is showing.
 * After each save, a test either renders a fresh list or waits on the router's tree for the page
 * it returns to. Printing is checked through the jsOpenIntoNewTab calls that bUnit's JSInterop
 * records.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;
using NORDADEX.Shared.Models;
using NORDADEX.Server;
using Xunit;
using Pages = NORDADEX.Client.Pages;

namespace NORDADEX.Tests
{
    public class PurchaseTests : PageTest
    {
        // A wide window, so the payment drawers stay open as they do in a browser.
        public PurchaseTests(StandIn standIn) : base(standIn) =>
            JSInterop.Setup<MudBlazor.Services.BrowserWindowSize>("mudResizeListener.getBrowserWindowSize").SetResult(new MudBlazor.Services.BrowserWindowSize { Width = 1500, Height = 1100 });

        // An 18% tax, a cement bag at 350 before tax and a ton of sand at 1180 with the tax in it, and a vendor.
        private long Masters(string vendor)
        {
            // Both items use this tax, so every purchase line below adds 18%.
            var tax = Add("Taxs", new { TaxName = "GST 18%", GST = 18m });
            var category = Add("ItemCategory", new { CategoryName = "Cement" });
            Add("ItemDetails", new { ItemName = "PPC cement bag", CategoryId = category, TaxId = tax, PurchasePrice = 350m });
            // With the tax included in the price, 1180 splits into 1000 base and 180 tax per ton.
            Add("ItemDetails", new { ItemName = "River sand ton", CategoryId = category, TaxId = tax, PurchasePrice = 1180m, IsPurchasePriceWithTax = true });
            // Returns the vendor's id for the stored-record checks.
            return Add("Vendor", new { Name = vendor, PhoneNumber = "9840011223" });
        }

        // Picks the first option an autocomplete offers for the typed text, once the page has loaded its list.
        private static void Pick<TPage, T>(IRenderedComponent<TPage> page, string label, string text) where TPage : class, IComponent
        {
            // Chooses by label among the page's autocompletes of type T, since a page can hold
            // several of one type.
            var box = page.FindComponents<MudAutocomplete<T>>().First(a => a.Instance.Label == label);
            var option = default(T);
            // Retries until SearchFunc returns at least one option; First throws while the list is
            // still empty, and WaitForAssertion treats that as a failed try.
            page.WaitForAssertion(() => option = box.Instance.SearchFunc(text, CancellationToken.None).Result.First());
            Act(page, () => box.Instance.ValueChanged.InvokeAsync(option));
        }

        private static void AddItem<TPage>(IRenderedComponent<TPage> page, string item, string qty) where TPage : class, IComponent
        {
            // A quantity of 0 is passed on as it is; the page, not this helper, refuses it.
            Pick<TPage, ItemDetails>(page, "Product/Service", item);
            Act(page, () => Input(page, "Qty").Change(qty));
            Act(page, () => Button(page, "+ Add Item").Click());
        }

        /// <summary>
        /// The last paper holding "Taxable Amount" is the totals panel.
        /// </summary>
        private static string Totals<TPage>(IRenderedComponent<TPage> page) where TPage : class, IComponent =>
            page.FindAll(".mud-paper").Last(p => p.TextContent.Contains("Taxable Amount")).TextContent;

        /// <summary>
        /// Takes the first icon button whose Icon contains this path data.
        /// </summary>
        private static IRenderedComponent<MudIconButton> PlusButton<TPage>(IRenderedComponent<TPage> page) where TPage : class, IComponent =>
            page.FindComponents<MudIconButton>().First(b => b.Instance.Icon.Contains("M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z"));

        /// <summary>
        /// A zero quantity is refused; a purchase of 10 bags saves with its totals and payment,
        /// shows on the list, has its lines replaced on edit and is printed from the list.
        /// </summary>
        [Fact]
        public void Purchase_refuses_an_item_without_qty_then_saves_totals_lists_edits_and_prints()
        {
            var vendor = Masters("Kaveri Steel");
            RenderProviders();
            var page = Render<Pages.Purchase.Purchase.AddOrUpdate>();
            Pick<Pages.Purchase.Purchase.AddOrUpdate, Vendor>(page, "Vendor(s)", "Kaveri");
            AddItem(page, "PPC cement bag", "0");
            // A zero quantity brings the mandatory-field snackbar.
            Snackbars.WaitForAssertion(() => Assert.Contains("Item and Qty mandatory", Snackbars.Markup));
            AddItem(page, "PPC cement bag", "10");
            // 10 × 350 = 3500, plus 18% tax of 630, gives 4130 on the row and in the totals.
            page.WaitForAssertion(() => Assert.Contains("4130", Row(page, "PPC cement bag").TextContent));
            Assert.Contains("4130", Totals(page));
            // Paying 1000 of 4130 leaves the purchase partly paid.
            Act(page, () => Input(page, "Paid Amount").Change("1000"));
            Act(page, () => Button(page, "Save").Click());
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List<PurhcaseDTO>("Purchase"), p => p.VendorId == vendor && p.TotalAmount == 4130m));
            var id = StandIn.Store.List<PurhcaseDTO>("Purchase").Single(p => p.VendorId == vendor).Id;

            var list = Render<Pages.Purchase.Purchase.Index>();
            list.WaitForAssertion(() => Assert.Contains("Partial Paid", Row(list, "Kaveri Steel").TextContent));
            // The list shows the purchase code as PUR-{id}.
            Assert.Contains($"PUR-{id}", Row(list, "Kaveri Steel").TextContent);
            Assert.Contains("1000", Row(list, "Kaveri Steel").TextContent);

            var edit = Render<Pages.Purchase.Purchase.Update>(p => p.Add(x => x.id, $"{id}"));
            // Waits for the saved line to load into the edit page before changing it.
            edit.WaitForAssertion(() => Row(edit, "PPC cement bag"));
            AddItem(edit, "River sand ton", "2");
            // The first button in the cement row removes that line.
            Act(edit, () => Row(edit, "PPC cement bag").QuerySelector("button").Click());
            // Only the 2 tons of sand are left: 2 × 1000 base + 360 tax = 2360.
            edit.WaitForAssertion(() => Assert.Contains("2360", Totals(edit)));
            Act(edit, () => Button(edit, "Save").Click());
            edit.WaitForAssertion(() => Assert.Equal(2360m, StandIn.Store.List<PurhcaseDTO>("Purchase").Single(p => p.Id == id).TotalAmount));
            // The stored lines are replaced, not merged, so only the sand remains.
            Assert.Equal("River sand ton", StandIn.Store.List<PurhcaseDTO>("Purchase").Single(p => p.Id == id).PurhcaseItemDTOs.Single().ItemName);

            list = Render<Pages.Purchase.Purchase.Index>();
            list.WaitForAssertion(() => Assert.Contains("2360", Row(list, "Kaveri Steel").TextContent));
            // The DC button prints by opening Purchase-{id}.html in a new tab through JS.
            Act(list, () => Row(list, "Kaveri Steel").QuerySelector("button[title='DC']").Click());
            list.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations, i => i.Identifier == "jsOpenIntoNewTab" && (string)i.Arguments[0] == $"Purchase-{id}.html"));
        }

        /// <summary>
        /// A payment made from the purchase list lowers the unpaid amount on the list and in the
        /// vendor's ledger.
        /// </summary>
        [Fact]
        public void A_payment_through_the_purchase_list_lowers_the_balance_and_the_ledger()
        {
            var vendor = Add("Vendor", new { Name = "Lotus Hardware", PhoneNumber = "9000022222" });
            // Seeded with no payment, so it lists as Pending with the whole 5000 unpaid.
            var purchase = Add("Purchase", new { VendorId = vendor, InvoiceNo = "PUR-90", DCode = "PUR-90", TotalAmount = 5000m, IsInvoice = true, InvoiceDate = new DateTime(2026, 12, 1) });
            var provider = RenderProviders();
            var list = Render<Pages.Purchase.Purchase.Index>();
            list.WaitForAssertion(() => Assert.Contains("Pending", Row(list, "Lotus Hardware").TextContent));

            // The row's first button opens the payment dialog.
            Act(list, () => Row(list, "Lotus Hardware").QuerySelector("button").Click());
            var dialog = list.WaitForComponent<Pages.Purchase.Purchase.AddPPayment>();
            // The amount payable starts at the full unpaid 5000.
            Assert.Equal(5000m, dialog.Instance.model.AmountPayable);
            Act(dialog, () => dialog.FindComponent<MudNumericField<decimal>>().Find("input").Change("1500"));
            Act(dialog, () => Button(dialog, "Submit").Click());
            // The payment is stored against the purchase id with 1500.
            list.WaitForAssertion(() => Assert.Contains(StandIn.Store.List("PurchasePayment"), p => Store.Number(p, "PurchaseDetailId") == purchase && Store.Number(p, "AmountPayable") == 1500m));

            list = Render<Pages.Purchase.Purchase.Index>();
            list.WaitForAssertion(() => Assert.Contains("Partial Paid", Row(list, "Lotus Hardware").TextContent));
            // &nbsp; stands in the raw markup, so this check reads the markup, not the text.
            Assert.Contains("Payments:&nbsp;₹&nbsp;1500", list.Markup);
            var vendors = Render<Pages.Masters.Vendor.Index>();
            Act(vendors, () => Row(vendors, "Lotus Hardware").QuerySelector("button[title='LEDGER']").Click());
            // The ledger dialog shows 5000 − 1500 = 3500.
            provider.WaitForAssertion(() => Assert.Contains("3500", provider.Find(".mud-dialog tbody").TextContent));
        }

        /// <summary>
        /// A purchase return saves with a part payment, its dialog takes the rest, and an edit
        /// stores its reference and prints.
        /// </summary>
        [Fact]
        public void Purchase_return_saves_with_a_part_paid_takes_the_rest_through_its_payment_dialog_edits_and_prints()
        {
            Masters("Ganga Traders");
            RenderProviders();
            var page = Render<Pages.Purchase.PurchaseReturn.AddOrUpdate>();
            Pick<Pages.Purchase.PurchaseReturn.AddOrUpdate, Vendor>(page, "Vendor(s)", "Ganga");
            AddItem(page, "PPC cement bag", "0");
            Snackbars.WaitForAssertion(() => Assert.Contains("Item and Qty mandatory", Snackbars.Markup));
            AddItem(page, "PPC cement bag", "3");
            // 3 × 350 = 1050, plus 189 tax, gives 1239.
            page.WaitForAssertion(() => Assert.Contains("1239", Totals(page)));
            Act(page, () => Input(page, "Paid Amount").Change("500"));
            Act(page, () => Button(page, "Save").Click());
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List<PurhcaseReturnDTO>("PurchaseReturn"), r => r.Vendor?.Name == "Ganga Traders" && r.TotalAmount == 1239m));
            var id = StandIn.Store.List<PurhcaseReturnDTO>("PurchaseReturn").Single(r => r.Vendor?.Name == "Ganga Traders").Id;

            var list = Render<Pages.Purchase.PurchaseReturn.Index>();
            list.WaitForAssertion(() => Assert.Contains("Partial Paid", Row(list, "Ganga Traders").TextContent));
            Act(list, () => Row(list, "Ganga Traders").QuerySelector("button").Click());
            var dialog = list.WaitForComponent<Pages.Purchase.PurchaseReturn.AddPRPayment>();
            // The payable amount is what is left: 1239 − 500 = 739.
            Assert.Equal(739m, dialog.Instance.model.AmountPayable);
            // Submitting without a change pays the whole 739.
            Act(dialog, () => Button(dialog, "Submit").Click());
            // The return's payments add up to 500 + 739 = 1239, the paid amount from the save
            // included.
            list.WaitForAssertion(() => Assert.Equal(1239m, StandIn.Store.List("PurchaseReturnPayment").Where(p => Store.Number(p, "PurchaseReturnDetailId") == id).Sum(p => Store.Number(p, "AmountPayable"))));
            list = Render<Pages.Purchase.PurchaseReturn.Index>();
            // Once fully paid, the row no longer shows Partial.
            list.WaitForAssertion(() => Assert.DoesNotContain("Partial", Row(list, "Ganga Traders").TextContent));

            var edit = Render<Pages.Purchase.PurchaseReturn.Update>(p => p.Add(x => x.id, $"{id}"));
            edit.WaitForAssertion(() => Row(edit, "PPC cement bag"));
            Act(edit, () => Input(edit, "Reference").Change("DN-77"));
            // Save and Print stores the reference and opens PurchaseReturn-{id}.html.
            Act(edit, () => Button(edit, "Save and Print").Click());
            edit.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations, i => i.Identifier == "jsOpenIntoNewTab" && (string)i.Arguments[0] == $"PurchaseReturn-{id}.html"));
            // The stored reference is the one typed in the edit.
            Assert.Equal("DN-77", StandIn.Store.List<PurhcaseReturnDTO>("PurchaseReturn").Single(r => r.Id == id).Reference);
        }

        // Adds a request on the page the router shows, from its list's Add: material, quantity and the place picked.
        private static void Request<TPage>(IRenderedComponent<Microsoft.AspNetCore.Components.Routing.Router> app, string placeLabel, string place, string material, string qty) where TPage : class, IComponent
        {
            // Waits until the material box holds a preselected value, so the form's lists are
            // loaded before anything is picked.
            app.WaitForAssertion(() => Assert.NotEmpty(app.FindComponent<TPage>().FindComponents<MudAutocomplete<MeterialMaster>>().Single().Instance.Value?.MaterialName));
            var page = app.FindComponent<TPage>();
            Pick<TPage, OutSourceDetails>(page, placeLabel, place);
            Pick<TPage, MeterialMaster>(page, "Material (s)", material);
            Act(page, () => Input(page, "Qty").Change(qty));
            // The plus button adds the material and quantity as a line, and submitting the form
            // then saves the request.
            Act(page, () => PlusButton(page).Find("button").Click());
            Act(page, () => page.Find("form").Submit());
        }

        /// <summary>
        /// A godown entry request is added from its list, approved by saving its edit form and
        /// deleted through the same form.
        /// </summary>
        [Fact]
        public void Godown_entry_request_is_added_from_its_list_approved_through_its_edit_and_deleted()
        {
            Add("OutSourceDetails", new { CompanyName = "Ambattur Godown", IsGoDown = true });
            Add("Vendor", new { Name = "Chola Props", PhoneNumber = "9000033333" });
            Add("MaterialMasters", new { MaterialName = "Steel prop 3m" });
            RenderProviders();
            // Browse returns the router's rendered tree, so the list that the page returns to
            // after Save is found in the same tree.
            var app = Browse("/master/godownpurchaseentryrequest/index");
            Act(app, () => Button(app, "Add").Click());
            app.WaitForAssertion(() => Assert.NotEmpty(app.FindComponent<Pages.PendingRequest.GodownEntryPendingRequest.AddOrUpdate>().FindComponents<MudAutocomplete<MeterialMaster>>().Single().Instance.Value?.MaterialName));
            Assert.True(Input(app, "Select Godown").HasAttribute("required")); // the browser sends no form without a godown
            // The vendor is picked here; Request covers the godown, the material and the quantity.
            Pick<Pages.PendingRequest.GodownEntryPendingRequest.AddOrUpdate, Vendor>(app.FindComponent<Pages.PendingRequest.GodownEntryPendingRequest.AddOrUpdate>(), "Select Vendor", "Chola");
            Request<Pages.PendingRequest.GodownEntryPendingRequest.AddOrUpdate>(app, "Select Godown", "Ambattur", "Steel prop", "40");
            app.WaitForAssertion(() => Assert.Contains("Chola Props", Row(app, "Ambattur Godown").TextContent)); // the list, after Save
            // The single godown request holds one line of 40.
            Assert.Equal(40m, StandIn.Store.List<PurchaseEntryRequestDTO>("PurchaseEntryRequest").Single(r => r.IsGodown).Items.Single().Quantity);
            // A new request shows no approver yet.
            Assert.DoesNotContain("admin", Row(app, "Ambattur Godown").TextContent);

            Act(app, () => Row(app, "Ambattur Godown").QuerySelector(".mud-button-filled-success").Click());
            app.WaitForAssertion(() => Assert.Contains("Steel prop 3m", app.FindComponent<Pages.PendingRequest.GodownEntryPendingRequest.AddOrUpdate>().Markup));
            Act(app, () => app.Find("form").Submit()); // saving the pending request approves it
            // After approval the row shows the approver and today's date as dd-MM-yyyy.
            app.WaitForAssertion(() => Assert.Contains("admin", Row(app, "Ambattur Godown").TextContent));
            Assert.Contains(DateTime.Today.ToString("dd-MM-yyyy"), Row(app, "Ambattur Godown").TextContent);

            // The row's delete opens the same form with its items, and submitting that form
            // deletes the request.
            Act(app, () => Row(app, "Ambattur Godown").QuerySelector(".mud-button-filled-error").Click());
            app.WaitForAssertion(() => Assert.Contains("Steel prop 3m", app.FindComponent<Pages.PendingRequest.GodownEntryPendingRequest.AddOrUpdate>().Markup));
            Act(app, () => app.Find("form").Submit());
            app.WaitForAssertion(() => Assert.DoesNotContain("Ambattur Godown", app.Markup));
            // No godown request is left in the store.
            Assert.DoesNotContain(StandIn.Store.List<PurchaseEntryRequestDTO>("PurchaseEntryRequest"), r => r.IsGodown);
        }

        /// <summary>
        /// Supplier inward requests have their own list for adding, editing and deleting, and are
        /// approved on their own pending page.
        /// </summary>
        [Fact]
        public void Supplier_inward_requests_have_their_own_list_to_add_edit_and_delete_and_are_approved_on_their_pending_page()
        {
            Add("OutSourceDetails", new { CompanyName = "Sri Ram Rentals", IsRental = true });
            Add("MaterialMasters", new { MaterialName = "Plywood sheet" });
            Add("OutSourceDetails", new { CompanyName = "Porur Godown", IsGoDown = true });
            // Uses the row count, 2 here, as the OutSourceDetailsId; the godown list then shows
            // the row under the godown, so the count matches the godown's id.
            Add("PurchaseEntryRequest", new { OutSourceDetailsId = StandIn.Store.List("OutSourceDetails").Count });
            RenderProviders();
            var app = Browse("/master/godownpurchaseentryrequest/index");
            app.WaitForAssertion(() => Row(app, "Porur Godown"));
            Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().NavigateTo("/master/supplierinwardrequest/index"); // from the menu
            // The supplier list leaves out the godown request.
            app.WaitForAssertion(() => Assert.DoesNotContain("Porur Godown", app.Markup));
            Act(app, () => Button(app, "Add").Click());
            Request<Pages.Request.SupplierInwardRequest.AddOrUpdate>(app, "Select Supplier", "Sri Ram", "Plywood", "25");
            app.WaitForAssertion(() => Row(app, "Sri Ram Rentals")); // the list, after Save
            // The saved request is the only one with IsRental set.
            var id = StandIn.Store.List<PurchaseEntryRequestDTO>("PurchaseEntryRequest").Single(r => r.IsRental).Id;

            Act(app, () => Row(app, "Sri Ram Rentals").QuerySelector(".mud-button-filled-success").Click());
            app.WaitForAssertion(() => Assert.Contains("Plywood sheet", app.FindComponent<Pages.Request.SupplierInwardRequest.AddOrUpdate>().Markup));
            // Saving from the supplier edit keeps the request on the list without approving it.
            Act(app, () => app.Find("form").Submit());
            app.WaitForAssertion(() => Row(app, "Sri Ram Rentals"));
            // The pending page is reached with the request's id.
            Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().NavigateTo($"/pendingrequest/supplierinwardpendingrequest/addorupdate/{id}");
            app.WaitForAssertion(() => Assert.Contains("Plywood sheet", app.FindComponent<Pages.PendingRequest.SupplierInwardPendingRequest.AddOrUpdate>().Markup));
            Act(app, () => app.Find("form").Submit()); // approved on its pending page, which goes back to the list
            app.WaitForAssertion(() => Assert.Contains("admin", Row(app, "Sri Ram Rentals").TextContent));

            Act(app, () => Row(app, "Sri Ram Rentals").QuerySelector(".mud-button-filled-error").Click());
            // The delete form lists the plywood line with its quantity of 25.
            app.WaitForAssertion(() => Assert.Contains("25", Row(app.FindComponent<Pages.Request.SupplierInwardRequest.AddOrUpdate>(), "Plywood sheet").TextContent));
            Act(app, () => app.Find("form").Submit());
            app.WaitForAssertion(() => Assert.DoesNotContain("Sri Ram Rentals", app.Markup));
            // The request is gone from the store as well.
            Assert.Null(StandIn.Store.Get("PurchaseEntryRequest", id));
        }

        /// <summary>
        /// The godown-to-godown list shows godown requests with their date, destination and item
        /// lines.
        /// </summary>
        [Fact]
        public void Godown_to_godown_requests_list_the_godown_ones_with_their_items()
        {
            var from = new OutSourceDetails { CompanyName = "Porur Godown", IsGoDown = true };
            var to = new OutSourceDetails { CompanyName = "Guindy Godown", IsGoDown = true };
            // The first request goes from one godown to the other with a line of 15; the second
            // runs the other way and is marked IsRental, and it stays off this list.
            Add("StockTransferRequest", new StockTransferRequestDTO { EntryDate = new DateTime(2026, 12, 9), SelectedSourceOutsourceDetail = from, SelectedDestinationOutsourceDetail = to, Items = { new StockTransferItemDetailDTO { MaterialName = "Steel prop 3m", Quantity = 15 } } });
            Add("StockTransferRequest", new { EntryDate = new DateTime(2026, 12, 9), SelectedSourceOutsourceDetail = to, SelectedDestinationOutsourceDetail = from, IsRental = true });

            RenderProviders();
            var page = Render<Pages.Request.GodownToGodownRequest.Index>();
            page.WaitForAssertion(() => Assert.Contains("Guindy Godown", Row(page, "Porur Godown").TextContent));
            // The entry date is shown as dd-MM-yyyy.
            Assert.Contains("09-12-2026", Row(page, "Porur Godown").TextContent);
            Assert.Contains("15", Row(page, "Steel prop 3m").TextContent);
            // The heading count is 1, the godown request only.
            Assert.Contains("Godown To Godown (1)", page.Markup);
        }

        /// <summary>
        /// Checks the tax split and the round-off helpers directly, without a page.
        /// </summary>
        [Fact]
        public void A_price_with_tax_in_it_splits_into_base_and_tax_and_round_off_brings_the_total_to_whole_rupees()
        {
            // A price with tax in it: 1180 / 1.18 = 1000 base, × 2 = 2000 total, and 18% of 2000 =
            // 360 tax.
            var sand = TaxCalculation.TaxCalculate(new TaxAmountInput { IsInclude = true, BaseAmount = 1180m, GST = 18m, Qty = 2 });
            Assert.Equal((1000m, 2000m, 360m), (sand.BaseAmount, sand.TotalAmount, sand.TaxAmount));
            // The tax splits into CGST and SGST, which add back up to it.
            Assert.Equal(sand.TaxAmount, sand.CGST + sand.SGST);
            // With round off on, 1239.45 gives a round-off amount of 0.45, its fraction; with it
            // off the amount is 0.
            Assert.Equal(0.45m, RoundOffCalculation.RoundOffCalculate(new RoundOffInput { IsRoundOff = true, Value = 1239.45m }).RoundOffAmount);
            Assert.Equal(0m, RoundOffCalculation.RoundOffCalculate(new RoundOffInput { IsRoundOff = false, Value = 1239.45m }).RoundOffAmount);
        }

        /// <summary>
        /// The dashboard's Total Purchase card links to the route that the purchase list page
        /// declares.
        /// </summary>
        [Fact]
        public void The_dashboard_total_purchase_card_leads_to_the_purchase_list_page()
        {
            RenderProviders();
            var dashboard = Render<Pages.Dashboard.Dashboard>();
            dashboard.WaitForAssertion(() => Assert.Contains("Total Purchase", dashboard.Find("a[href='/purchase/purchase/index']").TextContent));
            // The purchase list page's route attribute has the same template as the card's href,
            // so the link reaches that page.
            Assert.Contains(typeof(Pages.Purchase.Purchase.Index).GetCustomAttributes(typeof(RouteAttribute), false), r => ((RouteAttribute)r).Template == "/purchase/purchase/index");
        }
    }
}
