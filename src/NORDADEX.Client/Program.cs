/*
 * Starts the Blazor WebAssembly client: it mounts App at #app and HeadOutlet after head, registers
 * the services the pages inject, then runs. HttpClientBase depends on the HttpClient and
 * ILocalStorage registered here.
 */
using AntDesign;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor.Services;
using NORDADEX.Client;
using NORDADEX.Client.Services;
using NORDADEX.Helper.Utilities;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// Relative routes such as api/Settings/GetAsync resolve against the address the app was served
// from.
builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddMudServices();
builder.Services.AddAntDesign();
builder.Services.AddMemoryCache();
builder.Services.AddAuthorizationCore();
builder.Services.AddScoped<ILocalStorage, LocalStorage>();
builder.Services.AddScoped<AuthenticationStateProvider, TokenAuthenticationStateProvider>();
builder.Services.AddScoped<HttpClientBase>();
builder.Services.AddScoped<ISettingsService, SettingsService>();

await builder.Build().RunAsync();
