/*
 * Builds the Blazor authentication state from two local-storage entries, the token and the user
 * name, and sets or clears them on sign-in and sign-out. HttpClientBase reads the same token key,
 * so server calls follow whatever state this class leaves.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using NORDADEX.Helper.Utilities;

namespace NORDADEX.Client.Services
{
    // Signed in while the browser's storage holds the token that the login route gave.
    public class TokenAuthenticationStateProvider : AuthenticationStateProvider
    {
        public const string TokenKey = "authToken";
        public const string UserKey = "userName";
        private readonly ILocalStorage _localStorage;

        public TokenAuthenticationStateProvider(ILocalStorage localStorage) => _localStorage = localStorage;

        public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            var token = await _localStorage.GetStringAsync(TokenKey);
            // An identity with no authentication type counts as not authenticated, so no token
            // means anonymous.
            if (string.IsNullOrEmpty(token))
                return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity()));
            var user = await _localStorage.GetStringAsync(UserKey);
            // Giving the identity the type "token" makes it authenticated. A missing user name
            // becomes an empty Name claim.
            return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, user ?? "") }, "token")));
        }

        public async Task SignInAsync(string userName, string token)
        {
            await _localStorage.SaveStringAsync(TokenKey, token);
            await _localStorage.SaveStringAsync(UserKey, userName);
            // Saving has to come first, because the new state is read back from storage.
            NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());
        }

        public async Task SignOutAsync()
        {
            await _localStorage.RemoveAsync(TokenKey);
            await _localStorage.RemoveAsync(UserKey);
            NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());
        }
    }
}
