// Stand-in: the products and services list, with each item's stored category, unit and tax joined in.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace NORDADEX.Server
{
    public static class ProductRoutes
    {
        public static void MapProductRoutes(this WebApplication app)
        {
            app.MapGet("api/ItemDetails/GetListAsync", (Store store) =>
            {
                JsonNode Find(string table, JsonNode id) =>
                    store.List(table).FirstOrDefault(r => id != null && Store.IdOf(r) == id.GetValue<long>());
                var items = store.List("ItemDetails");
                foreach (var item in items)
                {
                    item["ItemCategory"] = Find("ItemCategory", item["CategoryId"]);
                    item["Units"] = Find("Units", item["UnitId"]);
                    item["Taxs"] = Find("Taxs", item["TaxId"]);
                }
                return items;
            });
        }
    }
}
