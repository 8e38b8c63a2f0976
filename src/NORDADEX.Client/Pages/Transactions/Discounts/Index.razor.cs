/*
 * A Blazor page that lists journal entries from the CustomerDiscounts API and offers a quick text
 * filter plus dialog-driven create, update, delete and report actions. On start it loads role
 * permissions and settings, then the list. Each confirmed create, update or delete calls LoadData
 * afterwards so the grid shows the server's current list. Create and update both open the
 * AddOrUpdate dialog with a CustomerAdvanceDto and send back whatever DTO the dialog returns. Row
 * clicks and selection changes are logged as JSON strings in an in-memory list.
 */
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NORDADEX.Client.Services;
using System.Text.Json;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace NORDADEX.Client.Pages.Transactions.Discounts;

[Authorize]
[Route("/transactions/discounts/index")]
public partial class Index:ComponentBase
{
    private string _searchString;
    private bool _sortNameByLength;

    [Inject] private IJSRuntime JS { get; set; }

    /// <summary>
    /// An empty or whitespace search matches every row. Otherwise a row matches on customer name or
    /// site name, ignoring case, or on the code text or the date text below.
    /// </summary>
    private Func<NORDADEX.Shared.Models.JournalEntries, bool> _quickFilter => x =>
    {
        if (string.IsNullOrWhiteSpace(_searchString))
            return true;

        if ((x.CustomerDetail?.CustomerName.ToLower() ?? "").Contains(_searchString.ToLower()))
            return true;
        if ((x.SiteLocations?.SiteName.ToLower() ?? "").Contains(_searchString.ToLower()))
            return true;

            // Type is joined to Code padded to five digits, so Type "CD" with Code 42 gives
            // "CD00042". This comparison is case-sensitive, unlike the name checks.
            if ((x.Type + string.Format("{0:00000}", x.Code)).Contains(_searchString))
            return true;
        // The date becomes digits only: two for the day, two for the month, four for the year,
        // with no separators. A partial string such as a day plus month can therefore match.
        if ((x.Date.ToString("ddMMyyyy") ?? "").Contains(_searchString.ToLower()))
            return true;


        return false;
    };
    /// <summary>
    /// The dialog starts with an empty DTO. A null Data result, as when the dialog is cancelled,
    /// skips the save.
    /// </summary>
    async Task CreateAsync()
    {
        var parameters = new DialogParameters
        {

                { nameof(AddOrUpdate.customerAdvanceDto), new CustomerAdvanceDto() },


            };
            var dialog = await _dialogService.Show<AddOrUpdate>("Create", parameters).Result;
            if (dialog.Data != null)
            {
                await httpContext.PostItem<CustomerAdvanceDto>(dialog.Data as CustomerAdvanceDto, "api/CustomerDiscounts/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }


    /// <summary>
    /// Copies the entry's fields into the DTO the dialog edits. When CenteringInvoiceDetailId has
    /// no value, it becomes its default.
    /// </summary>
    public async Task UpdateAsync(NORDADEX.Shared.Models.JournalEntries e)
    {
        var parameters = new DialogParameters
        {

                {
                    nameof(AddOrUpdate.customerAdvanceDto), new CustomerAdvanceDto()
                    {
                        id = e.Id,
                        CustomerId = e.CustomerId,
                        AdvanceDate= e.Date,
                        Amount = e.Amount,
                        CustomerSiteId= e.SiteLocationId,
                        Code = e.Code,
                        Description = e.Description,
                        IsActive = e.IsActive,
                        IsDeleted = e.IsDeleted,
                        CenteringInvoiceDetailId = e.CenteringInvoiceDetailId.GetValueOrDefault()

                    }

                }
            };
            var dialog = await _dialogService.Show<AddOrUpdate>("Update", parameters).Result;
            if (dialog.Data != null)
                {
                await httpContext.PutItem<CustomerAdvanceDto>(dialog.Data as CustomerAdvanceDto, "api/CustomerDiscounts/UpdateAsync");
                    // Unlike create, the success message appears before the list reloads.
                    snackbar.Add("Updated Successfully", Severity.Success);
                    await LoadData();
                }
     
    }
    async Task DeleteAsync(NORDADEX.Shared.Models.JournalEntries e)
    {
        // The message box returns null when it is dismissed, so only an explicit true goes on to
        // delete.
        bool? result = await _dialogService.ShowMessageBox(
            "Delete Confirmation",
            "Deleting can not be undone!",
            yesText: "Delete!", cancelText: "Cancel");
        if (result == true)
        {
            var ddd = "api/CustomerDiscounts/DeleteAsync/{id}".Replace("{id}", e.Id.ToString());
            await httpContext.DeleteItem(ddd);
            await LoadData();
            snackbar.Add("Record Deleted", Severity.Success);
        }
    }
    protected override async Task OnInitializedAsync()
    {
        // Permissions and settings are loaded before the list.
        rolePermission = await httpContext.LoadPermissionData();
        settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
        await LoadData();

    }
    protected async Task LoadData()
    {
        // Replaces the whole collection rather than merging into it.
        Elements = await httpContext.GetListItems<NORDADEX.Shared.Models.JournalEntries>("api/CustomerDiscounts/GetListAsync");
    }

    IEnumerable<NORDADEX.Shared.Models.JournalEntries> Elements = new List<NORDADEX.Shared.Models.JournalEntries>();
    /// <summary>
    /// The report type and title are fixed, and only the id varies. Because the method is async
    /// void, callers cannot await it, so any failure in the fetch or in the script call is handled
    /// here and shown as an error snackbar.
    /// </summary>
    public async void ReportAsync(NORDADEX.Shared.Models.JournalEntries e)
    {
        var api = "api/CustomerDiscounts/ReportAsync/{id}/type/{type}/reporttitle/{title}".Replace("{id}", e.Id.ToString()).Replace("{type}", "CDC").Replace("{title}", "ADVANCE STATEMENT");


        try
        {
            HttpFileDTO httpFileDTO = await httpContext.GetItem<HttpFileDTO>(api);
            // The file bytes are Base64-encoded and passed with the file name to the page script
            // named here.
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", httpFileDTO.FileName,
                                                Convert.ToBase64String(httpFileDTO.FileData));
        }
        catch (Exception)
        {
            snackbar.Add("Report could not be loaded", Severity.Error);
        }
    }
    private List<string> _events = new();
    public RolePermission rolePermission = new RolePermission();
    void RowClicked(DataGridRowClickEventArgs<JournalEntries> args)
    {
        // Inserting at index 0 keeps the newest event first.
        _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
    }

    void SelectedItemsChanged(HashSet<JournalEntries> items)
    {
        _events.Insert(0, $"Event = SelectedItemsChanged, Data = {JsonSerializer.Serialize(items)}");
    }


    [Inject] private ISnackbar snackbar { get; set; }
    [Inject] HttpClientBase httpContext { get; set; }
    [Inject] IDialogService _dialogService { get; set; }
    private SettingsViewModel settingsViewModel = new SettingsViewModel();

}
