// NORDADEX.Server: a STAND-IN for the real NORDADEX back end (ASP.NET Core, EF, PDF reports), which is not
// part of this repository. It hosts the Blazor client and answers the client's api/ routes from an in-memory
// store (Store.cs); routes that compute (dashboard, balances, reports) work from what is stored.
// Sign-in is for the user in appsettings.json and for accounts made through the "new account" dialog.
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;
using NORDADEX.Server;
using NORDADEX.Shared.DTO;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Services.AddSingleton<Store>();
builder.Services.AddSignalR();

var app = builder.Build();
app.UseBlazorFrameworkFiles();
app.UseStaticFiles();

var sessions = new ConcurrentDictionary<string, string>();
// Every api/ route but the account ones wants the token that api/Account/Login gave.
app.Use(async (context, next) =>
{
    var path = context.Request.Path;
    if (path.StartsWithSegments("/api") && !path.StartsWithSegments("/api/Account"))
    {
        var token = context.Request.Headers.Authorization.ToString().Replace("Bearer ", "");
        if (!sessions.TryGetValue(token, out var user))
        {
            context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            return;
        }
        context.Items["User"] = user;
    }
    await next();
});

app.MapAccountRoutes(sessions);
app.MapDashboardRoutes();
app.MapProductRoutes();
app.MapMasterRoutes();
app.MapEmployeeRoutes();
app.MapStockRoutes();
app.MapInvoiceRoutes();
app.MapPaymentRoutes();
app.MapSalesRoutes();
app.MapPurchaseRoutes();
app.MapReportRoutes();

// The generic controller routes: one store table a controller.
app.MapPost("api/{controller}/AddAsync", async (string controller, HttpRequest request, Store store) =>
    Results.Ok(store.Add(controller, await Store.Read(request))));
app.MapGet("api/{controller}/GetListAsync", (string controller, Store store) => Results.Ok(store.List(controller)));
app.MapGet("api/{controller}/GetAsync/{id:long}", (string controller, long id, Store store) =>
    store.Get(controller, id) is { } record ? Results.Ok(record) : Results.NotFound());
app.MapMethods("api/{controller}/UpdateAsync", new[] { "PUT", "POST" }, async (string controller, HttpRequest request, Store store) =>
{
    var record = await Store.Read(request);
    return store.Update(controller, record) ? Results.Ok(record) : Results.NotFound();
});
app.MapDelete("api/{controller}/DeleteAsync/{id:long}", (string controller, long id, Store store) =>
    store.Delete(controller, id) ? Results.Ok() : Results.NotFound());

// Stands in for the PDF renderer: a small HTML document of the stored record.
app.MapGet("api/{controller}/ReportAsync/{id:long}", (string controller, long id, Store store) =>
    store.Get(controller, id) is { } record ? Results.Ok(Document($"{controller}-{id}", record)) : Results.NotFound());

app.MapHub<ChatHub>("/chathub");
app.MapFallbackToFile("index.html");
app.Run();

static HttpFileDTO Document(string title, JsonObject record)
{
    var html = new StringBuilder($"<html><body><h1>{System.Net.WebUtility.HtmlEncode(title)}</h1><table>");
    foreach (var (key, value) in record)
        html.Append($"<tr><th>{key}</th><td>{System.Net.WebUtility.HtmlEncode(value?.ToString())}</td></tr>");
    html.Append("</table></body></html>");
    return new HttpFileDTO { FileName = title + ".html", FileData = Encoding.UTF8.GetBytes(html.ToString()) };
}

public partial class Program
{
}

public class ChatHub : Hub
{
    public Task SendMessage() => Clients.All.SendAsync("ReceiveMessage");
}
