/*
 * Funnels every server call through SendAsync. For each request, SendAsync reads the saved token
 * from local storage, adds it as a Bearer header when present, sends any body as JSON and throws
 * on a failing status. Get methods parse the JSON reply, while post, put and delete return the
 * reply body as text.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Services
{
    // The pages' one way to the api/ routes: sends the signed-in user's token with every call.
    public class HttpClientBase
    {
        private readonly HttpClient _httpClient;
        private readonly ILocalStorage _localStorage;

        public HttpClientBase(HttpClient httpClient, ILocalStorage localStorage)
        {
            _httpClient = httpClient;
            _localStorage = localStorage;
        }

        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string apiEndpoint, object item = null)
        {
            var request = new HttpRequestMessage(method, apiEndpoint);
            // The token is read on every call, so signing in or out takes effect on the next
            // request. The key is the one TokenAuthenticationStateProvider writes.
            var token = await _localStorage.GetStringAsync(TokenAuthenticationStateProvider.TokenKey);
            if (!string.IsNullOrEmpty(token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            if (item != null)
                request.Content = JsonContent.Create(item, item.GetType());
            var response = await _httpClient.SendAsync(request);
            // Throws HttpRequestException for any non-2xx status, so callers never parse an error
            // body.
            response.EnsureSuccessStatusCode();
            return response;
        }

        public async Task<T> GetItem<T>(string apiEndpoint)
        {
            var response = await SendAsync(HttpMethod.Get, apiEndpoint);
            return await response.Content.ReadFromJsonAsync<T>();
        }

        /// <summary>
        /// A JSON null reply becomes an empty list rather than null.
        /// </summary>
        public async Task<List<T>> GetListItems<T>(string apiEndpoint) => await GetItem<List<T>>(apiEndpoint) ?? new List<T>();

        public async Task<string> PostItem<T>(T item, string apiEndpoint)
            => await (await SendAsync(HttpMethod.Post, apiEndpoint, item)).Content.ReadAsStringAsync();

        public async Task<string> PutItem<T>(T item, string apiEndpoint)
            => await (await SendAsync(HttpMethod.Put, apiEndpoint, item)).Content.ReadAsStringAsync();

        public async Task<string> DeleteItem(string apiEndpoint)
            => await (await SendAsync(HttpMethod.Delete, apiEndpoint)).Content.ReadAsStringAsync();

        public async Task<RolePermission> LoadPermissionData() => await GetItem<RolePermission>("api/Roles/GetPermissionAsync");
    }
}
