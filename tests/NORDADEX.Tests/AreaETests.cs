using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using Xunit;
using Transactions = NORDADEX.Client.Pages.Transactions;

namespace NORDADEX.Tests
{
    public class AreaETests : PageTest
    {
        public AreaETests(StandIn standIn) : base(standIn) { }

        private const string Table = "OutwardTransaction";

        // A customer with a site and a material of type Pieces, and the company's stock of it.
        private (long Customer, long Site, long Material) Masters(string customer, string site, string material, decimal stock)
        {
            var c = Add("CustomerDetails", new { CustomerName = customer, ContactNumber = "9840000000" });
            var s = Add("SiteLocations", new { CustomerId = c, SiteName = site });
            var m = Add("MaterialMasters", new { MaterialName = material, TypeOfMaterial = "Pieces", Rate = 12m });
            Add(Table, new { Type = "COS", OutwardDate = DateTime.Now.AddDays(-1), InOutwardItemDTOs = new[] { new { MaterialId = m, Qty = stock } } });
            return (c, s, m);
        }

        private List<InOutwardDetailDTO> Stored(string type) => StandIn.Store.List(Table).Where(r => r["Type"]?.ToString() == type)
            .Select(r => { var d = r.Deserialize<InOutwardDetailDTO>(NORDADEX.Server.Store.Json); d.OutwardDetailId = NORDADEX.Server.Store.IdOf(r); return d; }).ToList();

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

        // Picks an entry of an autocomplete as a user would: searches the typed text and takes the match.
        private static void Choose<T>(IRenderedComponent<IComponent> page, string label, string text)
        {
            Act(page, () =>
            {
                var box = page.FindComponents<MudAutocomplete<T>>().First(a => a.Instance.Label == label);
                var item = box.Instance.SearchFunc(text, default).Result.First(i => box.Instance.ToStringFunc(i) == text);
                _ = box.Instance.ValueChanged.InvokeAsync(item);
            });
            page.WaitForAssertion(() => Assert.Equal(text, page.FindComponents<MudAutocomplete<T>>().First(a => a.Instance.Label == label).Instance.Text));
        }

        private static IElement Input<T>(IRenderedComponent<T> cut, string label) where T : IComponent =>
            cut.FindAll(".mud-input-control").First(c => c.QuerySelector("label")?.TextContent.Trim() == label).QuerySelector("input, textarea");

        private static IElement Row<T>(IRenderedComponent<T> cut, string text) where T : IComponent =>
            cut.FindAll("tr").First(r => r.TextContent.Contains(text));
    }
}
