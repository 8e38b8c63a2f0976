/*
 * Code-behind for an authorized Blazor page that lists outward transactions and lets the user
 * filter, open, report, share and renew them. Initialization loads settings, a sharing template,
 * customer and site dropdowns, and the outward list for the current filter. The list is held
 * twice: outwardIndexResponsev2 keeps the last server result and outwardIndexResponse holds what
 * the grid shows. SetData reloads for a tab index, Search narrows the cached copy by date,
 * customer, site and material, and Reset restores it. On tab 3, filters that leave one customer
 * and one site turn on RenewalCheckBox, and selected rows are saved to local storage under Renewal
 * keys.
 */
using AntDesign;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Http;
using Microsoft.JSInterop;
using MudBlazor;
using NORDADEX.Client.Components;
using NORDADEX.Client.Pages.Transactions.Advances;
using NORDADEX.Client.Pages.Transactions.Discounts;
using NORDADEX.Client.Services;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.ViewModels;

namespace NORDADEX.Client.Pages.Transactions.Outward;
[Authorize]
[Route("/transactions/outward/index")]
public partial class Index
{
    [Inject] private IJSRuntime JS { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    [Inject] private HttpClientBase _httpContext { get; set; }
    [Inject] private ISnackbar _snackbar { get; set; }
    [Inject] private NavigationManager _navigationHelper { get; set; }
    [Inject] private ILocalStorage _localStorage { get; set; }
    [Inject] private ISettingsService _settingsService { get; set; }
    SettingsViewModel settingsViewModel { get; set; } = new();
    /// <summary>
    /// List bound for display; SetData and Search overwrite its Elements with filtered lists.
    /// </summary>
    OutwardIndexResponse outwardIndexResponse { get; set; } = new();
    /// <summary>
    /// Last unfiltered server result; Search and Reset start from it, so filters can be reapplied
    /// without another request.
    /// </summary>
    OutwardIndexResponse outwardIndexResponsev2 { get; set; } = new();
    List<DropDownDTO> customerDetails { get; set; } = new();
    List<DropDownDTO> customerSites { get; set; } = new();
    CenteringInvoiceVM _centeringInvoiceVM { get; set; } = new();
    /// <summary>
    /// Tab last chosen through SetData; the value 3 turns on the renewal checks in Renewal, Search
    /// and SelectedItemsChanged.
    /// </summary>
    int tabindex = 0;
    /// <summary>
    /// Set true only when tab-3 filtering leaves a single customer and site; SetData, Search and
    /// Reset clear it first.
    /// </summary>
    public bool RenewalCheckBox = false;
    /// <summary>
    /// Message template loaded at startup, with placeholders that Template replaces per row.
    /// </summary>
    private string tempalte = "";
    /// <summary>
    /// Event log kept newest first, since RowClicked and SelectedItemsChanged insert at index 0.
    /// </summary>
    private List<string> _events = new();
    private List<MudBlazor.BreadcrumbItem> _breadcrumbItems = new()
    {
        new MudBlazor.BreadcrumbItem("Home", "#", false, MudBlazor.Icons.Material.Filled.Home),
        new MudBlazor.BreadcrumbItem("Outward", "#", false, MudBlazor.Icons.Material.Filled.ArrowCircleLeft),
        new MudBlazor.BreadcrumbItem("Index", "#", false, MudBlazor.Icons.Material.Filled.ViewList)
    };

    /// <summary>
    /// The awaited calls run one after another; UpdateAdvance and UpdateDiscount call this again
    /// after saving, so the whole page reloads.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        isVisible = true;
        settingsViewModel = await _httpContext.GetItem<SettingsViewModel>(apiEndpoint: "api/Settings/GetAsync");
        tempalte = await _settingsService.GetWhatsappsharingLink("OutwardWhatsApp");
        customerDetails = await _httpContext.GetListItems<DropDownDTO>(apiEndpoint: "api/DropDown/GetCustomerDD");
        customerSites = await _httpContext.GetListItems<DropDownDTO>(apiEndpoint: "api/DropDown/GetSiteLocationDD".Replace("{customerId}", _centeringInvoiceVM.CustomerId.ToString()));
        // filter starts at 0 and is updated by SetData, so a reload fetches the tab currently
        // shown.
        outwardIndexResponse = await _httpContext.GetItem<OutwardIndexResponse>(apiEndpoint: "api/OutwardTransaction/GetListAsync/{type}/{filter}".Replace("{type}", "OU").Replace("{filter}", filter.ToString()));
        // Both fields now share one list instance until a filter assigns a new list to
        // outwardIndexResponse.
        outwardIndexResponsev2.Elements = outwardIndexResponse.Elements;
        isVisible = false;
        this.StateHasChanged();
    }

