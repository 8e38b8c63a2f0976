/*
 * Declares and implements key-value string storage in the browser over JS interop. An array is
 * kept as one JSON string under its key, so it must be read back with GetStringArrayAsync, not
 * GetStringAsync.
 */
using Microsoft.JSInterop;

namespace NORDADEX.Helper.Utilities
{
    public interface ILocalStorage
    {
        Task<string> GetStringAsync(string key);
        Task SaveStringAsync(string key, string value);
        Task<string[]> GetStringArrayAsync(string key);
        Task SaveStringArrayAsync(string key, string[] values);
        Task RemoveAsync(string key);
    }

    // The browser's localStorage, through JS interop.
    public class LocalStorage : ILocalStorage
    {
        private readonly IJSRuntime _js;

        public LocalStorage(IJSRuntime js) => _js = js;

        /// <summary>
        /// A missing key yields null, since getItem returns null.
        /// </summary>
        public async Task<string> GetStringAsync(string key) => await _js.InvokeAsync<string>("localStorage.getItem", key);

        public async Task SaveStringAsync(string key, string value) => await _js.InvokeVoidAsync("localStorage.setItem", key, value);

        public async Task<string[]> GetStringArrayAsync(string key)
        {
            var value = await GetStringAsync(key);
            // A null or empty value gives an empty array. A stored ["a","b"] gives two elements.
            return string.IsNullOrEmpty(value) ? Array.Empty<string>() : System.Text.Json.JsonSerializer.Deserialize<string[]>(value);
        }

        public Task SaveStringArrayAsync(string key, string[] values) => SaveStringAsync(key, System.Text.Json.JsonSerializer.Serialize(values));

        public async Task RemoveAsync(string key) => await _js.InvokeVoidAsync("localStorage.removeItem", key);
    }
}
