using Bunit;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;
using NORDADEX.Shared.Models;
using NORDADEX.Server;
using Xunit;
using Pages = NORDADEX.Client.Pages;

namespace NORDADEX.Tests
{
    public class AreaITests : PageTest
    {
        // A wide window, so the payment drawers stay open as they do in a browser.
        public AreaITests(StandIn standIn) : base(standIn) =>
            JSInterop.Setup<MudBlazor.Services.BrowserWindowSize>("mudResizeListener.getBrowserWindowSize").SetResult(new MudBlazor.Services.BrowserWindowSize { Width = 1500, Height = 1100 });

        // An 18% tax, a cement bag at 350 before tax and a ton of sand at 1180 with the tax in it, and a vendor.
        private long Masters(string vendor)
        {
            var tax = Add("Taxs", new { TaxName = "GST 18%", GST = 18m });
            var category = Add("ItemCategory", new { CategoryName = "Cement" });
            Add("ItemDetails", new { ItemName = "PPC cement bag", CategoryId = category, TaxId = tax, PurchasePrice = 350m });
            Add("ItemDetails", new { ItemName = "River sand ton", CategoryId = category, TaxId = tax, PurchasePrice = 1180m, IsPurchasePriceWithTax = true });
            return Add("Vendor", new { Name = vendor, PhoneNumber = "9840011223" });
        }

        // Picks the first option an autocomplete offers for the typed text, once the page has loaded its list.
        private static void Pick<TPage, T>(IRenderedComponent<TPage> page, string label, string text) where TPage : class, IComponent
        {
            var box = page.FindComponents<MudAutocomplete<T>>().First(a => a.Instance.Label == label);
            var option = default(T);
            page.WaitForAssertion(() => option = box.Instance.SearchFunc(text, CancellationToken.None).Result.First());
            Act(page, () => box.Instance.ValueChanged.InvokeAsync(option));
        }

        private static void AddItem<TPage>(IRenderedComponent<TPage> page, string item, string qty) where TPage : class, IComponent
        {
            Pick<TPage, ItemDetails>(page, "Product/Service", item);
            Act(page, () => Input(page, "Qty").Change(qty));
            Act(page, () => Button(page, "+ Add Item").Click());
        }

        private static string Totals<TPage>(IRenderedComponent<TPage> page) where TPage : class, IComponent =>
            page.FindAll(".mud-paper").Last(p => p.TextContent.Contains("Taxable Amount")).TextContent;

        private static IRenderedComponent<MudIconButton> PlusButton<TPage>(IRenderedComponent<TPage> page) where TPage : class, IComponent =>
            page.FindComponents<MudIconButton>().First(b => b.Instance.Icon.Contains("M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z"));

        [Fact]
        public void Purchase_refuses_an_item_without_qty_then_saves_totals_lists_edits_and_prints()
        {
            var vendor = Masters("Kaveri Steel");
            RenderProviders();
            var page = Render<Pages.Purchase.Purchase.AddOrUpdate>();
            Pick<Pages.Purchase.Purchase.AddOrUpdate, Vendor>(page, "Vendor(s)", "Kaveri");
            AddItem(page, "PPC cement bag", "0");
            Snackbars.WaitForAssertion(() => Assert.Contains("Item and Qty mandatory", Snackbars.Markup));
            AddItem(page, "PPC cement bag", "10");
            page.WaitForAssertion(() => Assert.Contains("4130", Row(page, "PPC cement bag").TextContent));
            Assert.Contains("4130", Totals(page));
            Act(page, () => Input(page, "Paid Amount").Change("1000"));
            Act(page, () => Button(page, "Save").Click());
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List<PurhcaseDTO>("Purchase"), p => p.VendorId == vendor && p.TotalAmount == 4130m));
            var id = StandIn.Store.List<PurhcaseDTO>("Purchase").Single(p => p.VendorId == vendor).Id;

            var list = Render<Pages.Purchase.Purchase.Index>();
            list.WaitForAssertion(() => Assert.Contains("Partial Paid", Row(list, "Kaveri Steel").TextContent));
            Assert.Contains($"PUR-{id}", Row(list, "Kaveri Steel").TextContent);
            Assert.Contains("1000", Row(list, "Kaveri Steel").TextContent);

