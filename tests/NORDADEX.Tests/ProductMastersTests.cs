/*
 * Exercises the master lists for units, expense categories, item categories, product categories,
 * products and batches through bUnit, and checks that the chat hub relays a message between two
 * connections over the test server. Open renders the dialog provider and the page and keeps the
 * provider in a field that Dialog and ConfirmDelete use, so Open has to run first in each test.
 * Most list tests open the add dialog, type values into its text fields in order and submit. They
 * then do the same through the row's edit button and confirm a delete, checking the page markup
 * and StandIn.Store after each step.
 */
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.TestHost;
using MudBlazor;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using Xunit;

namespace NORDADEX.Tests
{
    public class ProductMastersTests : PageTest
    {
        public ProductMastersTests(StandIn standIn) : base(standIn) { }

        /// <summary>
        /// Set by Open and read by Dialog and ConfirmDelete; it is null until Open runs.
        /// </summary>
        private IRenderedComponent<MudDialogProvider> Provider;

        /// <summary>
        /// Waits until the markup holds the given text, which the tests pass as the page title
        /// followed by an opening bracket, so later clicks land on a loaded list.
        /// </summary>
        private IRenderedComponent<TPage> Open<TPage>(string loaded) where TPage : Microsoft.AspNetCore.Components.IComponent
        {
            Provider = RenderProviders();
            var page = Render<TPage>();
            page.WaitForAssertion(() => Assert.Contains(loaded, page.Markup));
            return page;
        }

        // Opens the page's add or edit dialog, types the values into its text fields and presses Ok.
        private void Dialog(Action open, params string[] values)
        {
            open();
            // Waiting for the form means the dialog has rendered before any field is filled.
            Provider.WaitForAssertion(() => Provider.Find("form"));
            // Text inputs and textareas are filled by position, and n copies i so each lambda
            // keeps its own index; when fewer values than fields are given, the rest keep what the
            // dialog loaded, so a single value on an edit changes only the first field.
            for (var i = 0; i < values.Length; i++) { var n = i; Act(Provider, () => Provider.FindAll("form input[type='text'], form textarea")[n].Change(values[n])); }
            Act(Provider, () => Provider.Find("form").Submit());
        }

        private void ConfirmDelete(Action delete)
        {
            delete();
            // The confirmation is pressed by finding the first button whose text contains Delete!.
            Act(Provider, () => Provider.FindAll("button").First(b => b.TextContent.Contains("Delete!")).Click());
        }

        [Fact]
        public void Units_empty_name_is_refused_then_add_edit_and_delete_through_the_list()
        {
            var page = Open<NORDADEX.Client.Pages.Masters.Units.Index>("Units (");
            // An empty name stores nothing, and the same dialog stays open for the next step.
            Dialog(() => Act(page, () => page.FindAll("button").First(b => b.TextContent.Contains("Add")).Click()), "");
            Assert.Empty(StandIn.Store.List<Units>("Units"));
            // Here the first input of any type is filled, and the form is submitted again.
            Act(Provider, () => Provider.FindAll("form input")[0].Change("Metre"));
            Act(Provider, () => Provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("Metre", page.Markup));

            // With one unit on the list, the single filled success button is that unit's edit
            // button.
            Dialog(() => Act(page, () => page.Find(".mud-button-filled-success").Click()), "Metre run");
            page.WaitForAssertion(() => Assert.Contains("Metre run", page.Markup));
            Assert.Contains(StandIn.Store.List<Units>("Units"), u => u.UnitName == "Metre run");

            ConfirmDelete(() => Act(page, () => page.Find(".mud-button-filled-error").Click()));
            // The delete removes the renamed unit from the store.
            page.WaitForAssertion(() => Assert.DoesNotContain(StandIn.Store.List<Units>("Units"), u => u.UnitName == "Metre run"));
        }

        [Fact]
        public void Expense_categories_add_edit_and_delete()
        {
            var page = Open<NORDADEX.Client.Pages.Masters.ExpensesCategory.Index>("Expenses Category (");
            Dialog(() => Act(page, () => page.FindAll("button").First(b => b.TextContent.Contains("Add")).Click()), "Diesel");
            page.WaitForAssertion(() => Assert.Contains("Diesel", page.Markup));
            Dialog(() => Act(page, () => page.Find(".mud-button-filled-success").Click()), "Diesel and oil");
            page.WaitForAssertion(() => Assert.Contains("Diesel and oil", page.Markup));
            ConfirmDelete(() => Act(page, () => page.Find(".mud-button-filled-error").Click()));
            page.WaitForAssertion(() => Assert.Empty(StandIn.Store.List<ExpenseCategory>("ExpenseCategory")));
        }

        /// <summary>
        /// A second item category with the same name and wages type, written in a different case,
        /// is refused with an Already Exist snackbar, so the match ignores case.
        /// </summary>
        [Fact]
        public void Item_categories_add_edit_delete_and_a_name_with_its_wages_type_stored_twice_is_refused()
        {
            var page = Open<NORDADEX.Client.Pages.Masters.CategoryMaster.Index>("Category (");
            Dialog(() => Act(page, () => page.FindAll("button").First(b => b.TextContent.Contains("Add")).Click()), "Helper", "Daily");
            page.WaitForAssertion(() => Assert.Contains("Helper", page.Markup));
            Dialog(() => Act(page, () => page.FindAll("button").First(b => b.TextContent.Contains("Add")).Click()), "helper", "daily");
            Snackbars.WaitForAssertion(() => Assert.Contains("Already Exist", Snackbars.Markup));
            // Only the first category is stored.
            Assert.Single(StandIn.Store.List<CategoryMaster>("CategoryMaster"));

            Dialog(() => Act(page, () => page.Find(".mud-button-filled-success").Click()), "Fitter", "Monthly");
            page.WaitForAssertion(() => Assert.Contains("Fitter", page.Markup));
            ConfirmDelete(() => Act(page, () => page.Find(".mud-button-filled-error").Click()));
            page.WaitForAssertion(() => Assert.Empty(StandIn.Store.List<CategoryMaster>("CategoryMaster")));
        }

