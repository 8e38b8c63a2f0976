/*
 * These tests drive the sales, sales return, quotation and proforma pages end to end, and check
 * the stored records, list statuses, payments and printed documents. Customer seeds the shared
 * masters on the first call and then adds a customer through the API. Fill picks the customer and
 * items through each autocomplete's own search and adds item lines, and Report clicks a row's DC
 * button and decodes the HTML the page opens. Further tests cover deletion from each list,
 * numbering from the settings' prefixes, the tax rule of an item line, and the dashboard's pending
 * amount.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using NORDADEX.Server;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;
using NORDADEX.Shared.Models;
using Xunit;
using Pages = NORDADEX.Client.Pages;

namespace NORDADEX.Tests
{
    public class SalesTests : PageTest
    {
        // A desktop-wide window, so the payment drawers stay open as in the browser (a narrow one closes them).
        public SalesTests(StandIn standIn) : base(standIn) =>
            JSInterop.Setup<MudBlazor.Services.BrowserWindowSize>("mudResizeListener.getBrowserWindowSize").SetResult(new MudBlazor.Services.BrowserWindowSize { Width = 1500, Height = 1000 });

        // The masters the sales forms offer: a customer, two items (one priced with its 18% tax included), a bank, a note, a signature.
        private long Customer(string name)
        {
            // The masters are added only when the store has no taxes yet, so a test that calls
            // Customer more than once does not get duplicate items or notes.
            if (StandIn.Store.List("Taxs").Count == 0)
            {
                var tax = Add("Taxs", new { TaxName = "GST 18%", GST = 18m });
                var category = Add("ItemCategory", new { CategoryName = "Fasteners" });
                Add("ItemDetails", new { ItemName = "Anchor bolt", CategoryId = category, TaxId = tax, SellingPrice = 100m });
                // This price of 236 already holds the 18% tax, which works out to 200 before tax
                // and 36 of tax.
                Add("ItemDetails", new { ItemName = "Wedge clamp", CategoryId = category, TaxId = tax, SellingPrice = 236m, IsSellingPriceWithTax = true });
                Add("BankDetails", new { BankName = "Canara Bank", AccountNo = "110022" });
                // Adds one note for each document type, so a test can pick a note by the type
                // written in its text.
                foreach (var type in new[] { "Sales", "Sales Return", "Quotation" })
                    Add("Notes", new { Note = $"Goods once sold ({type})", Type = type });
                Add("Signatures", new { Signature = "R. Kumar" });
            }
            // The customer goes through the AddAsync endpoint rather than straight into the store,
            // and the id comes from the stored record that the endpoint returns.
            return Store.IdOf(Post("api/CustomerDetails/AddAsync", new { CustomerName = name, ContactNumber = "9840012345" }));
        }

        // Posts a record as its page does, and gives what the stand-in stored.
        private System.Text.Json.Nodes.JsonObject Post(string route, object record) =>
            Client().PostAsJsonAsync(route, record).Result.Content.ReadFromJsonAsync<System.Text.Json.Nodes.JsonObject>().Result;

        /// <summary>
        /// Unlike a direct ValueChanged, this runs the box's own SearchFunc with empty text and
        /// picks the first result that matches. That way the chosen item is the full record the
        /// page itself loaded.
        /// </summary>
        private static void Pick<T, TPage>(IRenderedComponent<TPage> page, string label, Func<T, bool> which) where TPage : class, IComponent
        {
            Act(page, () =>
            {
                var box = page.FindComponents<MudAutocomplete<T>>().First(a => a.Instance.Label == label);
                box.Instance.ValueChanged.InvokeAsync(box.Instance.SearchFunc("", CancellationToken.None).Result.First(which));
            });
        }

        // Picks the customer and adds the item lines (name, quantity) as a user does on a sale, return, quotation or proforma form.
        private void Fill<TPage>(IRenderedComponent<TPage> page, string customer, params (string Item, string Qty)[] lines) where TPage : class, IComponent
        {
            Pick<CustomerDetail, TPage>(page, "Customers(s)", c => c.CustomerName == customer);
            foreach (var (item, qty) in lines)
            {
                Pick<ItemDetails, TPage>(page, "Product/Service", i => i.ItemName == item);
                Act(page, () => Input(page, "Qty").Input(qty)); // the quotation's Qty takes what is typed at once, the others on change
                Act(page, () => Input(page, "Qty").Change(qty));
                Act(page, () => Button(page, "+ Add Item").Click());
            }
        }

        /// <summary>
        /// Clicks the DC button in the row that holds the given text, and waits until the page has
        /// opened a tab. The document is the base64 second argument of the first recorded call.
        /// </summary>
        private string Report<TPage>(IRenderedComponent<TPage> page, string row) where TPage : class, IComponent
        {
            var opened = JSInterop.SetupVoid("jsOpenIntoNewTab", _ => true);
            opened.SetVoidResult();
            Act(page, () => Row(page, row).QuerySelector("button[title='DC']").Click());
            page.WaitForAssertion(() => Assert.NotEmpty(opened.Invocations));
            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)opened.Invocations.First().Arguments[1]));
        }

        /// <summary>
        /// Reads the whole list from the API and requires exactly one entry with the id, so the
        /// test sees the status and amounts the list computes.
        /// </summary>
        private SalesListDTO Listed(string table, long id) => Client().GetFromJsonAsync<List<SalesListDTO>>($"api/{table}/GetListAsync").Result.Single(s => s.Id == id);

        /// <summary>
        /// Renders a page type known only at run time. An id, when given, is passed as the "id"
        /// parameter that the update pages take.
        /// </summary>
        private IRenderedComponent<DynamicComponent> Render(Type page, string id = null) =>
            Render<DynamicComponent>(p => p.Add(x => x.Type, page).Add(x => x.Parameters, id == null ? null : new Dictionary<string, object> { ["id"] = id }));

        /// <summary>
        /// The total of 826 is 3 × 100 plus 18% (354), plus 2 × 236 with the tax already in it
        /// (472), with 200 paid. Deleting the Wedge clamp line leaves 354, so paying the rest takes
        /// 154 and marks the sale Paid.
        /// </summary>
        [Fact]
        public void Sale_refuses_an_item_without_quantity_then_saves_is_edited_paid_and_printed()
        {
            var customer = Customer("Murugan Builders");
            RenderProviders();
            var page = Render<Pages.Sales.Sales.AddOrUpdate>();
            // A quantity of 0 must be refused with a message, and no line is added.
            Fill(page, "Murugan Builders", ("Anchor bolt", "0"));
            Snackbars.WaitForAssertion(() => Assert.Contains("Item and Qty mandatory", Snackbars.Markup));
            // The customer is picked again before the valid lines are added, and the refused line
            // is not expected to have been kept.
            Fill(page, "Murugan Builders", ("Anchor bolt", "3"), ("Wedge clamp", "2"));
            Pick<Notes, Pages.Sales.Sales.AddOrUpdate>(page, "Note", n => n.Note.Contains("(Sales)"));
            Act(page, () => Input(page, "Paid Amount").Change("200"));
            page.WaitForAssertion(() => Assert.Contains("826", page.Markup)); // 3 x 100 + 18%, and 2 x 236 with the 18% in it
            Act(page, () => Button(page, "Save").Click());
            page.WaitForAssertion(() => Assert.Equal(826, StandIn.Store.List<SalesDTO>("Sales").Single(s => s.CustomerId == customer).TotalAmount));
            var sale = Listed("Sales", StandIn.Store.List<SalesDTO>("Sales").Single(s => s.CustomerId == customer).Id);
            Assert.Equal(200, sale.AmountPaid);

            var edit = Render<Pages.Sales.Sales.Update>(p => p.Add(x => x.id, $"{sale.Id}"));
            edit.WaitForAssertion(() => Assert.Equal(sale.InvoiceNo, Input(edit, "Invoice No").GetAttribute("value")));
            // The row's first button deletes that line, and the stored total is expected to drop
            // to 354.
            Act(edit, () => Row(edit, "Wedge clamp").QuerySelector("button").Click());
            edit.WaitForAssertion(() => Assert.Equal(354, Store.Number(StandIn.Store.Get("Sales", sale.Id), "TotalAmount")));
            Assert.Equal(354, edit.Instance.salesDTO.TotalAmount); // the page totals again without the deleted line
            Act(edit, () => Input(edit, "Reference").Change("PO-77"));
            Act(edit, () => Button(edit, "Save").Click());
            edit.WaitForAssertion(() => Assert.Equal("PO-77", StandIn.Store.List<SalesDTO>("Sales").Single(s => s.Id == sale.Id).Reference));
            // The note picked on the add form must still be attached after the edit saves.
            Assert.Equal("Goods once sold (Sales)", StandIn.Store.List<SalesDTO>("Sales").Single(s => s.Id == sale.Id).Notes.Note);

            var list = Render<Pages.Sales.Sales.Index>();
            list.WaitForAssertion(() => Assert.Contains("Partial Paid", Row(list, sale.InvoiceNo).TextContent));
            // The warning-coloured button in a row opens the payment drawer. The amount it offers
            // is 354 − 200 = 154.
            Act(list, () => Row(list, sale.InvoiceNo).QuerySelector(".mud-button-filled-warning").Click());
            list.WaitForAssertion(() => Assert.Equal(154, list.FindComponent<Pages.Sales.Sales.AddPayment>().Instance.model.AmountPayable));
            Act(list, () => Button(list, "Submit").Click());
            // The first save made one payment of 200 and the drawer adds a second, so there are
            // two payment rows for the sale.
            list.WaitForAssertion(() => Assert.Equal(2, StandIn.Store.List("SalesPayment").Count(p => Store.Number(p, "SalesDetailId") == sale.Id)));
            Assert.Equal(Shared.Enum.PaymentStatusEnum.Paid, Listed("Sales", sale.Id).PaymentStatus);
            Assert.Contains("Paid: 354 Balance: 0", Report(Render<Pages.Sales.Sales.Index>(), sale.InvoiceNo));
        }

        /// <summary>
        /// A return saved as a draft shows as Pending and its row has no payment button. Saved
        /// later as an invoice with one Wedge clamp added, it totals 2 × 118 + 236 = 472. A refund
        /// of 100 then leaves 372.
        /// </summary>
        [Fact]
        public void Sales_return_saved_as_draft_takes_no_payment_until_saved_as_an_invoice_then_is_refunded_and_printed()
        {
            Customer("Selvam Traders");
            RenderProviders();
            var page = Render<Pages.SalesReturn.AddOrUpdate>();
            Fill(page, "Selvam Traders", ("Anchor bolt", "2"));
            Act(page, () => Button(page, "Save as Draft").Click());
            page.WaitForAssertion(() => Assert.Single(StandIn.Store.List<SalesReturnDTO>("SalesReturn")));
            var id = StandIn.Store.List<SalesReturnDTO>("SalesReturn").Single().Id;
            var list = Render<Pages.SalesReturn.Index>();
            list.WaitForAssertion(() => Assert.Contains("Pending", Row(list, "Selvam Traders").TextContent));
            // A draft row has no warning-coloured payment button, so no refund can be taken
            // against it.
            Assert.Null(Row(list, "Selvam Traders").QuerySelector(".mud-button-filled-warning"));

            var edit = Render<Pages.SalesReturn.Update>(p => p.Add(x => x.id, $"{id}"));
            // Waits until the stored line has loaded into the edit form before adding more.
            edit.WaitForAssertion(() => Row(edit, "Anchor bolt"));
            Fill(edit, "Selvam Traders", ("Wedge clamp", "1"));
            Act(edit, () => Button(edit, "Save").Click());
            edit.WaitForAssertion(() => Assert.Equal(472, Store.Number(StandIn.Store.Get("SalesReturn", id), "TotalAmount")));

            list = Render<Pages.SalesReturn.Index>();
            Act(list, () => Row(list, "Selvam Traders").QuerySelector(".mud-button-filled-warning").Click());
            // The first decimal numeric field in the drawer is taken as the refund amount.
            Act(list, () => list.FindComponents<MudNumericField<decimal>>().First().Find("input").Change("100"));
            Act(list, () => Button(list, "Submit").Click());
            list.WaitForAssertion(() => Assert.Single(StandIn.Store.List("SalesReturnPayment")));
            Assert.Equal(100, Listed("SalesReturn", id).AmountPaid);
            Assert.Contains("Balance: 372", Report(Render<Pages.SalesReturn.Index>(), "Selvam Traders"));
        }

        /// <summary>
        /// Runs once for quotations and once for proformas. Each must start its number with its own
        /// prefix.
        /// </summary>
        [Theory]
        [InlineData(typeof(Pages.Quotation.Quotation.AddOrUpdate), typeof(Pages.Quotation.Quotation.Update), typeof(Pages.Quotation.Quotation.Index), "Quotation", "QT")]
        [InlineData(typeof(Pages.Proforma.Proforma.AddOrUpdate), typeof(Pages.Proforma.Proforma.Update), typeof(Pages.Proforma.Proforma.Index), "Proforma", "PF")]
        public void Quotation_and_proforma_are_saved_rounded_off_edited_with_an_item_added_and_printed(Type addPage, Type updatePage, Type indexPage, string table, string prefix)
        {
            Customer("Anbu Steels");
            RenderProviders();
            var page = Render(addPage);
            // Five Wedge clamps come to 1000 before tax and 180 of tax. A quantity of 1.25 Anchor
            // bolts comes to 125 before tax and 22.50 of tax. Together that is 1125 + 202.50 =
            // 1327.50.
            Fill(page, "Anbu Steels", ("Wedge clamp", "5"), ("Anchor bolt", "1.25"));
            // Turns round-off on by raising the switch's change callback, found by its label.
            Act(page, () => page.FindComponents<MudSwitch<bool>>().First(s => s.Instance.Label == "Round Off:").Instance.ValueChanged.InvokeAsync(true));
            Act(page, () => page.Find("form").Click()); // the page totals on a click in the form
            page.WaitForAssertion(() => Assert.Contains("1328", page.Markup)); // 1125 + 202.50 tax, rounded up by 0.50
            Act(page, () => Button(page, "Save").Click());
            page.WaitForAssertion(() => Assert.Single(StandIn.Store.List(table)));
            var id = Store.IdOf(StandIn.Store.List(table).Single());
            Assert.Equal(1328m, Store.Number(StandIn.Store.List(table).Single(), "TotalAmount"));
            var number = Store.Str(StandIn.Store.List(table).Single(), "DCode");
            Assert.StartsWith(prefix, number);

            var edit = Render(updatePage, $"{id}");
            edit.WaitForAssertion(() => Assert.Equal(number, Input(edit, "Invoice No").GetAttribute("value")));
            // Deletes the fractional Anchor bolt line. The Qty box must then be editable again, so
            // that a new line can be entered.
            Act(edit, () => Row(edit, "Anchor bolt").QuerySelector("button").Click());
            Assert.False(Input(edit, "Qty").HasAttribute("readonly"));
            Fill(edit, "Anbu Steels", ("Anchor bolt", "2"));
            Act(edit, () => Input(edit, "Reference").Change("Enquiry 12"));
            Act(edit, () => Button(edit, "Save").Click());
            // The stored record is read by its lower-case "reference" key.
            edit.WaitForAssertion(() => Assert.Equal("Enquiry 12", StandIn.Store.Get(table, id)["reference"]?.ToString()));
            Assert.Equal(1416m, Store.Number(StandIn.Store.Get(table, id), "TotalAmount")); // 1180, and 2 x 100 + 18% added on edit

            var list = Render(indexPage);
            list.WaitForAssertion(() => Row(list, number));
            // The cell boundaries are turned into tabs, so the check reads the whole printed Wedge
            // clamp row: quantity 5, unit 200, net 1000, tax 180 and total 1180.
            Assert.Contains("Wedge clamp\t5\t200\t1000\t180\t1180", Report(list, "Anbu Steels").Replace("</td><td>", "\t"));
        }

        // Deleting a document from its list, once confirmed, drops it with its item lines and payments.
        [Theory]
        [InlineData(typeof(Pages.Sales.Sales.Index), "Sales", "SalesItemDTOs", "SalesItem", "SalesPayment")]
        [InlineData(typeof(Pages.SalesReturn.Index), "SalesReturn", "SalesReturnItemDTOs", "SalesReturnItem", "SalesReturnPayment")]
        [InlineData(typeof(Pages.Quotation.Quotation.Index), "Quotation", "QuotationItemDTOs", "QuotationItem", null)]
        [InlineData(typeof(Pages.Proforma.Proforma.Index), "Proforma", "ProformaItemDTOs", "ProformaItem", null)]
        [InlineData(typeof(Pages.Purchase.Purchase.Index), "Purchase", "PurhcaseItemDTOs", null, "PurchasePayment")]
        [InlineData(typeof(Pages.Purchase.PurchaseReturn.Index), "PurchaseReturn", "PurhcaseReturnItemDTOs", null, "PurchaseReturnPayment")]
        public void A_document_deleted_from_its_list_goes_with_its_items_and_payments(Type indexPage, string table, string items, string itemTable, string paymentTable)
        {
            // A null item table marks the purchase cases. Those are stored against a vendor added
            // straight to the store, while the other cases use a customer made through Customer.
            var party = $"{table} Deleted Co";
            // Builds the body by key name, because each document type names its item list
            // differently.
            var document = new System.Text.Json.Nodes.JsonObject
            {
                [itemTable == null ? "VendorId" : "CustomerId"] = itemTable == null ? Add("Vendor", new { Name = party }) : Customer(party),
                [items] = new System.Text.Json.Nodes.JsonArray(new System.Text.Json.Nodes.JsonObject { ["ItemName"] = "Anchor bolt", ["Quantity"] = 2, ["NetAmount"] = 200, ["Total"] = 200 }),
                ["IsInvoice"] = true, ["TotalAmount"] = 200, ["PaymentAmount"] = 50
            };
            // Posts through the same AddAsync route the page uses, so the item and payment rows
            // are made as in use.
            var id = Store.IdOf(Post($"api/{table}/AddAsync", document));
            int Count(string name) => name == null ? 0 : StandIn.Store.List(name).Count;
            // Takes the counts after the add, so the later check only needs each count to be one
            // lower.
            var (itemCount, paymentCount) = (Count(itemTable), Count(paymentTable));

            // The confirm dialog renders inside the providers, so its "Delete!" button is found
            // there and not on the list.
            var provider = RenderProviders();
            var list = Render(indexPage);
            Act(list, () => Row(list, party).QuerySelector(".mud-button-filled-error").Click());
            Act(provider, () => Button(provider, "Delete!").Click());
            list.WaitForAssertion(() => Assert.DoesNotContain(party, list.Markup));
            Assert.Null(StandIn.Store.Get(table, id));
            // Each table that is present must lose exactly one row, and a null table counts as 0
            // both before and after.
            Assert.Equal((itemCount - (itemTable == null ? 0 : 1), paymentCount - (paymentTable == null ? 0 : 1)), (Count(itemTable), Count(paymentTable)));
            Snackbars.WaitForAssertion(() => Assert.Contains("Record Deleted", Snackbars.Markup));
        }

        // A customer saved with no contact person is stored with empty text, so the customer searches still run over it.
        [Fact]
        public void A_customer_saved_without_a_contact_person_leaves_the_sale_customer_search_working()
        {
            Post("api/CustomerDetails/AddAsync", new CustomerDetailsDto { CustomerName = "Vel Props", ContactNumber = "9840099999", ContactPerson = "Senthil" });
            Post("api/CustomerDetails/AddAsync", new CustomerDetailsDto { CustomerName = "Ravi Builders", ContactNumber = "9840088888" });
            RenderProviders();
            var page = Render<Pages.Sales.Sales.AddOrUpdate>();
            var box = page.FindComponents<MudAutocomplete<CustomerDetail>>().First(a => a.Instance.Label == "Customers(s)");
            // Searching "Senthil" should match only the customer with that contact person. The
            // search must also get past the customer stored with no contact person without
            // failing.
            page.WaitForAssertion(() => Assert.Equal("Vel Props", box.Instance.SearchFunc("Senthil", CancellationToken.None).Result.Single().CustomerName));
        }

        /// <summary>
        /// Only checks that the POS page renders with its title.
        /// </summary>
        [Fact]
        public void Pos_page_opens() => Assert.Contains("POS", Render<Pages.Pos.Index>().Markup);

        // The tax rule of every item line: a price with its tax in it is split back into the price and the tax.
        [Theory]
        [InlineData(false, 100, 3, 100, 300, 54)]
        [InlineData(true, 236, 2, 200, 400, 72)]
        public void Item_line_tax_is_added_to_a_price_without_it_and_taken_out_of_a_price_with_it(bool included, decimal price, decimal qty, decimal unit, decimal net, decimal tax)
        {
            var line = TaxCalculation.TaxCalculate(new TaxAmountInput { IsInclude = included, BaseAmount = price, GST = 18, Qty = qty });
            Assert.Equal((unit, net, tax, tax), (line.BaseAmount, line.TotalAmount, line.TaxAmount, line.CGST + line.SGST));
        }

        // Sales are numbered from the settings' prefixes; a draft has its own series and takes an invoice number once saved as one.
        [Fact]
        public async Task Sales_numbers_follow_the_settings_prefixes_and_a_draft_made_an_invoice_takes_the_next_invoice_number()
        {
            // Changes the prefixes through the settings API before any sale is made, so the
            // numbers below use the new prefixes.
            var client = Client();
            var settings = await client.GetFromJsonAsync<SettingsViewModel>("api/Settings/GetAsync");
            settings.SalesPrefix = "INV/";
            settings.DraftSalesPrefix = "DRF/";
            await client.PutAsJsonAsync("api/Settings/UpdateAsync", settings);
            var customer = Customer("Ravi Agencies");
            async Task<SalesDTO> Post(string route, SalesDTO sale) =>
                await (await client.PostAsJsonAsync(route, sale)).Content.ReadFromJsonAsync<SalesDTO>();

            var invoice = await Post("api/Sales/AddAsync", new SalesDTO { CustomerId = customer, IsInvoice = true });
            var draft = await Post("api/Sales/AddAsync", new SalesDTO { CustomerId = customer, IsDraft = true });
            // Both prefixes are four characters long, so the first four characters of DCode are
            // the prefix and the rest is the running number.
            Assert.Equal(("INV/", "DRF/"), (invoice.DCode[..4], draft.DCode[..4]));
            draft.IsDraft = false;
            draft.IsInvoice = true;
            // The updated draft should take the invoice number after the first one, padded to five
            // digits. For example, INV/00001 is followed by INV/00002.
            Assert.Equal($"INV/{int.Parse(invoice.DCode[4..]) + 1:00000}", (await Post("api/Sales/UpdateAsync", draft)).DCode);
            // The local draft still holds its draft code, because the update's reply was not
            // stored back into it. The next draft must take that number plus one.
            Assert.Equal($"DRF/{int.Parse(draft.DCode[4..]) + 1:00000}", (await Post("api/Sales/AddAsync", new SalesDTO { CustomerId = customer, IsDraft = true })).DCode); // the draft's number is not given again
        }

        // A sale's status follows what is paid against it; the dashboard's pending amount is what the invoices still owe.
        [Fact]
        public void Sale_status_follows_its_payments_and_the_dashboard_shows_what_is_still_owed()
        {
            // The sale of 500 starts as Pending. A payment of 120 makes it PartialPaid with 380
            // payable. The draft of 900 stays Pending.
            var customer = Customer("Devi Hardware");
            var sale = Add("Sales", new { CustomerId = customer, IsInvoice = true, TotalAmount = 500m, InvoiceNo = "SL-T" });
            var draft = Add("Sales", new { CustomerId = customer, IsDraft = true, TotalAmount = 900m });
            Assert.Equal(Shared.Enum.PaymentStatusEnum.Pending, Listed("Sales", sale).PaymentStatus);
            Add("SalesPayment", new { SalesDetailId = sale, Amount = 120m });
            Assert.Equal((Shared.Enum.PaymentStatusEnum.PartialPaid, 380m), (Listed("Sales", sale).PaymentStatus, Listed("Sales", sale).AmountPayable));
            Assert.Equal(Shared.Enum.PaymentStatusEnum.Pending, Listed("Sales", draft).PaymentStatus);

            var dashboard = Render<Pages.Dashboard.Dashboard>();
            // The pending card must show 380, which is what the invoice sale still owes; the 900
            // draft is left out.
            dashboard.WaitForAssertion(() => Assert.Contains("380", dashboard.FindAll(".mud-paper.pa-4").First(p => p.TextContent.Contains("Pending Amount")).TextContent));
            // Both the Total Sales card and the Pending Amount card must link to the sales list.
            Assert.All(new[] { "Total Sales", "Pending Amount" }, card => Assert.Equal("/sales/sales/index", dashboard.FindAll("a").First(a => a.TextContent.Contains(card)).GetAttribute("href")));
        }
    }
}
