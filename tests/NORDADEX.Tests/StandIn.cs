using AngleSharp.Dom;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Bunit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor.Services;
using NORDADEX.Client.Services;
using NORDADEX.Helper.Utilities;
using NORDADEX.Server;
using Xunit;

// One page at a time: pages rendered side by side on a busy machine raced their own renders.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NORDADEX.Tests
{
    // The stand-in server in process, signed in as the configured user.
    public class StandIn : WebApplicationFactory<Program>
    {
        private string _token;

        /// <summary>
        /// The store is resolved from the server's own services, so records added here are the ones
        /// the api serves.
        /// </summary>
        public Store Store => Services.GetRequiredService<Store>();

        /// <summary>
        /// The token is fetched once per fixture and then reused by every test in the class.
        /// </summary>
        public string Token => _token ??= CreateClient().PostAsJsonAsync("api/Account/Login", new { UserName = "admin", Password = "admin123" })
            .Result.Content.ReadFromJsonAsync<string>().Result;

        /// <summary>
        /// The server runs from the stubs project's content root, resolved relative to the
        /// solution.
        /// </summary>
        protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseSolutionRelativeContentRoot("stubs/NORDADEX.Server");
    }

    // A page rendered with the program's own services, its HttpClient pointed at the stand-in.
    public abstract class PageTest : BunitContext, IClassFixture<StandIn>, IAsyncLifetime
    {
        protected readonly StandIn StandIn;

        protected PageTest(StandIn standIn, bool signedIn = true)
        {
            StandIn = standIn;
            // Loose mode lets JS calls that have no setup return defaults instead of throwing.
            JSInterop.Mode = JSRuntimeMode.Loose;
            DefaultWaitTimeout = TimeSpan.FromSeconds(15); // the stand-in answers slowly on a busy machine
            Services.AddMudServices();
            Services.AddMemoryCache();
            Services.AddAuthorizationCore();
            Services.AddSingleton<IAuthorizationService, DefaultAuthorizationService>();
            Services.AddSingleton<IAuthorizationPolicyProvider, DefaultAuthorizationPolicyProvider>();
            // One client, bound to the in-process server, is shared by every service that asks for
            // an HttpClient.
            Services.AddSingleton(standIn.CreateClient());
            Services.AddScoped<ILocalStorage, LocalStorage>();
            Services.AddScoped<AuthenticationStateProvider, TokenAuthenticationStateProvider>();
            Services.AddScoped<HttpClientBase>();
            Services.AddScoped<ISettingsService, SettingsService>();
            // Without this setup, pages start with no stored token and render signed out.
            if (signedIn)
                JSInterop.Setup<string>("localStorage.getItem", "authToken").SetResult(standIn.Token);
        }

        public Task InitializeAsync() => Task.CompletedTask;

        // MudBlazor's services dispose only asynchronously.
        Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

        // An api/ client signed in as the configured user.
        protected HttpClient Client()
        {
            var client = StandIn.CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", StandIn.Token);
            return client;
        }

        // Stores a record as the typed-in data of a test and gives its Id.
        protected long Add(string table, object item) => Store.IdOf(StandIn.Store.Add(table, item));

        // Finds an element and fires its event in one turn of the renderer, so a render in between cannot leave the handler stale.
        protected static void Act<T>(IRenderedComponent<T> cut, Action act) where T : Microsoft.AspNetCore.Components.IComponent =>
            cut.WaitForAssertion(() => cut.InvokeAsync(act).GetAwaiter().GetResult());

        /// <summary>
        /// Matches the trimmed text, ignoring case. First throws if no button matches.
        /// </summary>
        protected static IElement Button<T>(IRenderedComponent<T> cut, string text) where T : Microsoft.AspNetCore.Components.IComponent =>
            cut.FindAll("button").First(b => b.TextContent.Trim().Equals(text, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Matches the exact trimmed label text. Gives null if the control holds neither an input
        /// nor a textarea.
        /// </summary>
        protected static IElement Input<T>(IRenderedComponent<T> cut, string label) where T : Microsoft.AspNetCore.Components.IComponent =>
            cut.FindAll(".mud-input-control").First(c => c.QuerySelector("label")?.TextContent.Trim() == label).QuerySelector("input, textarea");

        /// <summary>
        /// Takes the first row that contains the text anywhere, so a fragment such as "Chennai" is
        /// enough.
        /// </summary>
        protected static IElement Row<T>(IRenderedComponent<T> cut, string text) where T : Microsoft.AspNetCore.Components.IComponent =>
            cut.FindAll("tr").First(r => r.TextContent.Contains(text));

        // The program's router at an address, as App.razor routes it: it shows the routed page and follows each navigation.
        protected IRenderedComponent<Microsoft.AspNetCore.Components.Routing.Router> Browse(string uri)
        {
            // The address must be set before the router renders, because the router reads it on
            // its first render.
            Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().NavigateTo(uri);
            return Render<Microsoft.AspNetCore.Components.Routing.Router>(p => p
                .Add(r => r.AppAssembly, typeof(NORDADEX.Client.App).Assembly)
                .Add(r => r.Found, route => b => { b.OpenComponent<Microsoft.AspNetCore.Components.RouteView>(0); b.AddAttribute(1, "RouteData", route); b.CloseComponent(); })
                .Add(r => r.NotFound, b => b.AddContent(0, "Sorry, there's nothing at this address.")));
        }

        // The providers MainLayout holds, so dialogs, popovers and snackbars render.
        protected IRenderedComponent<MudBlazor.MudSnackbarProvider> Snackbars;

        /// <summary>
        /// Each call renders a new set of providers. Dialogs appear in the returned provider's
        /// markup, not in the page's.
        /// </summary>
        protected IRenderedComponent<MudBlazor.MudDialogProvider> RenderProviders()
        {
            Render<MudBlazor.MudPopoverProvider>();
            Snackbars = Render<MudBlazor.MudSnackbarProvider>();
            return Render<MudBlazor.MudDialogProvider>();
        }
    }
}
