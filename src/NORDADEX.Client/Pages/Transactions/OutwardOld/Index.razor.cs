/*
 * Code-behind for an authorized page that lists outward transactions, filters them, and launches
 * the actions available on each row. OnInitializedAsync loads the settings, the WhatsApp template,
 * the customer and site dropdowns, and the outward list. A full copy of that list is kept in
 * outwardIndexResponsev2, while outwardIndexResponse holds the view that is displayed. Search,
 * SetData and Reset rebuild the displayed view from the full copy. On tab 3, a filtered set with
 * one customer and one site enables renewal, and the selected rows are stored in local storage.
 * Row actions navigate away, post dialog results and then reload, or fetch PDFs that are opened or
 * downloaded through JS interop.
 */
using Microsoft.AspNetCore.Authorization;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.ViewModels;
using NORDADEX.Client.Services;
using NORDADEX.Helper.Utilities;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System.Text.Json;

namespace NORDADEX.Client.Pages.Transactions.OutwardOld
{
    [Authorize]
    [Route("/transactions/outwardold/index")]
    public partial class Index
    {
        [Inject] IJSRuntime JS { get; set; }
        /// <summary>
        /// Grid quick filter. An empty or whitespace search shows every row; otherwise DraftCode
        /// must contain the search text, compared case-sensitively, so "OU12" does not match
        /// "ou12". A null DraftCode is treated as "" and so never matches a non-blank search.
        /// </summary>
        private Func<OutwardIndexDTO, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            if ((x.DraftCode ?? "").Contains(_searchString))
                return true;

            return false;
        };