        [Fact]
        public void Product_categories_add_edit_and_delete()
        {
            var page = Open<NORDADEX.Client.Pages.ProductsServices.ProductServiceCategory.Index>("Category (");
            Dialog(() => Act(page, () => page.FindAll("button").First(b => b.TextContent.Contains("Add")).Click()), "Cuplock", "Vertical members");
            page.WaitForAssertion(() => Assert.Contains("Vertical members", page.Markup));
            // Only the name is retyped, so the second field keeps its loaded text.
            Dialog(() => Act(page, () => page.Find(".mud-button-filled-success").Click()), "Cuplock 3m");
            page.WaitForAssertion(() => Assert.Contains("Cuplock 3m", page.Markup));
            ConfirmDelete(() => Act(page, () => page.Find(".mud-button-filled-error").Click()));
            page.WaitForAssertion(() => Assert.DoesNotContain(StandIn.Store.List<ItemCategory>("ItemCategory"), c => c.CategoryName == "Cuplock 3m"));
        }

        [Fact]
        public void Products_are_added_with_a_stored_category_unit_and_tax_and_listed_with_their_names()
        {
            var store = StandIn.Store;
            // Store.Add returns the stored JSON, which is read back with the store's own
            // serializer options to learn the assigned Id.
            var category = store.Add("ItemCategory", new ItemCategory { CategoryName = "Props", IsActive = true }).Deserialize<ItemCategory>(NORDADEX.Server.Store.Json);
            var unit = store.Add("Units", new Units { UnitName = "Nos", IsActive = true }).Deserialize<Units>(NORDADEX.Server.Store.Json);
            var tax = store.Add("Taxs", new Taxs { TaxName = "GST 18%" }).Deserialize<Taxs>(NORDADEX.Server.Store.Json);

            var page = Open<NORDADEX.Client.Pages.ProductsServices.ProductsServices.Index>("Products/Services (");
            Act(page, () => page.FindAll("button").First(b => b.TextContent.Contains("Add")).Click());
            var dialog = Provider.WaitForComponent<NORDADEX.Client.Pages.ProductsServices.ProductsServices.AddOrUpdate>();
            // The dialog's model gets the ids and the selected objects directly, so its category,
            // unit and tax boxes are never used.
            var dto = dialog.Instance.itemDetailsDto;
            (dto.CategoryId, dto.SelectedCategoryDetail, dto.UnitId, dto.SelectedUnitDetail, dto.TaxId, dto.SelectedTaxDetail) = (category.Id, category, unit.Id, unit, tax.Id, tax);
            // The Item field is found by the label inside its input control.
            Act(Provider, () => Provider.FindAll(".mud-input-control").First(c => c.QuerySelector("label")?.TextContent == "Item").QuerySelector("input").Change("Steel prop 3m"));
            Act(Provider, () => Provider.Find("form").Submit());

            // The list shows the item with its tax and category names, so their ids are resolved
            // into names when listing.
            page.WaitForAssertion(() => Assert.Contains("Steel prop 3m", page.Markup));
            Assert.Contains("GST 18%", page.Markup);
            Assert.Contains("Props", page.Markup);
        }

        [Fact]
        public void Batches_add_edit_and_delete()
        {
            var page = Open<NORDADEX.Client.Pages.Masters.BatchMaster.Index>("Batches (");
            Dialog(() => Act(page, () => page.FindAll("button").First(b => b.TextContent.Contains("Add")).Click()), "B-2026-01");
            page.WaitForAssertion(() => Assert.Contains("B-2026-01", page.Markup));
            Dialog(() => Act(page, () => page.Find(".mud-button-filled-success").Click()), "B-2026-02");
            page.WaitForAssertion(() => Assert.Contains("B-2026-02", page.Markup));
            ConfirmDelete(() => Act(page, () => page.Find(".mud-button-filled-error").Click()));
            // Deleting the only batch leaves the table empty.
            page.WaitForAssertion(() => Assert.Empty(StandIn.Store.List<BatchMasterDto>("BatchMaster")));
        }

        /// <summary>
        /// A message sent by one hub connection reaches a second, listening connection.
        /// </summary>
        [Fact]
        public async Task A_chathub_message_reaches_every_connected_client()
        {
            var server = StandIn.Server;
            // Each connection runs through the test server's in-memory handler; long polling is
            // chosen because it uses only plain HTTP requests, which that handler carries.
            HubConnection Connect() => new HubConnectionBuilder()
                .WithUrl(new Uri(server.BaseAddress, "chathub"), o => { o.HttpMessageHandlerFactory = _ => server.CreateHandler(); o.Transports = Microsoft.AspNetCore.Http.Connections.HttpTransportType.LongPolling; })
                .Build();
            await using var listener = Connect();
            await using var sender = Connect();
            // Completed by the listener's ReceiveMessage handler; TrySetResult also copes with a
            // second delivery.
            var received = new TaskCompletionSource();
            listener.On("ReceiveMessage", () => received.TrySetResult());
            // Both connections start before the send, so the listener is already connected when
            // the message goes out.
            await listener.StartAsync();
            await sender.StartAsync();

            await sender.SendAsync("SendMessage");

            // Throws a timeout after 10 seconds if the listener receives nothing.
            await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }
    }
}