            var edit = Render<Pages.Purchase.Purchase.Update>(p => p.Add(x => x.id, $"{id}"));
            edit.WaitForAssertion(() => Row(edit, "PPC cement bag"));
            AddItem(edit, "River sand ton", "2");
            Act(edit, () => Row(edit, "PPC cement bag").QuerySelector("button").Click());
            edit.WaitForAssertion(() => Assert.Contains("2360", Totals(edit)));
            Act(edit, () => Button(edit, "Save").Click());
            edit.WaitForAssertion(() => Assert.Equal(2360m, StandIn.Store.List<PurhcaseDTO>("Purchase").Single(p => p.Id == id).TotalAmount));
            Assert.Equal("River sand ton", StandIn.Store.List<PurhcaseDTO>("Purchase").Single(p => p.Id == id).PurhcaseItemDTOs.Single().ItemName);

            list = Render<Pages.Purchase.Purchase.Index>();
            list.WaitForAssertion(() => Assert.Contains("2360", Row(list, "Kaveri Steel").TextContent));
            Act(list, () => Row(list, "Kaveri Steel").QuerySelector("button[title='DC']").Click());
            list.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations, i => i.Identifier == "jsOpenIntoNewTab" && (string)i.Arguments[0] == $"Purchase-{id}.html"));
        }

        [Fact]
        public void A_payment_through_the_purchase_list_lowers_the_balance_and_the_ledger()
        {
            var vendor = Add("Vendor", new { Name = "Lotus Hardware", PhoneNumber = "9000022222" });
            var purchase = Add("Purchase", new { VendorId = vendor, InvoiceNo = "PUR-90", DCode = "PUR-90", TotalAmount = 5000m, IsInvoice = true, InvoiceDate = new DateTime(2026, 12, 1) });
            var provider = RenderProviders();
            var list = Render<Pages.Purchase.Purchase.Index>();
            list.WaitForAssertion(() => Assert.Contains("Pending", Row(list, "Lotus Hardware").TextContent));

            Act(list, () => Row(list, "Lotus Hardware").QuerySelector("button").Click());
            var dialog = list.WaitForComponent<Pages.Purchase.Purchase.AddPPayment>();
            Assert.Equal(5000m, dialog.Instance.model.AmountPayable);
            Act(dialog, () => dialog.FindComponent<MudNumericField<decimal>>().Find("input").Change("1500"));
            Act(dialog, () => Button(dialog, "Submit").Click());
            list.WaitForAssertion(() => Assert.Contains(StandIn.Store.List("PurchasePayment"), p => Store.Number(p, "PurchaseDetailId") == purchase && Store.Number(p, "AmountPayable") == 1500m));

            list = Render<Pages.Purchase.Purchase.Index>();
            list.WaitForAssertion(() => Assert.Contains("Partial Paid", Row(list, "Lotus Hardware").TextContent));
            Assert.Contains("Payments:&nbsp;₹&nbsp;1500", list.Markup);
            var vendors = Render<Pages.Masters.Vendor.Index>();
            Act(vendors, () => Row(vendors, "Lotus Hardware").QuerySelector("button[title='LEDGER']").Click());
            provider.WaitForAssertion(() => Assert.Contains("3500", provider.Find(".mud-dialog tbody").TextContent));
        }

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
            page.WaitForAssertion(() => Assert.Contains("1239", Totals(page)));
            Act(page, () => Input(page, "Paid Amount").Change("500"));
            Act(page, () => Button(page, "Save").Click());
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List<PurhcaseReturnDTO>("PurchaseReturn"), r => r.Vendor?.Name == "Ganga Traders" && r.TotalAmount == 1239m));
            var id = StandIn.Store.List<PurhcaseReturnDTO>("PurchaseReturn").Single(r => r.Vendor?.Name == "Ganga Traders").Id;

            var list = Render<Pages.Purchase.PurchaseReturn.Index>();
            list.WaitForAssertion(() => Assert.Contains("Partial Paid", Row(list, "Ganga Traders").TextContent));
            Act(list, () => Row(list, "Ganga Traders").QuerySelector("button").Click());
            var dialog = list.WaitForComponent<Pages.Purchase.PurchaseReturn.AddPRayment>();
            Assert.Equal(739m, dialog.Instance.model.AmountPayable);
            Act(dialog, () => Button(dialog, "Submit").Click());
            list.WaitForAssertion(() => Assert.Equal(1239m, StandIn.Store.List("PurchaseReturnPayment").Where(p => Store.Number(p, "PurchaseReturnDetailId") == id).Sum(p => Store.Number(p, "AmountPayable"))));
            list = Render<Pages.Purchase.PurchaseReturn.Index>();
            list.WaitForAssertion(() => Assert.DoesNotContain("Partial", Row(list, "Ganga Traders").TextContent));

            var edit = Render<Pages.Purchase.PurchaseReturn.Update>(p => p.Add(x => x.id, $"{id}"));
            edit.WaitForAssertion(() => Row(edit, "PPC cement bag"));
            Act(edit, () => Input(edit, "Reference").Change("DN-77"));
            Act(edit, () => Button(edit, "Save and Print").Click());
            edit.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations, i => i.Identifier == "jsOpenIntoNewTab" && (string)i.Arguments[0] == $"PurchaseReturn-{id}.html"));
            Assert.Equal("DN-77", StandIn.Store.List<PurhcaseReturnDTO>("PurchaseReturn").Single(r => r.Id == id).Reference);
        }

        [Fact]
        public void Godown_entry_request_is_saved_listed_and_approved_from_its_pending_request_page()
        {
            Add("OutSourceDetails", new { CompanyName = "Ambattur Godown", IsGoDown = true });
            Add("Vendor", new { Name = "Chola Props", PhoneNumber = "9000033333" });
            Add("MaterialMasters", new { MaterialName = "Steel prop 3m" });
            RenderProviders();
            var page = Render<Pages.PendingRequest.GodownEntryPendingRequest.AddOrUpdate>();
            page.WaitForAssertion(() => Assert.NotEmpty(page.FindComponents<MudAutocomplete<MeterialMaster>>().Single().Instance.Value?.MaterialName));
            Pick<Pages.PendingRequest.GodownEntryPendingRequest.AddOrUpdate, OutSourceDetails>(page, "Select Godown", "Ambattur");
            Pick<Pages.PendingRequest.GodownEntryPendingRequest.AddOrUpdate, Vendor>(page, "Select Vendor", "Chola");
            Pick<Pages.PendingRequest.GodownEntryPendingRequest.AddOrUpdate, MeterialMaster>(page, "Material (s)", "Steel prop");
            Act(page, () => Input(page, "Qty").Change("40"));
            Act(page, () => PlusButton(page).Find("button").Click());
            page.WaitForAssertion(() => Assert.Contains("40", Row(page, "Steel prop 3m").TextContent));
            Act(page, () => page.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List<PurchaseEntryRequestDTO>("PurchaseEntryRequest"), r => r.IsGodown && r.Items.Single().Quantity == 40m));
            var id = StandIn.Store.List<PurchaseEntryRequestDTO>("PurchaseEntryRequest").Single(r => r.IsGodown).Id;

            var list = Render<Pages.Request.GodownEntryRequest.Index>();
            list.WaitForAssertion(() => Assert.Contains("Chola Props", Row(list, "Ambattur Godown").TextContent));
            Assert.DoesNotContain("admin", Row(list, "Ambattur Godown").TextContent);

            var pending = Render<Pages.PendingRequest.GodownEntryPendingRequest.AddOrUpdate>(p => p.Add(x => x.id, $"{id}"));
            pending.WaitForAssertion(() => Assert.Contains("Steel prop 3m", pending.Markup));
            Act(pending, () => pending.Find("form").Submit());
            pending.WaitForAssertion(() => Assert.Equal("admin", StandIn.Store.List<PurchaseEntryRequestDTO>("PurchaseEntryRequest").Single(r => r.Id == id).ApproverDetails?.Name));
            list = Render<Pages.Request.GodownEntryRequest.Index>();
            list.WaitForAssertion(() => Assert.Contains("admin", Row(list, "Ambattur Godown").TextContent));
            Assert.Contains(DateTime.Today.ToString("dd-MM-yyyy"), Row(list, "Ambattur Godown").TextContent);
        }

        [Fact]
        public void Supplier_inward_request_is_saved_approved_on_its_pending_page_and_deleted()
        {
            Add("OutSourceDetails", new { CompanyName = "Sri Ram Rentals", IsRental = true });
            Add("MaterialMasters", new { MaterialName = "Plywood sheet" });
            RenderProviders();
            var page = Render<Pages.Request.SupplierInwardRequest.AddOrUpdate>();
            page.WaitForAssertion(() => Assert.NotEmpty(page.FindComponents<MudAutocomplete<MeterialMaster>>().Single().Instance.Value?.MaterialName));
            Pick<Pages.Request.SupplierInwardRequest.AddOrUpdate, OutSourceDetails>(page, "Select Supplier", "Sri Ram");
            Pick<Pages.Request.SupplierInwardRequest.AddOrUpdate, MeterialMaster>(page, "Material (s)", "Plywood");
            Act(page, () => Input(page, "Qty").Change("25"));
            Act(page, () => PlusButton(page).Find("button").Click());
            Act(page, () => page.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List<PurchaseEntryRequestDTO>("PurchaseEntryRequest"), r => r.IsRental && r.OutSourceDetailsId > 0));
            var id = StandIn.Store.List<PurchaseEntryRequestDTO>("PurchaseEntryRequest").Single(r => r.IsRental).Id;

            var pending = Render<Pages.PendingRequest.SupplierInwardPendingRequest.AddOrUpdate>(p => p.Add(x => x.id, $"{id}"));
            pending.WaitForAssertion(() => Assert.Contains("Plywood sheet", pending.Markup));
            Act(pending, () => pending.Find("form").Submit());
            pending.WaitForAssertion(() => Assert.NotNull(StandIn.Store.List<PurchaseEntryRequestDTO>("PurchaseEntryRequest").Single(r => r.Id == id).ApprovedDate));

            var delete = Render<Pages.Request.SupplierInwardRequest.AddOrUpdate>(p => p.Add(x => x.id, $"{id}").Add(x => x.delete, "delete"));
            delete.WaitForAssertion(() => Assert.Contains("25", Row(delete, "Plywood sheet").TextContent));
            Act(delete, () => delete.Find("form").Submit());
            delete.WaitForAssertion(() => Assert.Null(StandIn.Store.Get("PurchaseEntryRequest", id)));
        }

        [Fact]
        public void Godown_to_godown_requests_list_the_godown_ones_with_their_items()
        {
            var from = new OutSourceDetails { CompanyName = "Porur Godown", IsGoDown = true };
            var to = new OutSourceDetails { CompanyName = "Guindy Godown", IsGoDown = true };
            Add("StockTransferRequest", new StockTransferRequestDTO { EntryDate = new DateTime(2026, 12, 9), SelectedSourceOutsourceDetail = from, SelectedDestinationOutsourceDetail = to, Items = { new StockTransferItemDetailDTO { MaterialName = "Steel prop 3m", Quantity = 15 } } });
            Add("StockTransferRequest", new { EntryDate = new DateTime(2026, 12, 9), SelectedSourceOutsourceDetail = to, SelectedDestinationOutsourceDetail = from, IsRental = true });

            RenderProviders();
            var page = Render<Pages.Request.GodownToGodownRequest.Index>();
            page.WaitForAssertion(() => Assert.Contains("Guindy Godown", Row(page, "Porur Godown").TextContent));
            Assert.Contains("09-12-2026", Row(page, "Porur Godown").TextContent);
            Assert.Contains("15", Row(page, "Steel prop 3m").TextContent);
            Assert.Contains("Godown To Godown (1)", page.Markup);
        }

        [Fact]
        public void A_price_with_tax_in_it_splits_into_base_and_tax_and_round_off_brings_the_total_to_whole_rupees()
        {
            var sand = TaxCalculation.TaxCalculate(new TaxAmountInput { IsInclude = true, BaseAmount = 1180m, GST = 18m, Qty = 2 });
            Assert.Equal((1000m, 2000m, 360m), (sand.BaseAmount, sand.TotalAmount, sand.TaxAmount));
            Assert.Equal(sand.TaxAmount, sand.CGST + sand.SGST);
            Assert.Equal(0.45m, RoundOffCalculation.RoundOffCalculate(new RoundOffInput { IsRoundOff = true, Value = 1239.45m }).RoundOffAmount);
            Assert.Equal(0m, RoundOffCalculation.RoundOffCalculate(new RoundOffInput { IsRoundOff = false, Value = 1239.45m }).RoundOffAmount);
        }

        [Fact]
        public void The_dashboard_total_purchase_card_leads_to_the_purchase_list_page()
        {
            RenderProviders();
            var dashboard = Render<Pages.Dashboard.Dashboard>();
            dashboard.WaitForAssertion(() => Assert.Contains("Total Purchase", dashboard.Find("a[href='/purchase/purchase/index']").TextContent));
            Assert.Contains(typeof(Pages.Purchase.Purchase.Index).GetCustomAttributes(typeof(RouteAttribute), false), r => ((RouteAttribute)r).Template == "/purchase/purchase/index");
        }
    }
}
