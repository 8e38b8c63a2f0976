/*
 * Builds the monthly invoice list page in code instead of markup. On load it fetches permissions,
 * the customer and site dropdown lists and all monthly invoices; it keeps the full result in data2
 * and shows a possibly filtered list in data. Search and Reset build data from data2 and recompute
 * the totals. Generate, payment, discount and delete post to the server and then rerun
 * OnInitializedAsync as a full reload. All filter fields write into one shared
 * _centeringInvoiceVM, which is also the request body for generating and for the combined PDF.
 * BuildRenderTree draws breadcrumbs, filters, toolbar, grid, totals and a busy overlay.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Text.Json;
using NORDADEX.Client.Services;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using NORDADEX.Shared.ViewModels;

namespace NORDADEX.Client.Pages.Transactions.MonthlyInvoice
{
    /// <summary>
    /// Serves the page at this path; its markup comes entirely from the BuildRenderTree override
    /// further down.
    /// </summary>
    [Route("/transactions/invoicemonthly/index")]
    public class Index : ComponentBase
    {

        #region Inject
        /// <summary>
        /// Used by ReportAsync and MultiReportAsync to call the browser functions jsDownloadFile
        /// and jsOpenIntoNewTab.
        /// </summary>
        [Inject]
        private IJSRuntime JS { get; set; }

        /// <summary>
        /// Opens the pending-list, payment and discount dialogs and the delete confirmation box.
        /// </summary>
        [Inject] private IDialogService? _dialogService { get; set; }
        /// <summary>
        /// Used by InvoiceView to store the serialized view model under the key "filterData" before
        /// it navigates away.
        /// </summary>
        [Inject] private ILocalStorage localstorage { get; set; } = default!;
        /// <summary>
        /// Wrapper for every server call on this page: permission load, list GETs, posts and the
        /// delete.
        /// </summary>
        [Inject] private HttpClientBase httpContext { get; set; } = default!;
        [Inject] private NavigationManager NavigationHelper { get; set; } = default!;

        #endregion

        #region Local Variables
        /// <summary>
        /// Log of grid row clicks and selection changes; new entries are inserted at index 0, so
        /// the newest comes first.
        /// </summary>
        private List<string> _events = new();
         
        /// <summary>
        /// Breadcrumb trail; every entry is enabled and links to "#".
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new()
{
                                new("Home", href: "#", disabled:false,icon: Icons.Material.Filled.Home),
                                new("Invoices", href: "#", disabled:false, icon: Icons.Material.Filled.Home),
                                new("Monthly Invoices", href: "#", disabled:false, icon: MoneyIcon),
                            };

        /// <summary>
        /// Rows the grid displays. Search replaces it with a filtered list, Reset points it back at
        /// data2, and each reload replaces it.
        /// </summary>
        private List<CenteringInvoiceDetails> data = new();
        /// <summary>
        /// Full invoice list from the last load. After OnInitializedAsync, data and data2 refer to
        /// the same list. Search builds a new list for data, so data2 keeps every row. The Actions
        /// column also reads data2 to find the latest invoice for each customer and site.
        /// </summary>
        private List<CenteringInvoiceDetails> data2 = new();

        /// <summary>
        /// Customer and site options for the two autocompletes, loaded on each reload.
        /// NotGeneratorList matches its dialog result against them by Value.
        /// </summary>
        private List<DropDownDTO> customerDetails = new();
        private List<DropDownDTO> customerSites = new();
        /// <summary>
        /// Shared filter and request state: customer and site ids, selected dropdown items, date
        /// range and the computed totals. It is posted whole to the generate and multi-report
        /// endpoints.
        /// </summary>
        private CenteringInvoiceVM _centeringInvoiceVM = new();
        [Inject] private ISnackbar? snackbar { get; set; }
        private bool _autoClose;

        /// <summary>
        /// Loaded in OnInitializedAsync. Its MonthlyInvoiceGenerator and MonthlyInvoicePendingList
        /// flags decide whether RenderToolbar draws the generate and pending-list buttons.
        /// </summary>
        public RolePermission rolePermission = new();
        #endregion

        #region Functions

        /// <summary>
        /// Drives the overlay spinner. Async void handlers reach this component as Action
        /// callbacks, and the component re-renders as soon as their first await yields, so the
        /// overlay shows during the awaited call. Each handler then clears the flag and calls
        /// StateHasChanged itself, because no render follows automatically at that point.
        /// </summary>
        private bool isVisible = false;
        /// <summary>
        /// Receives the FromDate picker's text. Text that matches none of Constants.DateFormats
        /// under the invariant culture is ignored, and FromDate keeps its value.
        /// </summary>
        public void FromDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime requiredDate))
            {
                _centeringInvoiceVM.FromDate = requiredDate;

                // When the new start is on or after ToDate, ToDate moves to the day before the
                // same day of next month. For example, a start on the 15th gives the 14th of the
                // following month, and a start on the 1st gives the last day of that month.
                // AddMonths clamps the day, so a start on the 31st followed by a 30-day month
                // yields the 30th, then the 29th after AddDays(-1).
                if (_centeringInvoiceVM.FromDate >= _centeringInvoiceVM.ToDate)
                {
                    //FromDate < ToDate
                    _centeringInvoiceVM.ToDate = requiredDate.AddMonths(1).AddDays(-1);
                }
            }
        }
        /// <summary>
        /// Receives the ToDate picker's text and parses it with the same formats; unparseable text
        /// is ignored.
        /// </summary>
        public void ToDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime requiredDate))
            {
                // An end before FromDate is refused with an error snackbar, and ToDate keeps its
                // previous value. An end equal to FromDate passes this check and is stored.
                if (_centeringInvoiceVM.FromDate > requiredDate)
                {
                    snackbar.Add("FromDate and ToDate Range wrong.!", Severity.Error);
                    return;
                }

                _centeringInvoiceVM.ToDate = requiredDate;
            }
        }
        /// <summary>
        /// Runs on first load and is called again by GenerateInvoice, DeleteAsync, PaymentClick and
        /// DiscountClick as a full reload. Each run resets the range to the current calendar month
        /// and sets IsMonthlyBill, but leaves CustomerId, CustomerSiteId and the selected dropdown
        /// items untouched.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            rolePermission = await httpContext.LoadPermissionData();
            isVisible = true;
            // First day of the current month. Adding a month and subtracting a day then gives the
            // month's last day, so the 1st of a 30-day month yields the 30th.
            _centeringInvoiceVM.FromDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            _centeringInvoiceVM.ToDate = _centeringInvoiceVM.FromDate.AddMonths(1).AddDays(-1);
            _centeringInvoiceVM.IsMonthlyBill = true;
             
            // The customer list is fetched before the invoice list, so the autocompletes have
            // options by the time the grid fills.
            customerDetails = await httpContext.GetListItems<DropDownDTO>("api/DropDown/GetCustomerDD");
            
            customerSites = await httpContext.GetListItems<DropDownDTO>(apiEndpoint: "api/DropDown/GetSiteLocationDD".Replace("{customerId}", Convert.ToString(_centeringInvoiceVM.CustomerId)));

            // Requests all monthly invoices with no range, customer or site in the URL. The date
            // range only narrows the rows when Search runs in memory.
            data = await httpContext.GetListItems<CenteringInvoiceDetails>(apiEndpoint: "api/CentringInvoice/GetMonthlyListAsync");
            data2 = data;
            isVisible = false;

            // Totals over the whole list. Amount is the base total plus freight, cleaning,
            // loading, unloading and repairing charges; tax is summed separately; payment is
            // advance plus discount; balance is amount plus tax minus payment. For example, amount
            // 1000, tax 180, advance 300 and discount 50 give payment 350 and balance 830.
            _centeringInvoiceVM.TotalAmount = data2.Sum(x => x.TotalAmount + x.TotalFreightCharges + x.TotalCleaningCharges + x.TotalLoadingCharges + x.TotalUnloadingCharges + x.TotalRepairingCharges);
            _centeringInvoiceVM.TaxAmount = data2.Sum(x => x.TaxAmount);
            _centeringInvoiceVM.TotalPayment = data2.Sum(x => x.TotalAdvance + x.TotalDiscount); 
            _centeringInvoiceVM.TotalBalance = _centeringInvoiceVM.TotalAmount + _centeringInvoiceVM.TaxAmount- _centeringInvoiceVM.TotalPayment;

            // Needed because this method is also awaited from click handlers, where no automatic
            // render follows the reload.
            StateHasChanged();
        }
        /// <summary>
        /// Filters in memory from data2 without calling the server, so changes made elsewhere
        /// appear only after a reload.
        /// </summary>
        private void Search()
        {
            isVisible = true;
             
            // Keeps only invoices whose whole period lies inside the chosen range. An invoice
            // running from the 1st to the 31st is dropped when the range ends on the 30th, and so
            // is one that starts before FromDate.
            var filterData = data2.Where(x => x.FromDate >= _centeringInvoiceVM.FromDate && x.ToDate <= _centeringInvoiceVM.ToDate).ToList();

            // The customer and site filters apply only when an id above zero is set, so an unset
            // id matches every customer or site.
            if (_centeringInvoiceVM.CustomerId > 0)
            {
                filterData = filterData.Where(x => x.CustomerId == _centeringInvoiceVM.CustomerId).ToList();
            }
            if (_centeringInvoiceVM.CustomerSiteId > 0)
            {
                filterData = filterData.Where(x => x.SiteLocationId == _centeringInvoiceVM.CustomerSiteId).ToList();
            }

            data = filterData;

            // Same formula as in OnInitializedAsync, but applied to the filtered rows, so the
            // totals always match what the grid shows.
            _centeringInvoiceVM.TotalAmount = data.Sum(x => x.TotalAmount + x.TotalFreightCharges + x.TotalCleaningCharges + x.TotalLoadingCharges + x.TotalUnloadingCharges + x.TotalRepairingCharges);
            _centeringInvoiceVM.TaxAmount = data.Sum(x => x.TaxAmount);
            _centeringInvoiceVM.TotalPayment = data.Sum(x => x.TotalAdvance + x.TotalDiscount);
            _centeringInvoiceVM.TotalBalance = _centeringInvoiceVM.TotalAmount + _centeringInvoiceVM.TaxAmount - _centeringInvoiceVM.TotalPayment;

            isVisible = false;
            StateHasChanged();
        }
        /// <summary>
        /// Undoes Search by pointing data back at data2, with no refetch. It recomputes the totals
        /// over all rows but leaves the filter fields and the selected customer and site as they
        /// are.
        /// </summary>
        private void Reset()
        {
            isVisible = true;

            data = data2;

            _centeringInvoiceVM.TotalAmount = data.Sum(x => x.TotalAmount + x.TotalFreightCharges + x.TotalCleaningCharges + x.TotalLoadingCharges + x.TotalUnloadingCharges + x.TotalRepairingCharges);
            _centeringInvoiceVM.TaxAmount = data.Sum(x => x.TaxAmount);
            _centeringInvoiceVM.TotalPayment = data.Sum(x => x.TotalAdvance + x.TotalDiscount);
            _centeringInvoiceVM.TotalBalance = _centeringInvoiceVM.TotalAmount + _centeringInvoiceVM.TaxAmount - _centeringInvoiceVM.TotalPayment;

            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Requires both a customer and a site id above zero, and otherwise shows an error. It
        /// posts the whole view model, including its date range, and the reload that follows moves
        /// the range back to the current month.
        /// </summary>
        private async void GenerateInvoice()
        {
            isVisible = true;

            if (_centeringInvoiceVM.CustomerId > 0 && _centeringInvoiceVM.CustomerSiteId > 0)
            {
                await httpContext.PostItem(_centeringInvoiceVM, apiEndpoint: "api/CentringInvoice/AddAsync");
                await OnInitializedAsync();
            }
            else { snackbar.Add("Customer and Site Location Mandatory", Severity.Error); }

            isVisible = false;

        }

        /// <summary>
        /// Fetches the pending periods with the isTaxPayer path segment set to false and shows them
        /// in a dialog.
        /// </summary>
        private async void NotGeneratorList()
        {
            isVisible = true;
            var upcomingList = await httpContext.GetListItems<PendingDateRangeDTO>(apiEndpoint: "api/OutwardTransaction/GetMonthlyBillNotGeneratorListsAsync/{isTaxPayer}".Replace("{isTaxPayer}", "false"));
            isVisible = false;

            var parameters = new DialogParameters();
            parameters.Add("list", upcomingList);
            var options = new DialogOptions { FullScreen = false, MaxWidth = MaxWidth.Medium, CloseButton = true, CloseOnEscapeKey = true };
            var dialog = _dialogService.Show<MonthlyInvoiceNotGeneratorList>("Monthly invoice not generator upcoming or missing list", parameters, options);
            var result = await dialog.Result;

            // A non-null result is the chosen pending period. Its customer, site and dates fill
            // the view model, and the matching dropdown entries are found by Value so the
            // autocompletes display them. The DTO fields are read through .Value, so each one must
            // be set. If no entry matches, FirstOrDefault gives null and that autocomplete stays
            // blank.
            if (result.Data != null)
            {
                var dataDTO = result.Data as PendingDateRangeDTO;

                _centeringInvoiceVM.CustomerId = dataDTO!.CustomerId.Value;
                _centeringInvoiceVM.CustomerSiteId = dataDTO!.SiteLocationId.Value;
                _centeringInvoiceVM.FromDate = dataDTO!.StartDate.Value;
                _centeringInvoiceVM.ToDate = dataDTO!.EndDate.Value;
                _centeringInvoiceVM.SelectedCustomerDetails = customerDetails.FirstOrDefault(x => x.Value == dataDTO.CustomerId.Value);
                _centeringInvoiceVM.SelectedCustomerSites = customerSites.FirstOrDefault(x => x.Value == dataDTO.SiteLocationId.Value);

                StateHasChanged();
            }

            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// The serialized view model is written and awaited before NavigateTo, so the stored entry
        /// exists before the page changes.
        /// </summary>
        private async void InvoiceView()
        {
            isVisible = true;
            await localstorage.SaveStringAsync("filterData", JsonConvert.SerializeObject(_centeringInvoiceVM));
            NavigationHelper.NavigateTo("/transactions/monthlyinvoice/details");
            isVisible = false;
            StateHasChanged();
        }
        private async void OnValidSubmit(EditContext context)
        {
            isVisible = true;
            StateHasChanged();
            isVisible = false;
        }
        /// <summary>
        /// Stores the chosen customer's id and the item itself. Only the customer changes; the site
        /// selection and the site list stay as they were.
        /// </summary>
        private void CustomerHasChanged(DropDownDTO customerId)
        {
            isVisible = true;
            _centeringInvoiceVM.CustomerId = customerId.Value;
            _centeringInvoiceVM.SelectedCustomerDetails = customerId;
            isVisible = false;
            StateHasChanged();
        }
        private string? _searchString;
        private bool _sortNameByLength;
        private DateTime? _monthDay;
        #endregion

        #region Filters
        /// <summary>
        /// Returns a new predicate on each access, and it reads _searchString when it runs. A blank
        /// search passes every row. Otherwise the row Id is padded to at least five digits after a
        /// leading space and tested as a substring. For example, Id 42 becomes " 00042", which
        /// matches "0004", " 000" and "42"; Id 123456 becomes " 123456" without padding.
        /// </summary>
        private Func<CenteringInvoiceDetails, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;
            if (($" {string.Format("{0:00000}", x.Id)}").Contains(_searchString))
                return true;
            return false;
        };
        /// <summary>
        /// Opens the details page for one invoice, with its Id in the route.
        /// </summary>
        public async void UpdateAsync(CenteringInvoiceDetails e)
        {
            isVisible = true;
            NavigationHelper.NavigateTo($"/transactions/monthlyinvoice/details/{e.Id}");
            isVisible = false;
            StateHasChanged();
        }
        /// <summary>
        /// Fetches one invoice's PDF and passes its bytes to jsDownloadFile as
        /// DraftCode-CustomerName-SiteName.pdf. Any exception from the fetch, the name building
        /// (such as a missing customer or site object) or the JS call ends in an error snackbar
        /// instead.
        /// </summary>
        public async void ReportAsync(CenteringInvoiceDetails e)
        {
            isVisible = true;
            var getPDFUrl = $"api/CentringInvoice/MonthlyReportAsync/{e.Id}";
            try
            {
                NORDADEX.Shared.DTO.HttpFileDTO result = await httpContext.GetItem<NORDADEX.Shared.DTO.HttpFileDTO>(apiEndpoint: getPDFUrl);
                await JS.InvokeVoidAsync(identifier: "jsDownloadFile", $"{e.DraftCode}-{e.CustomerDetail.CustomerName}-{e.SiteLocations.SiteName}.pdf", result.FileData);
            }
            catch (Exception)
            {
                snackbar.Add("Report could not be loaded", Severity.Error);
            }
            isVisible = false;
            StateHasChanged();

        }
        /// <summary>
        /// Posts the current view model and receives a plain object, which is turned into its
        /// string form and then deserialized as HttpFileDTO. A null response leaves the empty DTO
        /// created above.
        /// </summary>
        public async void MultiReportAsync()
        {
            var getFileInfo = new HttpFileDTO();
            isVisible = true;
            var getPDFUrl = "api/CentringInvoice/GetMonthlyMultipleInvoicePDFReport";
            object result = await httpContext.PostItem(_centeringInvoiceVM, apiEndpoint: getPDFUrl);
            if (result != null)
                getFileInfo = JsonConvert.DeserializeObject<HttpFileDTO>(result.ToString());

            // A tab opens only when file bytes came back; they are base64-encoded for
            // jsOpenIntoNewTab along with the file name.
            if (getFileInfo?.FileData != null)
            {
                await JS.InvokeVoidAsync(identifier: "jsOpenIntoNewTab", getFileInfo.FileName, Convert.ToBase64String(getFileInfo.FileData));
            }

            isVisible = false;
            StateHasChanged();
        }
        /// <summary>
        /// ShowMessageBox yields true for the yes button and null when the box is cancelled or
        /// closed, so only an explicit confirmation deletes. The delete is followed by a full
        /// reload. The grid disables this button for locked rows.
        /// </summary>
        public async void DeleteAsync(CenteringInvoiceDetails e)
        {
            bool? result = await _dialogService.ShowMessageBox(title: "Delete Confirmation", "Deleting can not be undone!", yesText: "Delete!", cancelText: "Cancel");
            if (result == true)
            {
                isVisible = true;
                string deleteUrl = $"api/CentringInvoice/DeleteAsync/{e.Id}";
                await httpContext.DeleteItem(apiEndpoint: deleteUrl);
                await OnInitializedAsync();
                isVisible = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Opens AddPayment with the row. A non-null result is cast to VoucherDTO and posted to the
        /// voucher endpoint, then the page reloads so balances and locks refresh.
        /// </summary>
        public async void PaymentClick(CenteringInvoiceDetails e)
        {
            isVisible = true;
            var parameters = new DialogParameters();
            parameters.Add("CenteringInvoiceDetails", e);
            var dialog = _dialogService.Show<AddPayment>("Add Payment", parameters);
            var result = await dialog.Result;
            if (result.Data != null)
            {
                var voucher = result.Data as VoucherDTO;
                await httpContext.PostItem(item: voucher, apiEndpoint: "api/Vouchers/AddAsync");
                snackbar.Add("Payment Created Successfully", Severity.Success);
                await OnInitializedAsync();
            }
            isVisible = false;
            StateHasChanged();
        }
        /// <summary>
        /// Same flow as PaymentClick, using the AddDiscount dialog and a different success message;
        /// both post to the same voucher endpoint.
        /// </summary>
        public async void DiscountClick(CenteringInvoiceDetails e)
        {

            isVisible = true;
            var parameters = new DialogParameters();
            parameters.Add("CenteringInvoiceDetails", e);
            var dialog = _dialogService.Show<AddDiscount>("Add Discount", parameters);
            var result = await dialog.Result;
            if (result.Data != null)
            {
                var voucher = result.Data as VoucherDTO;
                await httpContext.PostItem(item: voucher, apiEndpoint: "api/Vouchers/AddAsync");
                snackbar.Add("Discount Created Successfully", Severity.Success);
                await OnInitializedAsync();
             }
            isVisible = false;
            StateHasChanged();

        }

        #endregion

        /// <summary>
        /// Records the row index and the row serialized as JSON.
        /// </summary>
        private void RowClicked(DataGridRowClickEventArgs<CenteringInvoiceDetails> args)
        {
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }

        /// <summary>
        /// Records the whole selected set serialized as JSON each time the selection changes.
        /// </summary>
        private void SelectedItemsChanged(HashSet<CenteringInvoiceDetails> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
        }


        /// <summary>
        /// Completes synchronously over the loaded list. It matches the typed text as a
        /// case-insensitive substring of Text, and blank input returns every customer. The result
        /// is always a new list.
        /// </summary>
        private async Task<IEnumerable<DropDownDTO>> CustomerSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))

                return customerDetails.Where(x => x.Text.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            else
                return customerDetails.ToList();
        }

        /// <summary>
        /// Same matching as CustomerSearch, applied to the site list.
        /// </summary>
        private async Task<IEnumerable<DropDownDTO>> SiteLocationSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))

                return customerSites.Where(x => x.Text.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            else
                return customerSites.ToList();
        }


        /// <summary>
        /// No StateHasChanged call is needed here, because an EventCallback created with this
        /// component as receiver re-renders it once the returned task completes.
        /// </summary>
        private async Task SiteLocationHasChanged(DropDownDTO siteLocation)
        {
            _centeringInvoiceVM.CustomerSiteId = siteLocation.Value;
            _centeringInvoiceVM.SelectedCustomerSites = siteLocation;
        }

        #region Layout
        /// <summary>
        /// CSS utility class strings for the grid rows and items; the two differ only in gap size.
        /// </summary>
        private const string RowClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1";
        private const string ItemClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-1 px-2 pb-2 pt-1";

        /// <summary>
        /// Inner SVG markup strings passed as icon values to the buttons, the menu, the date
        /// pickers and the breadcrumb.
        /// </summary>
        private const string MoneyIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 8h2v8H5zm7 0H9c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4zm7-6h-3c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4z\"/><path d=\"M4 6h16v12H4z\" fill=\"none\"/><path d=\"M2 4v16h20V4H2zm2 14V6h16v12H4z\"/>";
        private const string CalendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";
        private const string SearchIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
        private const string CancelIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm3.59-13L12 10.59 8.41 7 7 8.41 10.59 12 7 15.59 8.41 17 12 13.41 15.59 17 17 15.59 13.41 12 17 8.41z\"/>";
        private const string PreviewIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M19,3H5C3.89,3,3,3.9,3,5v14c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.11,3,19,3z M19,19H5V7h14V19z M13.5,13 c0,0.83-0.67,1.5-1.5,1.5s-1.5-0.67-1.5-1.5c0-0.83,0.67-1.5,1.5-1.5S13.5,12.17,13.5,13z M12,9c-2.73,0-5.06,1.66-6,4 c0.94,2.34,3.27,4,6,4s5.06-1.66,6-4C17.06,10.66,14.73,9,12,9z M12,15.5c-1.38,0-2.5-1.12-2.5-2.5c0-1.38,1.12-2.5,2.5-2.5 c1.38,0,2.5,1.12,2.5,2.5C14.5,14.38,13.38,15.5,12,15.5z\"/></g>";
        private const string PrintIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>";
        private const string GenerateIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8l-4 4h3c0 3.31-2.69 6-6 6-1.01 0-1.97-.25-2.8-.7l-1.46 1.46C8.97 19.54 10.43 20 12 20c4.42 0 8-3.58 8-8h3l-4-4zM6 12c0-3.31 2.69-6 6-6 1.01 0 1.97.25 2.8.7l1.46-1.46C15.03 4.46 13.57 4 12 4c-4.42 0-8 3.58-8 8H1l4 4 4-4H6z\"/>";
        private const string PendingListIcon = "<g fill-rule=\"evenodd\"><path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 3v8h8V3H3zm6 6H5V5h4v4zm-6 4v8h8v-8H3zm6 6H5v-4h4v4zm4-16v8h8V3h-8zm6 6h-4V5h4v4zm-6 4v8h8v-8h-8zm6 6h-4v-4h4v4z\"/></g>";
        private const string DetailsIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,2H4C2.9,2,2,2.9,2,4v18l4-4h14c1.1,0,2-0.9,2-2V4C22,2.9,21.1,2,20,2z M13.57,11.57L12,15l-1.57-3.43L7,10l3.43-1.57 L12,5l1.57,3.43L17,10L13.57,11.57z\"/></g>";
        private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";
        private const string MoreIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 8c1.1 0 2-.9 2-2s-.9-2-2-2-2 .9-2 2 .9 2 2 2zm0 2c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2zm0 6c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2z\"/>";

        /// <summary>
        /// Sequence numbers are fixed literals tied to each source position, so Blazor's diff can
        /// match frames between renders. The calls inside the grid run in display order, with the
        /// overlay added last.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBreadcrumbs>(0);
            builder.AddAttribute(1, "Items", _breadcrumbItems);
            builder.CloseComponent();

            builder.OpenComponent<MudPaper>(2);
            builder.AddAttribute(3, "Class", RowClass);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudGrid>(5);
                paper.AddAttribute(6, "Class", RowClass);
                paper.AddAttribute(7, "ChildContent", (RenderFragment)(grid =>
                {
                    RenderFilters(grid);
                    RenderToolbar(grid);
                    RenderInvoiceGrid(grid);
                    RenderTotals(grid);
                    RenderOverlay(grid);
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Both autocompletes take their displayed value from the Selected* items and report
        /// changes through the change handlers. They search the local lists and show each entry's
        /// Text; MaxItems null removes any cap on listed options.
        /// </summary>
        private void RenderFilters(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(10);
            builder.AddAttribute(11, "xs", 12);
            builder.AddAttribute(12, "sm", 12);
            builder.AddAttribute(13, "md", 12);
            builder.AddAttribute(14, "Class", ItemClass);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudAutocomplete<DropDownDTO>>(16);
                item.AddAttribute(17, "MaxItems", (int?)null);
                item.AddAttribute(18, "Variant", Variant.Outlined);
                item.AddAttribute(19, "Adornment", Adornment.End);
                item.AddAttribute(20, "AnchorOrigin", Origin.BottomCenter);
                item.AddAttribute(21, "Margin", Margin.Dense);
                item.AddAttribute(22, "Label", "Customers(s)");
                item.AddAttribute(23, "Value", _centeringInvoiceVM.SelectedCustomerDetails);
                item.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<DropDownDTO>(this, CustomerHasChanged));
                item.AddAttribute(25, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<DropDownDTO>>>(CustomerSearch));
                item.AddAttribute(26, "ToStringFunc", new Func<DropDownDTO, string>(e => e.Text));
                item.AddAttribute(27, "Strict", false);
                item.CloseComponent();

                item.OpenComponent<MudAutocomplete<DropDownDTO>>(28);
                item.AddAttribute(29, "MaxItems", (int?)null);
                item.AddAttribute(30, "Variant", Variant.Outlined);
                item.AddAttribute(31, "Adornment", Adornment.End);
                item.AddAttribute(32, "AnchorOrigin", Origin.BottomCenter);
                item.AddAttribute(33, "Margin", Margin.Dense);
                item.AddAttribute(34, "Label", "Site(s)");
                item.AddAttribute(35, "Value", _centeringInvoiceVM.SelectedCustomerSites);
                item.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<DropDownDTO>(this, SiteLocationHasChanged));
                item.AddAttribute(37, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<DropDownDTO>>>(SiteLocationSearch));
                item.AddAttribute(38, "ToStringFunc", new Func<DropDownDTO, string>(e => e.Text));
                item.AddAttribute(39, "Strict", false);
                item.CloseComponent();

                // Both pickers are editable and report changes as text, so typed and picked dates
                // alike pass through FromDateChanged or ToDateChanged. The ToDate picker's MinDate
                // is the current FromDate.
                item.OpenComponent<MudDatePicker>(40);
                item.AddAttribute(41, "PickerVariant", PickerVariant.Dialog);
                item.AddAttribute(42, "Margin", Margin.Dense);
                item.AddAttribute(43, "Variant", Variant.Outlined);
                item.AddAttribute(44, "Adornment", Adornment.End);
                item.AddAttribute(45, "AdornmentIcon", CalendarIcon);
                item.AddAttribute(46, "Label", "FromDate");
                item.AddAttribute(47, "Editable", true);
                item.AddAttribute(48, "DateFormat", "dd/MM/yyyy");
                item.AddAttribute(49, "Date", (DateTime?)_centeringInvoiceVM.FromDate);
                item.AddAttribute(50, "TextChanged", EventCallback.Factory.Create<string>(this, FromDateChanged));
                item.AddAttribute(51, "Color", Color.Warning);
                item.CloseComponent();

                item.OpenComponent<MudDatePicker>(52);
                item.AddAttribute(53, "PickerVariant", PickerVariant.Dialog);
                item.AddAttribute(54, "Margin", Margin.Dense);
                item.AddAttribute(55, "Variant", Variant.Outlined);
                item.AddAttribute(56, "Adornment", Adornment.End);
                item.AddAttribute(57, "AdornmentIcon", CalendarIcon);
                item.AddAttribute(58, "Label", "ToDate");
                item.AddAttribute(59, "Editable", true);
                item.AddAttribute(60, "DateFormat", "dd/MM/yyyy");
                item.AddAttribute(61, "Date", (DateTime?)_centeringInvoiceVM.ToDate);
                item.AddAttribute(62, "TextChanged", EventCallback.Factory.Create<string>(this, ToDateChanged));
                item.AddAttribute(63, "MinDate", (DateTime?)_centeringInvoiceVM.FromDate);
                item.AddAttribute(64, "Color", Color.Warning);
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Search, Reset, the details preview and the combined print are always drawn. Generate and
        /// the pending list appear only when the matching permission flag is true.
        /// </summary>
        private void RenderToolbar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(70);
            builder.AddAttribute(71, "xs", 12);
            builder.AddAttribute(72, "sm", 12);
            builder.AddAttribute(73, "md", 12);
            builder.AddAttribute(74, "Class", ItemClass);
            builder.AddAttribute(75, "ChildContent", (RenderFragment)(item =>
            {
                AddIconButton(item, SearchIcon, Color.Secondary, Search);
                AddIconButton(item, CancelIcon, Color.Error, Reset);
                AddIconButton(item, PreviewIcon, Color.Primary, InvoiceView);
                AddIconButton(item, PrintIcon, Color.Success, MultiReportAsync);
                if (rolePermission.MonthlyInvoiceGenerator)
                {
                    AddIconButton(item, GenerateIcon, Color.Primary, GenerateInvoice);
                }
                if (rolePermission.MonthlyInvoicePendingList)
                {
                    AddIconButton(item, PendingListIcon, Color.Surface, NotGeneratorList);
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps the Action in an EventCallback whose receiver is this component, so each click is
        /// followed by a render. Disabled defaults to false; only the row delete button passes a
        /// value.
        /// </summary>
        private void AddIconButton(RenderTreeBuilder builder, string icon, Color color, Action onClick, bool disabled = false)
        {
            builder.OpenComponent<MudIconButton>(80);
            builder.AddAttribute(81, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(82, "Icon", icon);
            builder.AddAttribute(83, "Size", Size.Small);
            builder.AddAttribute(84, "Variant", Variant.Filled);
            builder.AddAttribute(85, "Color", color);
            builder.AddAttribute(86, "Disabled", disabled);
            builder.CloseComponent();
        }

        /// <summary>
        /// Binds the grid to data with multi-selection, multi-column sorting, column hiding, the
        /// quick filter, row and selection events, and a pager.
        /// </summary>
        private void RenderInvoiceGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(90);
            builder.AddAttribute(91, "xs", 12);
            builder.AddAttribute(92, "sm", 12);
            builder.AddAttribute(93, "md", 12);
            builder.AddAttribute(94, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudDataGrid<CenteringInvoiceDetails>>(95);
                item.AddAttribute(96, "Dense", true);
                item.AddAttribute(97, "MultiSelection", true);
                item.AddAttribute(98, "Items", (IEnumerable<CenteringInvoiceDetails>)data);
                item.AddAttribute(99, "SortMode", SortMode.Multiple);
                item.AddAttribute(100, "Filterable", true);
                item.AddAttribute(101, "QuickFilter", _quickFilter);
                item.AddAttribute(102, "Hideable", true);
                item.AddAttribute(103, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<CenteringInvoiceDetails>>(this, RowClicked));
                item.AddAttribute(104, "SelectedItemsChanged", EventCallback.Factory.Create<HashSet<CenteringInvoiceDetails>>(this, SelectedItemsChanged));
                item.AddAttribute(105, "Bordered", true);
                item.AddAttribute(106, "Columns", (RenderFragment)RenderColumns);
                item.AddAttribute(107, "PagerContent", (RenderFragment)(pager =>
                {
                    pager.OpenComponent<MudDataGridPager<CenteringInvoiceDetails>>(108);
                    pager.AddAttribute(109, "RowsPerPageString", "Rows Per Page");
                    pager.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Defines four template columns and one property column; only the invoice number column
        /// can be sorted or filtered.
        /// </summary>
        private void RenderColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TemplateColumn<CenteringInvoiceDetails>>(110);
            builder.AddAttribute(111, "Title", "Amount");
            builder.AddAttribute(112, "Sortable", (bool?)false);
            builder.AddAttribute(113, "Filterable", (bool?)false);
            builder.AddAttribute(114, "CellTemplate", (RenderFragment<CellContext<CenteringInvoiceDetails>>)(context => cell =>
            {
                // A row whose TotalAmount is zero gets an empty amount cell, whatever its other
                // charges.
                if (context.Item.TotalAmount != 0)
                {
                    cell.OpenComponent<MudText>(115);
                    cell.AddAttribute(116, "Style", "text-align:end");
                    cell.AddAttribute(117, "Class", "mud-td-column-bold");
                    cell.AddAttribute(118, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddMarkupContent(119, "₹&nbsp;");
                        // Sums ten fields: the six used for the page totals, plus security
                        // deposit, both additional charge values and tax.
                        text.AddContent(120, context.Item.TotalAmount + context.Item.TotalFreightCharges + context.Item.TotalCleaningCharges + context.Item.TotalLoadingCharges + context.Item.TotalUnloadingCharges + context.Item.TotalRepairingCharges + context.Item.TotalSecurityDeposit + context.Item.TotalAdditionalChargeValue1 + context.Item.TotalAdditionalChargeValue2 + context.Item.TaxAmount);
                    }));
                    cell.CloseComponent();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<CenteringInvoiceDetails, string>>(121);
            // Draft code column, titled "No", and the only sortable and filterable column.
            builder.AddAttribute(122, "Property", (Expression<Func<CenteringInvoiceDetails, string>>)(x => x.DraftCode));
            builder.AddAttribute(123, "Title", "No");
            builder.AddAttribute(124, "Sortable", (bool?)true);
            builder.AddAttribute(125, "Filterable", (bool?)true);
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<CenteringInvoiceDetails>>(126);
            builder.AddAttribute(127, "Title", "Date Range");
            builder.AddAttribute(128, "Sortable", (bool?)false);
            builder.AddAttribute(129, "Filterable", (bool?)false);
            builder.AddAttribute(130, "CellTemplate", (RenderFragment<CellContext<CenteringInvoiceDetails>>)(context => cell =>
            {
                cell.OpenComponent<MudText>(131);
                cell.AddAttribute(132, "Typo", Typo.body2);
                cell.AddAttribute(133, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(134, context.Item.FromDate.ToString("dd/MM/yyyy"));
                    text.AddContent(135, "-");
                    text.AddContent(136, context.Item.ToDate.ToString("dd/MM/yyyy"));
                    text.OpenElement(137, "span");
                    text.AddAttribute(138, "style", "color:red;font-size: 14px;font-weight: 600;");
                    // Adds " FD" in red only when IsFixedCalculation is true; false or null adds
                    // an empty string.
                    text.AddContent(139, context.Item.IsFixedCalculation == true ? " FD" : "");
                    text.CloseElement();
                }));
                cell.CloseComponent();

                cell.OpenComponent<MudSpacer>(140);
                cell.CloseComponent();

                cell.OpenElement(141, "p");
                cell.AddAttribute(142, "style", "font-style: italic");
                // Shows the update stamp when UpdatedAt is set and the creation stamp otherwise,
                // in 12-hour time with AM or PM.
                cell.AddContent(143, context.Item.UpdatedAt == null
                    ? $"Created : {context.Item.CreatedAt:dd-MM-yyyy hh:mm tt}"
                    : $"Updated : {context.Item.UpdatedAt.Value:dd-MM-yyyy hh:mm tt}");
                cell.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<CenteringInvoiceDetails>>(144);
            builder.AddAttribute(145, "Title", "Customer/Site");
            builder.AddAttribute(146, "Sortable", (bool?)false);
            builder.AddAttribute(147, "Filterable", (bool?)false);
            builder.AddAttribute(148, "CellTemplate", (RenderFragment<CellContext<CenteringInvoiceDetails>>)(context => cell =>
            {
                // Shows the customer name with the contact number in parentheses, then the site
                // name in italics, read directly from the nested objects.
                cell.OpenElement(149, "p");
                cell.AddAttribute(150, "style", "font-weight:400;font-size:14px;");
                cell.AddContent(151, context.Item.CustomerDetail.CustomerName);
                cell.AddContent(152, " (");
                cell.AddContent(153, context.Item.CustomerDetail.ContactNumber);
                cell.AddContent(154, ")");
                cell.CloseElement();

                cell.OpenComponent<MudSpacer>(155);
                cell.CloseComponent();

                cell.OpenElement(156, "p");
                cell.AddAttribute(157, "style", "font-style: italic");
                cell.AddContent(158, context.Item.SiteLocations.SiteName);
                cell.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<CenteringInvoiceDetails>>(159);
            builder.AddAttribute(160, "Title", "Actions");
            builder.AddAttribute(161, "Sortable", (bool?)false);
            builder.AddAttribute(162, "Filterable", (bool?)false);
            builder.AddAttribute(163, "CellTemplate", (RenderFragment<CellContext<CenteringInvoiceDetails>>)(context => cell =>
            {
                // A row is locked unless it has the latest ToDate among data2 rows for the same
                // customer and site, and a nonzero ClosingBalance. With two invoices for one
                // customer and site, only the later-ending one stays unlocked, and only while its
                // balance is not zero. data is always data2 or a subset of it, so the group
                // contains the row itself and Max always has an element.
                var locked = !(context.Item.ToDate == data2.Where(x => x.CustomerId == context.Item.CustomerId && x.SiteLocationId == context.Item.SiteLocationId).Max(x => x.ToDate))
                             || context.Item.ClosingBalance == 0;

                // Details and Print stay enabled; Delete and the actions menu follow the lock.
                AddIconButton(cell, DetailsIcon, Color.Info, () => UpdateAsync(context.Item));
                AddIconButton(cell, PrintIcon, Color.Success, () => ReportAsync(context.Item));
                AddIconButton(cell, DeleteIcon, Color.Error, () => DeleteAsync(context.Item), locked);

                cell.OpenComponent<MudMenu>(164);
                cell.AddAttribute(165, "Style", "display: initial !important");
                cell.AddAttribute(166, "Size", Size.Small);
                cell.AddAttribute(167, "Variant", Variant.Filled);
                cell.AddAttribute(168, "Color", Color.Primary);
                cell.AddAttribute(169, "Icon", MoreIcon);
                cell.AddAttribute(170, "Disabled", locked);
                cell.AddAttribute(171, "ChildContent", (RenderFragment)(menu =>
                {
                    menu.OpenComponent<MudMenuItem>(172);
                    menu.AddAttribute(173, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PaymentClick(context.Item)));
                    // Payment and Discount are also disabled on their own when ClosingBalance is
                    // zero.
                    menu.AddAttribute(174, "Disabled", context.Item.ClosingBalance == 0);
                    menu.AddAttribute(175, "ChildContent", (RenderFragment)(label => label.AddContent(176, "Payment")));
                    menu.CloseComponent();

                    menu.OpenComponent<MudMenuItem>(177);
                    menu.AddAttribute(178, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DiscountClick(context.Item)));
                    menu.AddAttribute(179, "Disabled", context.Item.ClosingBalance == 0);
                    menu.AddAttribute(180, "ChildContent", (RenderFragment)(label => label.AddContent(181, "Discount")));
                    menu.CloseComponent();
                }));
                cell.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows three read-only totals taken from the view model's display properties. Tax has no
        /// field of its own but is included in the balance.
        /// </summary>
        private void RenderTotals(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(190);
            builder.AddAttribute(191, "xs", 12);
            builder.AddAttribute(192, "sm", 12);
            builder.AddAttribute(193, "md", 12);
            builder.AddAttribute(194, "Class", RowClass);
            builder.AddAttribute(195, "ChildContent", (RenderFragment)(item =>
            {
                AddTotalField(item, "background-color:#8acba67a;font-weight:700;font-size:14px;", "Total Amount", _centeringInvoiceVM.DisplayTotalAmount);
                AddTotalField(item, "background-color:#5069cb54;font-weight:700;font-size:14px;", "Total Payment", _centeringInvoiceVM.DisplayTotalPayment);
                AddTotalField(item, "background-color:#efd9d97a;font-weight:700;font-size:14px;", "Total Balance", _centeringInvoiceVM.DisplayTotalBalance);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Read-only outlined text field whose inline style sets the background colour and bold
        /// text.
        /// </summary>
        private void AddTotalField(RenderTreeBuilder builder, string style, string label, string value)
        {
            builder.OpenComponent<MudTextField<string>>(200);
            builder.AddAttribute(201, "Style", style);
            builder.AddAttribute(202, "ReadOnly", true);
            builder.AddAttribute(203, "Margin", Margin.Dense);
            builder.AddAttribute(204, "Label", label);
            builder.AddAttribute(205, "Value", value);
            builder.AddAttribute(206, "Variant", Variant.Outlined);
            builder.CloseComponent();
        }

        /// <summary>
        /// Spinner overlay bound to isVisible. Absolute positions it within its container instead
        /// of over the whole window.
        /// </summary>
        private void RenderOverlay(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudOverlay>(210);
            builder.AddAttribute(211, "Visible", isVisible);
            builder.AddAttribute(212, "Class", RowClass);
            builder.AddAttribute(213, "DarkBackground", true);
            builder.AddAttribute(214, "Absolute", true);
            builder.AddAttribute(215, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenComponent<MudProgressCircular>(216);
                overlay.AddAttribute(217, "Color", Color.Secondary);
                overlay.AddAttribute(218, "Indeterminate", true);
                overlay.CloseComponent();
            }));
            builder.CloseComponent();
        }
        #endregion
    }
}
