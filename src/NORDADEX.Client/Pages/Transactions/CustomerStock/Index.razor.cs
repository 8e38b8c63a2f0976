/*
 * Code-behind for the customer stock transactions list page. It loads the records of type "CUS"
 * once on initialization and filters them by the search text. Add, edit and delete send the user
 * to the add-or-update page, using the record id for edit and delete. The report action fetches a
 * file from the API and opens it through a JavaScript function.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Transactions.CustomerStock;

[Authorize]
[Route("/transactions/customerstock/index")]
public partial class Index
{
    [Inject]
    private IJSRuntime? JS { get; set; }

    private void CreateAsync()
    {
        NavigationHelper.NavigateTo(@"/transactions/customerstock/addorupdate", false, false);
    }

    protected override async Task OnInitializedAsync()
    {

        // The {type} placeholder is replaced with "CUS" so that only customer stock records are
        // requested.
        Elements = await httpContext.GetListItems<CInOutwardDetails>("api/OutwardTransaction/GetListAsync/{type}".Replace("{type}", "CUS"));

    }

    private Func<CInOutwardDetails, bool> _quickFilter => x =>
    {
        if (string.IsNullOrWhiteSpace(_searchString))
            return true;

        // For example, Type "CUS" with Code 42 gives "CUS00042". Any substring of that matches,
        // and the match is case-sensitive.
        if ($"{x.Type}{string.Format("{0:00000}", x.Code)}".Contains(_searchString))
            return true;

        return false;
    };
    public void UpdateAsync(CInOutwardDetails e)
    {
        NavigationHelper.NavigateTo(@"/transactions/customerstock/addorupdate/" + e.Id.ToString(), false, false);
    }

    public void DeleteAsync(CInOutwardDetails e)
    {
        NavigationHelper.NavigateTo(@"/transactions/customerstock/addorupdate/delete/" + e.Id.ToString(), false, false);
    }

    /// <summary>
    /// Any exception from the request or the JavaScript call is caught and shown as an error
    /// snackbar.
    /// </summary>
    public async void ReportAsync(CInOutwardDetails e)
    {
        try
        {
            var output = await httpContext.GetItem<HttpFileDTO>("api/OutwardTransaction/ReportAsync/{id}/type/{type}/reporttitle/{title}".Replace("{id}", e.Id.ToString()).Replace("{type}", "CUS").Replace("{title}", "CUSTOMER STOCK"));

            // The file bytes are passed as a Base64 string along with the file name.
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", output.FileName, Convert.ToBase64String(output.FileData));
        }
        catch (Exception)
        {
            snackbar.Add("Report could not be loaded", Severity.Error);
        }

    }
    /// <summary>
    /// Holds a log of grid events, newest first, because each handler inserts at index 0.
    /// </summary>
    private List<string> _events = new();

    private void RowClicked(DataGridRowClickEventArgs<CInOutwardDetails> args)
    {
        _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
    }

    private void SelectedItemsChanged(HashSet<CInOutwardDetails> items)
    {
        _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
    }
}
