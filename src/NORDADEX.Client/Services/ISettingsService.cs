using System.Text.Json;

namespace NORDADEX.Client.Services
{
    // The company's settings (api/Settings/GetAsync) as the outward lists use them: message templates and share links.
    public interface ISettingsService
    {
        Task<string> GetWhatsappsharingLink(string key);
        string GetLink(string phoneNumber, string text);
    }

    public class SettingsService : ISettingsService
    {
        private readonly HttpClientBase _httpClient;

        public SettingsService(HttpClientBase httpClient) => _httpClient = httpClient;

        // The stored template of the setting named key ("" when there is none).
        public async Task<string> GetWhatsappsharingLink(string key)
        {
            var settings = await _httpClient.GetItem<Dictionary<string, JsonElement>>("api/Settings/GetAsync");
            var value = settings.FirstOrDefault(s => s.Key.Equals(key, StringComparison.OrdinalIgnoreCase)).Value;
            return value.ValueKind == JsonValueKind.String ? value.GetString() : "";
        }

        public string GetLink(string phoneNumber, string text) => $"https://wa.me/{phoneNumber}?text={Uri.EscapeDataString(text)}";
    }
}
