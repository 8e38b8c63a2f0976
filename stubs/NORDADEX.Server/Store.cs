// Stand-in for the real NORDADEX back end's database: an in-memory store of JSON records,
// one list a controller name, each record keyed by its Id.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace NORDADEX.Server
{
    public class Store
    {
        public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
        public readonly DateTime Started = DateTime.Now;
        private static readonly JsonNodeOptions NodeOptions = new() { PropertyNameCaseInsensitive = true };
        private readonly Dictionary<string, List<JsonObject>> _tables = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, long> _counters = new(StringComparer.OrdinalIgnoreCase);
        private readonly object _lock = new();

        public static JsonObject Parse(string json) => (JsonObject)JsonNode.Parse(json, NodeOptions);

        // The record a request posts.
        public static async Task<JsonObject> Read(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            return Parse(await reader.ReadToEndAsync());
        }

        // A record's numeric field, 0 where it is missing or not a number.
        public static decimal Number(JsonObject record, string field) =>
            record?[field] is JsonValue value && decimal.TryParse(value.ToString(), out var number) ? number : 0;

        // A record's field as text, its flag (false where missing) and a field that holds another record's Id.
        public static string Str(JsonObject record, string field) => record?[field] is JsonValue value ? value.ToString() : null;

        public static bool Flag(JsonObject record, string field) => record?[field] is JsonValue value && value.TryGetValue(out bool flag) && flag;

        public static long Id(JsonObject record, string field) => (long)Number(record, field);

        public static long IdOf(JsonObject record) => record["Id"] is JsonValue v && v.TryGetValue(out long id) ? id : 0;

        // The audit field the real back end sets when a record is first stored.
        private static bool HasCreatedAt(JsonObject record) =>
            record["CreatedAt"] is JsonValue created && created.TryGetValue(out DateTime date) && date > DateTime.MinValue;

        private List<JsonObject> Table(string name)
        {
            if (!_tables.TryGetValue(name, out var table))
                _tables[name] = table = new List<JsonObject>();
            return table;
        }

        public List<JsonObject> List(string name)
        {
            lock (_lock) return Table(name).Select(r => (JsonObject)r.DeepClone()).ToList();
        }

        public List<T> List<T>(string name) => List(name).Select(r => r.Deserialize<T>(Json)).ToList();

        // The next number of a series (a table's ids, a document's numbers): it never goes back, as a database's identity does not.
        public long Next(string series)
        {
            lock (_lock) return _counters[series] = _counters.GetValueOrDefault(series) + 1;
        }

        public JsonObject Get(string name, long id) => List(name).FirstOrDefault(r => IdOf(r) == id);

        public JsonObject Add(string name, JsonObject record)
        {
            lock (_lock)
            {
                var table = Table(name);
                record["Id"] = Next(name);
                if (!HasCreatedAt(record))
                    record["CreatedAt"] = DateTime.Now;
                table.Add(record);
                return (JsonObject)record.DeepClone();
            }
        }

        public JsonObject Add<T>(string name, T item) => Add(name, Parse(JsonSerializer.Serialize(item, Json)));

        public bool Update(string name, JsonObject record)
        {
            lock (_lock)
            {
                var table = Table(name);
                var index = table.FindIndex(r => IdOf(r) == IdOf(record));
                if (index < 0) return false;
                if (!HasCreatedAt(record))
                    record["CreatedAt"] = table[index]["CreatedAt"]?.DeepClone();
                table[index] = record;
                return true;
            }
        }

        public bool Delete(string name, long id) => Delete(name, r => IdOf(r) == id) > 0;

        // Deletes every record of the table that matches, and tells how many went.
        public int Delete(string name, Func<JsonObject, bool> which)
        {
            lock (_lock) return Table(name).RemoveAll(r => which(r));
        }
    }
}
