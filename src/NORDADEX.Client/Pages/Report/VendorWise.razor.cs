/*
 * Shows a vendor-wise account report and lets the user export it. On first load it fetches the
 * vendor list, then requests report rows with an empty filter. Choosing a vendor in the
 * autocomplete sets the shared accountReportRequest.VendorId and fetches again. Search runs
 * locally over the cached vendor list, while report generation posts to the server and opens the
 * returned file in a new browser tab through JavaScript.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Report;
public partial class VendorWise
{
    [Inject] IJSRuntime? JS { get; set; }
    private bool _loading { get; set; }
    private NORDADEX.Shared.Models.Vendor? selectedVendor { get; set; }
    [Inject] private HttpClientBase? httpContext { get; set; }
    [Inject] private ISnackbar? snackbar { get; set; }

    /// <summary>
    /// Shared filter: FilterData sends it as it is, and GenerateReport copies only its VendorId.
    /// </summary>
    AccountReportRequest accountReportRequest = new AccountReportRequest();
    List<VendorWiseDTO> _allData = new List<VendorWiseDTO>();
    List<NORDADEX.Shared.Models.Vendor> vendorList = new List<NORDADEX.Shared.Models.Vendor>();

    private bool isVisible;

    protected async override Task OnInitializedAsync()
    {
        vendorList = await httpContext.GetListItems<NORDADEX.Shared.Models.Vendor>("api/Vendor/GetListAsync");
        await FilterData();
        StateHasChanged();
    }

    private async void VendorHasChanged(NORDADEX.Shared.Models.Vendor vendor)
    {
        // A null vendor clears VendorId, so the next fetch is sent with no vendor filter.
        accountReportRequest.VendorId = vendor?.Id;
        selectedVendor = vendor;
        await FilterData();
        StateHasChanged();
    }


    private async Task<IEnumerable<NORDADEX.Shared.Models.Vendor>> VendorSearch(string value, CancellationToken token)
    {
        // Blank input returns the whole list sorted by Name; otherwise it keeps case-insensitive
        // substring matches on Name or PhoneNumber, so "55" matches any phone number containing
        // 55.
        return string.IsNullOrWhiteSpace(value)
           ? vendorList.OrderBy(x => x.Name).ToList()
               : vendorList.Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase) || x.PhoneNumber.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.Name).ToList();
    }

    private async Task FilterData()
    {
        //Search the records in database using API
        _loading = true;
        var list = await httpContext.PostItem(accountReportRequest, "api/AccountReports/GetAllVendorAsync");
        _allData = JsonConvert.DeserializeObject<List<VendorWiseDTO>>(list.ToString());
        _loading = false;
    }

    private async void GenerateReport()
    {
        var fileData = await httpContext.PostItem(new AccountReportRequest()
        {
            VendorId = accountReportRequest.VendorId,
            ReportType = "Vendor",

        }, "api/AccountReports/GetReport");

        var httpFileDTO = JsonConvert.DeserializeObject<HttpFileDTO>(fileData.ToString());
        isVisible = false;
        // Only an OK status opens the file, with its bytes Base64-encoded for the JavaScript call;
        // any other status shows the server's message as a warning.
        if (httpFileDTO?.StatusCode == System.Net.HttpStatusCode.OK)
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", httpFileDTO?.FileName, Convert.ToBase64String(httpFileDTO.FileData));
        else
            snackbar.Add(httpFileDTO.Message, Severity.Warning);
        StateHasChanged();
    }


}