        [Inject] ISettingsService _settingsService { get; set; }
        [Inject] ILocalStorage _localStorage { get; set; }
        [Inject] NavigationManager NavigationHelper { get; set; }
        [Inject] ISnackbar snackbar { get; set; }
        [Inject] HttpClientBase httpContext { get; set; }
        [Inject] IDialogService _dialogService { get; set; }
        /// <summary>
        /// Dropdown sources are loaded once in OnInitializedAsync and searched in memory by
        /// CustomerSearch and SiteLocationSearch.
        /// </summary>
        List<DropDownDTO> customerDetails = new List<DropDownDTO>();
        List<DropDownDTO> customerSites = new List<DropDownDTO>();
        CenteringInvoiceVM _centeringInvoiceVM = new CenteringInvoiceVM();
        List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>()
    {
    new BreadcrumbItem("Home", "#", false,icon:"<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
    new BreadcrumbItem("Outward", "#", false,icon:"<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M2,12c0,5.52,4.48,10,10,10s10-4.48,10-10c0-5.52-4.48-10-10-10C6.48,2,2,6.48,2,12z M12,11l4,0v2l-4,0l0,3l-4-4l4-4L12,11 z\"/></g>"),
    new BreadcrumbItem("Index", "#", false,icon:"<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M3,14h4v-4H3V14z M3,19h4v-4H3V19z M3,9h4V5H3V9z M8,14h13v-4H8V14z M8,19h13v-4H8V19z M8,5v4h13V5H8z\"/>"),
    };
        /// <summary>
        /// WhatsApp message template containing {customername}, {site}, {outwardcode}, {amount} and
        /// {paymentlink} placeholders, which Template fills in.
        /// </summary>
        private string tempalte="";
        /// <summary>
        /// Event log with the newest entry at index 0, written by RowClicked and
        /// SelectedItemsChanged.
        /// </summary>
        private List<string> _events = new();
        SettingsViewModel settingsViewModel = new SettingsViewModel();
        /// <summary>
        /// The active tab. Only tab 3 can enable renewal or write the renewal keys to local
        /// storage.
        /// </summary>
        private int tabindex = 0;
        private string _searchString;
        private bool _sortNameByLength;
        private bool isVisible;
        /// <summary>
        /// The tab index last sent to the list API. OnInitializedAsync reuses it, so a reload after
        /// a dialog fetches the same tab.
        /// </summary>
        private int filter;
        /// <summary>
        /// outwardIndexResponse is the displayed, possibly filtered view. outwardIndexResponsev2
        /// holds the full list from the last load, so repeated searches start from all rows instead
        /// of narrowing cumulatively.
        /// </summary>
        OutwardIndexResponse outwardIndexResponse = new OutwardIndexResponse();
        OutwardIndexResponse outwardIndexResponsev2 = new OutwardIndexResponse();
        public bool RenewalCheckBox;
        private void Search()
        {
            isVisible = true;
            RenewalCheckBox = false;
            var elements = outwardIndexResponsev2.Elements.ToList();

            // An id of 0 means no customer filter. Likewise a site id of 0 and a null material
            // mean no filter.
            if (_centeringInvoiceVM.CustomerId > 0)
                elements = elements.Where(x => x.CustomerId == _centeringInvoiceVM.CustomerId).ToList();

            if (_centeringInvoiceVM.CustomerSiteId > 0)
                elements = elements.Where(x => x.SiteLocationId == _centeringInvoiceVM.CustomerSiteId).ToList();

            if (_centeringInvoiceVM.TypeOfMaterial != null)
                elements = elements.Where(x => x.TypeOfMaterial == _centeringInvoiceVM.TypeOfMaterial).ToList();

            // Example: filtered rows with customers {5,5} and sites {9,9} enable the checkbox,
            // while sites {9,10} do not. An empty result has zero distinct customers, so the
            // checkbox stays off. Unlike SetData, this path does not check that any row matches
            // the material.
            if (tabindex == 3)
            {
                if (elements.Select(x => x.CustomerId).Distinct().Count() == 1)
                {
                    if (elements.Select(x => x.SiteLocationId).Distinct().Count() == 1)
                    {
                        RenewalCheckBox = true;
                    }
                }
            }
            // ToList produced new lists, so the full copy in outwardIndexResponsev2 is left
            // unchanged.
            outwardIndexResponse.Elements = elements;
            StateHasChanged();
            isVisible = false;
        }

        #region Auto Search
        /// <summary>
        /// Case-insensitive substring match on Text. A blank value returns a copy of all customers.
        /// The work is synchronous; the token is not used.
        /// </summary>
        private async Task<IEnumerable<DropDownDTO>> CustomerSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return customerDetails.Where(x => x.Text.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();

            return customerDetails.ToList();
        }
        private async Task<IEnumerable<DropDownDTO>> SiteLocationSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return customerSites.Where(x => x.Text.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();

            return customerSites.ToList();
        }
        /// <summary>
        /// Stores both the id and the selected item. The grid is not re-filtered until Search runs.
        /// </summary>
        private async Task SiteLocationHasChanged(DropDownDTO siteLocation)
        {
            _centeringInvoiceVM.CustomerSiteId = siteLocation.Value;
            _centeringInvoiceVM.SelectedCustomerSites = siteLocation;
        }
        #endregion
        /// <summary>
        /// Restores the full list and clears the customer and site filters. TypeOfMaterial is kept,
        /// so the next Search still filters by material.
        /// </summary>
        private void Reset()
        {
            isVisible = true;
            RenewalCheckBox = false;
            outwardIndexResponse.Elements = outwardIndexResponsev2.Elements;
            _centeringInvoiceVM.CustomerId = 0;
            _centeringInvoiceVM.CustomerSiteId = 0;
            StateHasChanged();
            isVisible = false;
        }

        /// <summary>
        /// Re-applies the filters to the list already displayed and navigates to the renewal route
        /// only on tab 3 when the rows share one customer and one site. Any exception is caught and
        /// ignored, leaving the page unchanged.
        /// </summary>
        public void Renewal()
        {
            try
            {
                var elements = outwardIndexResponse.Elements;

                if (_centeringInvoiceVM.CustomerId > 0)
                    elements = elements.Where(x => x.CustomerId == _centeringInvoiceVM.CustomerId).ToList();

                if (_centeringInvoiceVM.CustomerSiteId > 0)
                    elements = elements.Where(x => x.SiteLocationId == _centeringInvoiceVM.CustomerSiteId).ToList();

                if (_centeringInvoiceVM.TypeOfMaterial != null)
                    elements = elements.Where(x => x.TypeOfMaterial == _centeringInvoiceVM.TypeOfMaterial).ToList();

                if (tabindex == 3)
                {
                    if (elements.Select(x => x.CustomerId).Distinct().Count() == 1)
                    {
                        if (elements.Select(x => x.SiteLocationId).Distinct().Count() == 1)
                        {
                            // When TypeOfMaterial is null, the material filter above is skipped,
                            // and this check then needs a row whose material is also null.
                            if (elements.Any(x => x.TypeOfMaterial == _centeringInvoiceVM.TypeOfMaterial))
                                NavigationHelper.NavigateTo("/transactions/outward/addorupdaterenewal/renewal");
                        }
                    }
                }

            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// Only the filter id and the selected item change. customerSites is not reloaded for the
        /// new customer.
        /// </summary>
        private void CustomerHasChanged(DropDownDTO customerId)
        {
            isVisible = true;
            _centeringInvoiceVM.CustomerId = customerId.Value;
            _centeringInvoiceVM.SelectedCustomerDetails = customerId;
            isVisible = false;
            StateHasChanged();
        }
        private static string GenerateWhatsAppLink(string phonenumber, string filePath)
        {
            string baseWhatsAppUrl = "https://wa.me/";
            string phoneNumber = phonenumber;
            string encodedMessage = Uri.EscapeDataString($"Check out this PDF: {filePath}");
            return $"{baseWhatsAppUrl}{phoneNumber}?text={encodedMessage}";
        }
        /// <summary>
        /// Also called again after UpdateAdvance and UpdateDiscount post their results, so every
        /// dropdown and the list are refetched. The list is left unfiltered, even if filter values
        /// are still set.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            isVisible = true;
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            tempalte = await _settingsService.GetWhatsappsharingLink("OutwardWhatsApp");
            var _customerDetails = await httpContext.GetListItems<DropDownDTO>("api/DropDown/GetCustomerDD");
            customerDetails = _customerDetails;

            _customerDetails = await httpContext.GetListItems<DropDownDTO>("api/DropDown/GetSiteLocationDD".Replace("{customerId}", _centeringInvoiceVM.CustomerId.ToString()));
            customerSites = _customerDetails;

            outwardIndexResponse = await httpContext.GetItem<OutwardIndexResponse>("api/OutwardTransaction/GetListAsync/{type}/{filter}".Replace("{type}", "OU").Replace("{filter}", filter.ToString()));
            // The default string comparison orders codes by character rather than numeric value,
            // so "OU9" is placed above "OU10" in this descending sort.
            outwardIndexResponse.Elements = outwardIndexResponse.Elements.OrderByDescending(x => x.DraftCode).ToList();

            // Both responses now refer to the same list instance. Later filtering assigns new
            // lists rather than changing this one.
            outwardIndexResponsev2.Elements = outwardIndexResponse.Elements;
            isVisible = false;
            StateHasChanged();
        }

        private void CreateAsync()
        {
            NavigationHelper.NavigateTo("/transactions/outward/addorupdate");
        }
        public void UpdateInward(OutwardIndexDTO e)
        {
            NavigationHelper.NavigateTo("/transactions/inward/dashboardaddorupdate/" + e.OutwardId);
        }
        public void UpdateAsync(OutwardIndexDTO e)
        {
            NavigationHelper.NavigateTo("/transactions/outward/addorupdate/" + e.OutwardId);
        }
        public void DeleteAsync(OutwardIndexDTO e)
        {
            NavigationHelper.NavigateTo("/transactions/outward/addorupdate/delete/" + e.OutwardId);
        }
        public void Renewal(OutwardIndexDTO e)
        {
            NavigationHelper.NavigateTo("/transactions/inward/dashboardaddorupdate/renewal/" + e.OutwardId);
        }
        /// <summary>
        /// The Payment dialog receives an empty advance DTO and the clicked row. A null result,
        /// such as a cancel, changes nothing. Otherwise the result is posted and the page reloads,
        /// and that reload clears isVisible.
        /// </summary>
        private async Task UpdateAdvance(OutwardIndexDTO e)
        {
            var parameters = new DialogParameters();
            parameters.Add("customerAdvanceDto", new CustomerAdvanceDto());
            parameters.Add("outwardIndexDTO", e);

            var dialog = await _dialogService.Show<Advances.AddOrUpdate>("Payment", parameters).Result;
            if (dialog.Data != null)
            {
                isVisible = true;
                await httpContext.PostItem<CustomerAdvanceDto>(dialog.Data as CustomerAdvanceDto, "api/CustomerAdvance/AddAsync");
                snackbar.Add("Advance Added", Severity.Success);
                await OnInitializedAsync();
            }
        }
        /// <summary>
        /// Same flow as UpdateAdvance, but it opens the Discount dialog and posts the returned
        /// CustomerAdvanceDto to the discount endpoint.
        /// </summary>
        private async Task UpdateDiscount(OutwardIndexDTO e)
        {
            var parameters = new DialogParameters();
            parameters.Add("customerAdvanceDto", new CustomerAdvanceDto());
            parameters.Add("outwardIndexDTO", e);

            var dialog = await _dialogService.Show<Discounts.AddOrUpdate>("Discount", parameters).Result;
            if (dialog.Data != null)
            {
                isVisible = true;
                await httpContext.PostItem<CustomerAdvanceDto>(dialog.Data as CustomerAdvanceDto, "api/CustomerDiscounts/AddAsync");
                snackbar.Add("Discount Added", Severity.Success);
                await OnInitializedAsync();
            }
        }
        /// <summary>
        /// Declared async void, so callers cannot await it. Failures are caught and shown as a
        /// snackbar. Fetches the "DC" report for the outward id, opens it in a new tab as base64,
        /// and also downloads it. For example, draft D1, customer C and site S give D1-C-S.pdf.
        /// </summary>
        public async void ReportAsync(OutwardIndexDTO e)
        {
            isVisible = true;
            try
            {
                var _httpFileDTO = await httpContext.GetItem<HttpFileDTO>("api/OutwardTransaction/ReportAsync/{id}/type/{type}/reporttitle/{title}".Replace("{id}", e.OutwardId.ToString()).Replace("{type}", "OU").Replace("{title}", "DC"));
                await JS.InvokeVoidAsync("jsOpenIntoNewTab", _httpFileDTO.FileName, Convert.ToBase64String(_httpFileDTO.FileData));
                await JS.InvokeVoidAsync("jsDownloadFile", $"{e.DraftCode}-{e.CustomerName}-{e.SiteName}.pdf", _httpFileDTO.FileData);
            }
            catch (Exception)
            {
                snackbar.Add("Report could not be loaded", Severity.Error);
            }
            isVisible = false;
            StateHasChanged();
        }
        /// <summary>
        /// Fetches the report by CenteringInvoiceId rather than by OutwardId, and only downloads
        /// it; no new tab is opened.
        /// </summary>
        public async void ReportInvoiceAsync(OutwardIndexDTO e)
        {
            isVisible = true;
            try
            {
                var _httpFileDTO = await httpContext.GetItem<HttpFileDTO>("api/CentringInvoice/ReportAsync/{id}".Replace("{id}", e.CenteringInvoiceId.ToString()));
                await JS.InvokeVoidAsync("jsDownloadFile", $"{e.DraftCode}-{e.CustomerName}-{e.SiteName}.pdf", _httpFileDTO.FileData);
            }
            catch (Exception)
            {
                snackbar.Add("Report could not be loaded", Severity.Error);
            }
            isVisible = false;
            StateHasChanged();
        }
        /// <summary>
        /// The "#" format drops decimals and separators: 1234.4 becomes "1234", and 0 becomes an
        /// empty string. The payment link is a relative path ending in the encrypted invoice id.
        /// The finished text goes to GetLink, and the resulting URL is passed to the JS "open"
        /// function.
        /// </summary>
        public async Task Template(OutwardIndexDTO e)
        {
            var text = tempalte.Replace("{customername}", e.CustomerName).Replace("{site}",e.SiteName).Replace("{outwardcode}", e.DraftCode).Replace("{amount}",e.TotalAmount.ToString("#")).Replace("{paymentlink}", "transactions/I/viewpage/"+AesOperation.Encrypt(e.CenteringInvoiceId.ToString()));
            var sharingLink = _settingsService.GetLink(e.ContactNumber, text);
            await JS.InvokeVoidAsync("open", sharingLink);
        }

        /// <summary>
        /// Fetches the feet-based invoice by CenteringInvoiceId and opens it in a new tab. This
        /// method has no try/catch, so a failed fetch does not show a snackbar.
        /// </summary>
        public async void ReportFeetInvoiceAsync(OutwardIndexDTO e)
        {
            isVisible = true;
            var _httpFileDTO = await httpContext.GetItem<HttpFileDTO>("api/CentringInvoice/ReportFeetAsync/{id}".Replace("{id}", e.CenteringInvoiceId.ToString()));
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", _httpFileDTO.FileName, Convert.ToBase64String(_httpFileDTO.FileData));
            isVisible = false;
            StateHasChanged();
        }
        private void RowClicked(DataGridRowClickEventArgs<OutwardIndexDTO> args)
        {
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
        }

        /// <summary>
        /// On tab 3, the four Renewal* keys are saved only when customer, site and material are all
        /// set and at least one row is selected. Otherwise all four keys are removed, so stale
        /// selections do not survive. Declared async void, so the grid does not wait for the
        /// storage writes.
        /// </summary>
        private async void SelectedItemsChanged(HashSet<OutwardIndexDTO> items)
        {
            if (tabindex == 3)
            {
                if (_centeringInvoiceVM.CustomerId > 0  && _centeringInvoiceVM.CustomerSiteId > 0 && _centeringInvoiceVM.TypeOfMaterial != null && items.Any())
                {
                    await _localStorage.SaveStringAsync("RenewalTypeOfMaterial", _centeringInvoiceVM.TypeOfMaterial);
                    await _localStorage.SaveStringAsync("RenewalCustomerId", _centeringInvoiceVM.CustomerId.ToString());
                    await _localStorage.SaveStringAsync("RenewalSiteLocationId", _centeringInvoiceVM.CustomerSiteId.ToString());
                    // Outward ids are stored as a string array in selection order, which a HashSet
                    // does not guarantee.
                    await _localStorage.SaveStringArrayAsync("RenewalOutwardIds", items.Select(x=>x.OutwardId.ToString()).ToArray());
                }
                else
                {
                    await _localStorage.RemoveAsync("RenewalTypeOfMaterial");
                    await _localStorage.RemoveAsync("RenewalCustomerId");
                    await _localStorage.RemoveAsync("RenewalSiteLocationId");
                    await _localStorage.RemoveAsync("RenewalOutwardIds");
                }
            }

            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {JsonSerializer.Serialize(items)}");
        }

        /// <summary>
        /// Switches tab. It reloads the list for that tab from the server, refreshes the full copy,
        /// and then re-applies the current filters. On tab 3 the checkbox also requires at least
        /// one row matching the material, as Renewal does.
        /// </summary>
        public async Task SetData(int index)
        {
            tabindex = index;
            RenewalCheckBox = false;

            isVisible = true;
            // Stored so that a later OnInitializedAsync reload requests this same tab.
            filter = index;
            outwardIndexResponse = await httpContext.GetItem<OutwardIndexResponse>("api/OutwardTransaction/GetListAsync/{type}/{filter}".Replace("{type}", "OU").Replace("{filter}", index.ToString()));
            outwardIndexResponse.Elements = outwardIndexResponse.Elements.OrderByDescending(x => x.DraftCode).ToList();

            outwardIndexResponsev2.Elements = outwardIndexResponse.Elements;

            var elements=outwardIndexResponsev2.Elements.ToList();

            if (_centeringInvoiceVM.CustomerId > 0)
                elements = elements.Where(x => x.CustomerId == _centeringInvoiceVM.CustomerId).ToList();

            if (_centeringInvoiceVM.CustomerSiteId > 0)
                elements = elements.Where(x => x.SiteLocationId == _centeringInvoiceVM.CustomerSiteId).ToList();

            if (_centeringInvoiceVM.TypeOfMaterial != null)
                elements = elements.Where(x => x.TypeOfMaterial == _centeringInvoiceVM.TypeOfMaterial).ToList();

            if (index == 3)
            {
                if (elements.Select(x => x.CustomerId).Distinct().Count() == 1)
                {
                    if (elements.Select(x => x.SiteLocationId).Distinct().Count() == 1)
                    {
                        if (elements.Any(x => x.TypeOfMaterial == _centeringInvoiceVM.TypeOfMaterial))
                        {
                            RenewalCheckBox = true;
                        }
                    }
                }
            }

            outwardIndexResponse.Elements = elements;
            isVisible = false;
            StateHasChanged();

        }
    }
}