    private void CreateAsync()
    {
        _navigationHelper.NavigateTo("/transactions/outward/addorupdate");
    }
    public void UpdateInward(OutwardIndexDTO e)
    {
        // Opens the inward dashboard page for this row, keyed by its outward id.
        _navigationHelper.NavigateTo("/transactions/inward/dashboardaddorupdate/" + e.OutwardId.ToString());
    }
    public void UpdateAsync(OutwardIndexDTO e)
    {
         _navigationHelper.NavigateTo("/transactions/outward/addorupdate/" + e.OutwardId.ToString());
    }
    public void DeleteAsync(OutwardIndexDTO e)
    {
        // Deletion happens on the add-or-update page; this only navigates there with the id.
        _navigationHelper.NavigateTo("/transactions/outward/addorupdate/delete/" + e.OutwardId.ToString());
    }
    public void Renewal(OutwardIndexDTO e)
    {
        _navigationHelper.NavigateTo("/transactions/inward/dashboardaddorupdate/renewal/" + e.OutwardId.ToString());
    }
    private async Task UpdateAdvance(OutwardIndexDTO e)
    {
        // The dialog gets an empty advance DTO plus the selected row, and on save returns the
        // filled DTO as its data.
        var parameters = new DialogParameters();
        parameters.Add("customerAdvanceDto", new CustomerAdvanceDto());
        parameters.Add("outwardIndexDTO", e);
        DialogResult? dialog = await _dialogService.Show<Advances.AddOrUpdate>("Payment", parameters).Result;
        // A dialog closed without data posts nothing; after a post, the reload through
        // OnInitializedAsync also clears the busy flag.
        if (dialog.Data != null)
        {
            isVisible = true;
            await _httpContext.PostItem(dialog.Data as CustomerAdvanceDto, apiEndpoint: "api/CustomerAdvance/AddAsync");
            _snackbar.Add("Advance Added", MudBlazor.Severity.Success);
            await OnInitializedAsync();
        }
    }
    private async Task UpdateDiscount(OutwardIndexDTO e)
    {
        var parameters = new DialogParameters();
        parameters.Add("customerAdvanceDto", new CustomerAdvanceDto());
        parameters.Add("outwardIndexDTO", e);
        // Same flow as UpdateAdvance, but the discount dialog's data is posted to the discounts
        // endpoint.
        DialogResult? dialog = await _dialogService.Show<Discounts.AddOrUpdate>("Discount", parameters).Result;
        if (dialog.Data != null)
        {
            isVisible = true;
            await _httpContext.PostItem(dialog.Data as CustomerAdvanceDto, apiEndpoint: "api/CustomerDiscounts/AddAsync");
            _snackbar.Add("Discount Added", Severity.Success);
            await OnInitializedAsync();
        }
    }
    /// <summary>
    /// Applies the customer, site and material filters to the displayed list without storing the
    /// result, and on tab 3 navigates to the renewal page only when the remaining rows share one
    /// customer and one site and at least one matches the material. For example, customer filter 5
    /// with rows at sites 2 and 7 and no site filter gives two distinct sites, so nothing happens;
    /// any exception is swallowed.
    /// </summary>
    public void Renewal()
    {
        try
        {
            var outwardindexs = outwardIndexResponse.Elements;
            if (_centeringInvoiceVM.CustomerId > 0)
            {

                outwardindexs = outwardindexs.Where(x => x.CustomerId == _centeringInvoiceVM.CustomerId).ToList();
            }
            if (_centeringInvoiceVM.CustomerSiteId > 0)
            {
                outwardindexs = outwardindexs.Where(x => x.SiteLocationId == _centeringInvoiceVM.CustomerSiteId).ToList();
            }
            if (_centeringInvoiceVM.TypeOfMaterial != null)
            {
                outwardindexs = outwardindexs.Where(x => x.TypeOfMaterial == _centeringInvoiceVM.TypeOfMaterial).ToList();
            }
            if (tabindex == 3)
            {
                // An empty list gives a distinct count of 0, which also blocks navigation.
                if (outwardindexs.Select(x => x.CustomerId).Distinct().Count() == 1)
                {
                    if (outwardindexs.Select(x => x.SiteLocationId).Distinct().Count() == 1 && outwardindexs.Any(x => x.TypeOfMaterial == _centeringInvoiceVM.TypeOfMaterial))
                    {
                        _navigationHelper.NavigateTo("/transactions/outward/addorupdaterenewal/renewal");
                    }
                }
            }

        }
        catch (Exception)
        {
        }
    }
    /// <summary>
    /// Case-insensitive substring match on Text over the dropdown list loaded at startup; empty or
    /// whitespace input returns every customer.
    /// </summary>
    private async Task<IEnumerable<DropDownDTO>> CustomerSearch(string value, CancellationToken token)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            return customerDetails.Where(x => x.Text.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
        }
        return customerDetails.ToList();
    }
    private async Task<IEnumerable<DropDownDTO>> SiteLocationSearch(string value, CancellationToken token)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            return customerSites.Where(x => x.Text.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
        }
        return customerSites.ToList();
    }
    private void CustomerHasChanged(DropDownDTO customerId)
    {
        isVisible = true;
        // Only stores the choice; the grid is refiltered on the next Search or SetData.
        _centeringInvoiceVM.CustomerId = customerId.Value;
        _centeringInvoiceVM.SelectedCustomerDetails = customerId;
        isVisible = false;
        StateHasChanged();
    }
    /// <summary>
    /// Records the site choice only; filtering happens later, in Search or SetData.
    /// </summary>
    private async Task SiteLocationHasChanged(DropDownDTO siteLocation)
    {
        _centeringInvoiceVM.CustomerSiteId = siteLocation.Value;
        _centeringInvoiceVM.SelectedCustomerSites = siteLocation;
    }
    /// <summary>
    /// Restores the grid to the cached server list and clears customer and site ids;
    /// TypeOfMaterial, the date range and the selected dropdown objects are left as they are.
    /// </summary>
    private void Reset()
    {
        isVisible = true;
        RenewalCheckBox = false;
        outwardIndexResponse.Elements = outwardIndexResponsev2.Elements;
        _centeringInvoiceVM.CustomerId = 0;
        _centeringInvoiceVM.CustomerSiteId = 0;
        this.StateHasChanged();
        isVisible = false;

    }
    private static string GenerateWhatsAppLink(string phonenumber, string filePath)
    {
        string whatsAppLink = "https://wa.me/";
        string phoneNumber = phonenumber;
        string message = Uri.EscapeDataString("Check out this PDF: " + filePath);
        return whatsAppLink + phoneNumber + "?text=" + message;
    }
    /// <summary>
    /// Requests the report for this outward id with type OU and title DC, then passes the file name
    /// and base64 bytes to the jsOpenIntoNewTab JavaScript function. A failure shows an error
    /// snackbar, and the busy flag is cleared either way.
    /// </summary>
    public async void ReportAsync(OutwardIndexDTO e)
    {
        isVisible = true;
        try
        {
            HttpFileDTO httpFileDTO = await _httpContext.GetItem<HttpFileDTO>(apiEndpoint: "api/OutwardTransaction/ReportAsync/{id}/type/{type}/reporttitle/{title}".Replace("{id}", e.OutwardId.ToString()).Replace("{type}", "OU").Replace("{title}", "DC"));
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", httpFileDTO.FileName, Convert.ToBase64String(httpFileDTO.FileData));
        }
        catch (Exception)
        {
            _snackbar.Add("Report could not be loaded", Severity.Error);
        }
        isVisible = false;
        this.StateHasChanged();
    }
    public async void ReportInvoiceAsync(OutwardIndexDTO e)
    {
        isVisible = true;
        try
        {
            // Invoice reports are keyed by CenteringInvoiceId, not by the outward id.
            HttpFileDTO httpFileDTO = await _httpContext.GetItem<HttpFileDTO>(apiEndpoint: "api/CentringInvoice/ReportAsync/{id}".Replace("{id}", e.CenteringInvoiceId.ToString()));
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", httpFileDTO.FileName, Convert.ToBase64String(httpFileDTO.FileData));
        }
        catch (Exception)
        {
            _snackbar.Add("Report could not be loaded", Severity.Error);
        }
        isVisible = false;
        this.StateHasChanged();
    }
    /// <summary>
    /// Fills the template placeholders from the row; the amount format "#" rounds to a whole
    /// number, so 1234.56 becomes "1235" and 0 becomes an empty string.
    /// </summary>
    public async Task Template(OutwardIndexDTO e)
    {
        string template = tempalte.Replace("{customername}", e.CustomerName)
                         .Replace("{site}", e.SiteName)
                         .Replace("{outwardcode}", e.DraftCode)
                         .Replace("{amount}", e.TotalAmount.ToString("#"))
                         .Replace("{paymentlink}", "transactions/I/viewpage/" + AesOperation.Encrypt(e.CenteringInvoiceId.ToString()));
        // The settings service combines the row's contact number and the filled text into a link,
        // which the browser's open function then opens.
        string link = _settingsService.GetLink(e.ContactNumber, template);
        await JS.InvokeVoidAsync("open", link);
    }
    public async void ReportFeetInvoiceAsync(OutwardIndexDTO e)
    {
        isVisible = true;
        // Same steps as ReportInvoiceAsync against the feet report endpoint, but with no error
        // handling around the request.
        HttpFileDTO httpFileDTO = await _httpContext.GetItem<HttpFileDTO>(apiEndpoint: "api/CentringInvoice/ReportFeetAsync/{id}".Replace("{id}", e.CenteringInvoiceId.ToString()));
        await JS.InvokeVoidAsync("jsOpenIntoNewTab", httpFileDTO.FileName, Convert.ToBase64String(httpFileDTO.FileData));
        isVisible = false;
        this.StateHasChanged();
    }
    private void RowClicked(DataGridRowClickEventArgs<OutwardIndexDTO> args)
    {
        // Logs the row index and the row serialized as JSON.
        _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
    }

    /// <summary>
    /// On tab 3, saves material, customer, site and the selected outward ids only when all three
    /// filters are set and at least one row is selected; otherwise all four keys are removed so an
    /// earlier selection does not stay in storage. On other tabs storage is untouched, and the
    /// event is logged in every case.
    /// </summary>
    private async void SelectedItemsChanged(HashSet<OutwardIndexDTO> items)
    {
        if (tabindex == 3)
        {
            if (_centeringInvoiceVM.CustomerId > 0 && _centeringInvoiceVM.CustomerSiteId > 0 && _centeringInvoiceVM.TypeOfMaterial != null && items.Any())
            {
                await _localStorage.SaveStringAsync("RenewalTypeOfMaterial", _centeringInvoiceVM.TypeOfMaterial);
                await _localStorage.SaveStringAsync("RenewalCustomerId", _centeringInvoiceVM.CustomerId.ToString());
                await _localStorage.SaveStringAsync("RenewalSiteLocationId", _centeringInvoiceVM.CustomerSiteId.ToString());
                await _localStorage.SaveStringArrayAsync("RenewalOutwardIds", items.Select(x => x.OutwardId.ToString()).ToArray());
            }
            else
            {
                await _localStorage.RemoveAsync("RenewalTypeOfMaterial");
                await _localStorage.RemoveAsync("RenewalCustomerId");
                await _localStorage.RemoveAsync("RenewalSiteLocationId");
                await _localStorage.RemoveAsync("RenewalOutwardIds");
            }
        }
        _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
    }


    /// <summary>
    /// Switches tab: tabindex and filter are both set so later checks and reloads use this index,
    /// the list is fetched for it, cached in outwardIndexResponsev2, then filtered for display.
    /// </summary>
    public async Task SetData(int index)
    {
        tabindex = index;
        RenewalCheckBox = false;
        isVisible = true;
        filter = index;
        outwardIndexResponse = await _httpContext.GetItem<OutwardIndexResponse>(apiEndpoint: "api/OutwardTransaction/GetListAsync/{type}/{filter}".Replace("{type}", "OU").Replace("{filter}", index.ToString()));
        outwardIndexResponsev2.Elements = outwardIndexResponse.Elements;
        // Works on a copy, so the cached server list stays unfiltered.
        var outwardindexs = outwardIndexResponsev2.Elements.ToList();
        if (_centeringInvoiceVM.CustomerId > 0)
        {
            outwardindexs = outwardindexs.Where(x => x.CustomerId == _centeringInvoiceVM.CustomerId).ToList();
        }
        if (_centeringInvoiceVM.CustomerSiteId > 0)
        {
            outwardindexs = outwardindexs.Where(x => x.SiteLocationId == _centeringInvoiceVM.CustomerSiteId).ToList();
        }
        if (_centeringInvoiceVM.TypeOfMaterial != null)
        {
            outwardindexs = outwardindexs.Where(x => x.TypeOfMaterial == _centeringInvoiceVM.TypeOfMaterial).ToList();
        }
        if (index == 3)
        {
            if (outwardindexs.Select(x => x.CustomerId).Distinct().Count() == 1)
            {
                // Unlike Search, this also requires a row whose material equals the filter before
                // enabling renewal.
                if (outwardindexs.Select(x => x.SiteLocationId).Distinct().Count() == 1 && outwardindexs.Any(x => x.TypeOfMaterial == _centeringInvoiceVM.TypeOfMaterial))
                {
                    RenewalCheckBox = true;
                }
            }
        }
        outwardIndexResponse.Elements = outwardindexs;
        isVisible = false;
        this.StateHasChanged();
    }
    /// <summary>
    /// Grid quick filter: an empty search shows every row; otherwise a case-sensitive substring
    /// match on DraftCode, with a null code treated as empty so such rows are hidden.
    /// </summary>
    private Func<OutwardIndexDTO, bool> _quickFilter => x =>
    {
        if (string.IsNullOrWhiteSpace(_searchString))
            return true;

        if ((x.DraftCode == null ? "" : x.DraftCode).Contains(_searchString))
            return true;

        return false;
    };
    /// <summary>
    /// A cleared picker gives null Dates and leaves the filter as it was; a set range is stored and
    /// applied at once through Search.
    /// </summary>
    void OnRangeChange(DateRangeChangedEventArgs<DateTime?[]> args)
    {
        if (args.Dates != null)
        {
            _centeringInvoiceVM.FromDate = (DateTime)args.Dates[0];
            _centeringInvoiceVM.ToDate = (DateTime)args.Dates[1];
            Search();
        }
    }

    /// <summary>
    /// Text read by the quick filter.
    /// </summary>
    private string _searchString;
    private bool _sortNameByLength;
    private void Search()
    {
        StateHasChanged();
        isVisible = true;
        RenewalCheckBox = false;
        // Starts from the cached server list so repeated searches do not narrow earlier results.
        var outwardindexs = outwardIndexResponsev2.Elements.ToList();
        // Both ends are inclusive and compare the row's FromDate, so a row starting exactly on the
        // range's last day is kept.
        outwardindexs = outwardindexs.Where(x => x.FromDate >= _centeringInvoiceVM.FromDate && _centeringInvoiceVM.ToDate >= x.FromDate).ToList();
        if (_centeringInvoiceVM.CustomerId > 0)
        {
            outwardindexs = outwardindexs.Where(x => x.CustomerId == _centeringInvoiceVM.CustomerId).ToList();
        }
        if (_centeringInvoiceVM.CustomerSiteId > 0)
        {
            outwardindexs = outwardindexs.Where(x => x.SiteLocationId == _centeringInvoiceVM.CustomerSiteId).ToList();
        }
        if (_centeringInvoiceVM.TypeOfMaterial != null)
        {
            outwardindexs = outwardindexs.Where(x => x.TypeOfMaterial == _centeringInvoiceVM.TypeOfMaterial).ToList();
        }
        // Here only one customer and one site are required; the material match that SetData checks
        // is not.
        if (tabindex == 3)
        {
            if (outwardindexs.Select(x => x.CustomerId).Distinct().Count() == 1)
            {
                if (outwardindexs.Select(x => x.SiteLocationId).Distinct().Count() == 1)
                {
                    RenewalCheckBox = true;
                }
            }
        }

        outwardIndexResponse.Elements = outwardindexs;
        this.StateHasChanged();
        isVisible = false;
    }
    /// <summary>
    /// Busy flag shown while data loads.
    /// </summary>
    private bool isVisible;
    /// <summary>
    /// Tab index sent as the filter segment of the list request.
    /// </summary>
    private int filter = 0;
}
