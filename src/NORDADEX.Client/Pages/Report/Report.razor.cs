/*
 * Renders a report page where the user picks a report type from a radio list, fills in whichever
 * filters that type shows, and presses View to have the server build the file. On start it loads
 * the settings and the customer, site and material lists once. The autocomplete search functions
 * then filter those cached lists in memory. Each choice is copied into reportDTO, which
 * GenerateReport posts to the report API before passing the returned bytes to a JavaScript
 * function that opens them in a new tab. isVisible drives a spinner overlay around the slow calls,
 * and ServerReload with OnSearch feed a server-paged activity-log table.
 */
using Newtonsoft.Json;
using NORDADEX.Client.Services;
using NORDADEX.Client.Components;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Report
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using MudBlazor;
    using System.Net;

    /// <summary>
    /// Routable component; with no parameters in the template, the page takes all its input from
    /// its own controls.
    /// </summary>
    [Route("/report/report")]
    public class Report : ComponentBase
    {
        private List<BreadcrumbItem> _breadcrumbItems;
        /// <summary>
        /// While true, the MudOverlay in BuildRenderTree covers the grid with an indeterminate
        /// spinner; the value only reaches the screen on a render.
        /// </summary>
        public bool isVisible = false;

        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }

        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] private NavigationManager NavigationHelper { get; set; }

        /// <summary>
        /// The visibility flags below are copied from the selected ReportDD by
        /// OnSelectedOptionChanged, and RenderFilters reads them to decide which controls exist.
        /// </summary>
        public bool materialDropDownVisible = false;
        public bool fromDateVisible = false;
        public bool customerSiteDropDownVisible = false;
        public bool customerMultipleSiteDDVisible = false;
        public bool dayOrMonthVisible = false;
        /// <summary>
        /// Both dates start as today at midnight and the next midnight (set in OnInitializedAsync),
        /// and they stay null only if the user clears a picker.
        /// </summary>
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        /// <summary>
        /// Collects every filter choice; GenerateReport fills in the dates and report type and
        /// posts the whole object, including values from controls that are now hidden.
        /// </summary>
        public ReportDTO reportDTO = new();
        /// <summary>
        /// Used only as the source of the radio options through GetReportDD().
        /// </summary>
        public ReportDD reportDD = new();
        public ReportDD SelectedOption { get; set; }

        /// <summary>
        /// Loaded once in OnInitializedAsync, each with a "--SELECT--" entry of Id 0 added. All
        /// searches filter these lists in memory.
        /// </summary>
        private List<CustomerDetail> customerDetails;
        private List<SiteLocations> customerSites;
        private List<MeterialMaster> meterialMasters;
        /// <summary>
        /// Holds FilterIncludeAuditFieldsDates, which is copied onto every selected ReportDD, so it
        /// must be loaded before OnSelectedOptionChanged runs.
        /// </summary>
        private SettingsViewModel settingsViewModel;
        private IEnumerable<ActivityLogs> pagedData;
        private MudTable<ActivityLogs> table;
        private int totalItems;
        /// <summary>
        /// Set by OnSearch and read by ServerReload, which sends it to the activity-log API.
        /// </summary>
        private string searchString;

        /// <summary>
        /// The integer given with each Open or Add call is a sequence number that Blazor's diff
        /// uses to match frames between renders. Each must stay fixed and unique for its place in
        /// the source, or the diff may mismatch and replace components. The grid's two items are
        /// full width on xs and half width from sm up, and they hold RenderReportOptions and
        /// RenderFilters.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudContainer>(0);
            builder.AddAttribute(1, "Class", "mt-4 px-2");
            builder.AddAttribute(2, "MaxWidth", MaxWidth.False);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudBreadcrumbs>(4);
                content.AddAttribute(5, "Items", _breadcrumbItems);
                content.CloseComponent();

                content.OpenComponent<MudGrid>(7);
                content.AddAttribute(8, "ChildContent", (RenderFragment)(grid =>
                {
                    // Absolute positioning keeps the dark overlay within the grid rather than the
                    // whole window.
                    grid.OpenComponent<MudOverlay>(9);
                    grid.AddAttribute(10, "Visible", isVisible);
                    grid.AddAttribute(11, "Class", "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1");
                    grid.AddAttribute(12, "DarkBackground", true);
                    grid.AddAttribute(13, "Absolute", true);
                    grid.AddAttribute(14, "ChildContent", (RenderFragment)(overlay =>
                    {
                        overlay.OpenComponent<MudProgressCircular>(15);
                        overlay.AddAttribute(16, "Color", Color.Secondary);
                        overlay.AddAttribute(17, "Indeterminate", true);
                        overlay.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(19);
                    grid.AddAttribute(20, "xs", 12);
                    grid.AddAttribute(21, "sm", 6);
                    grid.AddAttribute(22, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudPaper>(23);
                        item.AddAttribute(24, "Elevation", 2);
                        item.AddAttribute(25, "Class", "pa-4");
                        item.AddAttribute(26, "ChildContent", (RenderFragment)RenderReportOptions);
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(39);
                    grid.AddAttribute(40, "xs", 12);
                    grid.AddAttribute(41, "sm", 6);
                    grid.AddAttribute(42, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudPaper>(43);
                        item.AddAttribute(44, "Elevation", 2);
                        item.AddAttribute(45, "Class", "pa-4 gap-1");
                        item.AddAttribute(46, "ChildContent", (RenderFragment)RenderFilters);
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The group's Value is SelectedOption, and every change goes through
        /// OnSelectedOptionChanged, which sets the flags RenderFilters reads on the next render.
        /// </summary>
        private void RenderReportOptions(RenderTreeBuilder paper)
        {
            paper.OpenComponent<MudRadioGroup<ReportDD>>(27);
            paper.AddAttribute(28, "Value", SelectedOption);
            paper.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<ReportDD>(this, OnSelectedOptionChanged));
            paper.AddAttribute(30, "ChildContent", (RenderFragment)(options =>
            {
                // Sequence numbers 31 to 37 repeat on each pass of the loop, which Blazor allows
                // for frames produced by a loop.
                foreach (var option in reportDD.GetReportDD())
                {
                    options.OpenComponent<MudRadio<ReportDD>>(31);
                    options.AddAttribute(32, "Color", Color.Primary);
                    options.AddAttribute(33, "Value", option);
                    options.AddAttribute(34, "ChildContent", (RenderFragment)(label => label.AddContent(35, option.Text)));
                    options.CloseComponent();

                    options.OpenComponent<MudSpacer>(37);
                    options.CloseComponent();
                }
            }));
            paper.CloseComponent();
        }

        /// <summary>
        /// Each optional control is emitted only while its flag is true. Hiding a control does not
        /// clear what it stored in reportDTO or FromDate/ToDate, so GenerateReport still sends that
        /// value.
        /// </summary>
        private void RenderFilters(RenderTreeBuilder paper)
        {
            if (fromDateVisible)
            {
                paper.OpenComponent<MudDatePicker>(47);
                paper.AddAttribute(48, "Variant", Variant.Outlined);
                paper.AddAttribute(49, "Class", fromDateVisible ? "visible" : "invisible");
                // From's MaxDate is ToDate and To's MinDate is FromDate, so the calendars keep the
                // range from inverting. For example, with To on the 10th, the From calendar offers
                // nothing after the 10th.
                paper.AddAttribute(50, "MaxDate", ToDate);
                paper.AddAttribute(51, "PickerVariant", PickerVariant.Dialog);
                paper.AddAttribute(52, "Label", "From Date");
                paper.AddAttribute(53, "Editable", true);
                paper.AddAttribute(54, "Placeholder", "From Date");
                paper.AddAttribute(55, "Margin", Margin.Dense);
                paper.AddAttribute(56, "Date", FromDate);
                paper.AddAttribute(57, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => { FromDate = value; }));
                paper.CloseComponent();

                paper.OpenComponent<MudDatePicker>(59);
                paper.AddAttribute(60, "Variant", Variant.Outlined);
                paper.AddAttribute(61, "Class", fromDateVisible ? "visible" : "invisible");
                paper.AddAttribute(62, "MinDate", FromDate);
                paper.AddAttribute(63, "PickerVariant", PickerVariant.Dialog);
                paper.AddAttribute(64, "Label", "To Date");
                paper.AddAttribute(65, "Editable", true);
                paper.AddAttribute(66, "Placeholder", "To Date");
                paper.AddAttribute(67, "Margin", Margin.Dense);
                paper.AddAttribute(68, "Date", ToDate);
                paper.AddAttribute(69, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => { ToDate = value; }));
                paper.CloseComponent();
            }

            // The customer box is always shown. With Strict false, typed text that matches no item
            // stays in the field.
            paper.OpenComponent<MudAutocomplete<CustomerDetail>>(70);
            // A null MaxItems lifts the autocomplete's cap on how many matches are listed.
            paper.AddAttribute(71, "MaxItems", (int?)null);
            paper.AddAttribute(72, "Variant", Variant.Outlined);
            paper.AddAttribute(73, "Adornment", Adornment.End);
            paper.AddAttribute(74, "AnchorOrigin", Origin.BottomCenter);
            paper.AddAttribute(75, "Margin", Margin.Dense);
            paper.AddAttribute(76, "Label", "Customers(s)");
            paper.AddAttribute(77, "Value", reportDTO.SelectedCustomerDetail);
            paper.AddAttribute(78, "ValueChanged", EventCallback.Factory.Create<CustomerDetail>(this, CustomerHasChanged));
            paper.AddAttribute(79, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<CustomerDetail>>>(CustomerSearch));
            // The display text is "Name (Contact)". The placeholder has no ContactNumber, and
            // concatenating null adds nothing, so it shows "--SELECT-- ()".
            paper.AddAttribute(80, "ToStringFunc", new Func<CustomerDetail, string>(e => e != null ? e.CustomerName + " (" + e.ContactNumber + ")" : null));
            paper.AddAttribute(81, "Strict", false);
            paper.CloseComponent();

            if (customerSiteDropDownVisible)
            {
                paper.OpenComponent<MudAutocomplete<SiteLocations>>(82);
                paper.AddAttribute(83, "MaxItems", (int?)null);
                paper.AddAttribute(84, "Variant", Variant.Outlined);
                paper.AddAttribute(85, "Class", customerSiteDropDownVisible ? "visible" : "invisible");
                paper.AddAttribute(86, "Adornment", Adornment.End);
                paper.AddAttribute(87, "AnchorOrigin", Origin.BottomCenter);
                paper.AddAttribute(88, "Margin", Margin.Dense);
                paper.AddAttribute(89, "Label", "Site(s)");
                paper.AddAttribute(90, "Value", reportDTO.SelectedSiteLocations);
                paper.AddAttribute(91, "ValueChanged", EventCallback.Factory.Create<SiteLocations>(this, SiteLocationHasChanged));
                paper.AddAttribute(92, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<SiteLocations>>>(SiteLocationSearch));
                paper.AddAttribute(93, "ToStringFunc", new Func<SiteLocations, string>(e => e != null ? (e.SiteName ?? "") : null));
                paper.AddAttribute(94, "Strict", false);
                paper.CloseComponent();
            }

            if (customerMultipleSiteDDVisible)
            {
                // The multi-site box keys items by Id and labels them by SiteName. Its search
                // delegate takes only the text, unlike the single-site box, and the chosen set
                // goes straight into reportDTO.SelectedMultiSiteLocations.
                paper.OpenComponent<QuarovelMultiSelectAutoComplete<SiteLocations>>(95);
                paper.AddAttribute(96, "SearchFunc", new Func<string, Task<IEnumerable<SiteLocations>>>(SiteMultiLocationSearch));
                paper.AddAttribute(97, "GetIDFunc", new Func<SiteLocations, long>(c => c.Id));
                paper.AddAttribute(98, "GetNameFunc", new Func<SiteLocations, string>(c => c.SiteName));
                paper.AddAttribute(99, "Label", "Site Locations");
                paper.AddAttribute(100, "PlaceHolder", "Site Locations");
                paper.AddAttribute(101, "Values", reportDTO.SelectedMultiSiteLocations);
                paper.AddAttribute(102, "ValuesChanged", EventCallback.Factory.Create<IEnumerable<SiteLocations>>(this, value => { reportDTO.SelectedMultiSiteLocations = value; }));
                paper.CloseComponent();
            }

            if (materialDropDownVisible)
            {
                paper.OpenComponent<MudAutocomplete<MeterialMaster>>(103);
                paper.AddAttribute(104, "MaxItems", (int?)null);
                paper.AddAttribute(105, "Variant", Variant.Outlined);
                paper.AddAttribute(106, "Class", materialDropDownVisible ? "visible" : "invisible");
                paper.AddAttribute(107, "Adornment", Adornment.End);
                paper.AddAttribute(108, "AnchorOrigin", Origin.BottomCenter);
                paper.AddAttribute(109, "Margin", Margin.Dense);
                paper.AddAttribute(110, "Label", "Material(s)");
                paper.AddAttribute(111, "Value", reportDTO.SelectedMeterialMaster);
                paper.AddAttribute(112, "ValueChanged", EventCallback.Factory.Create<MeterialMaster>(this, MaterialHasChanged));
                paper.AddAttribute(113, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<MeterialMaster>>>(MaterialSearch));
                paper.AddAttribute(114, "ToStringFunc", new Func<MeterialMaster, string>(e => e != null ? (e.MaterialName ?? "") : null));
                paper.AddAttribute(115, "Strict", false);
                paper.CloseComponent();
            }

            if (dayOrMonthVisible)
            {
                // Single choice among the literal strings "All", "Day" and "Month", and the item
                // value itself is stored in reportDTO.DayOrMonthFilter.
                paper.OpenComponent<MudSelect<string>>(116);
                paper.AddAttribute(117, "Margin", Margin.Dense);
                paper.AddAttribute(118, "MultiSelection", false);
                paper.AddAttribute(119, "Variant", Variant.Outlined);
                paper.AddAttribute(120, "Adornment", Adornment.End);
                paper.AddAttribute(121, "Label", "Day or Month");
                paper.AddAttribute(122, "Placeholder", "Day or Month");
                paper.AddAttribute(123, "Value", reportDTO.DayOrMonthFilter);
                paper.AddAttribute(124, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { reportDTO.DayOrMonthFilter = value; }));
                paper.AddAttribute(125, "ChildContent", (RenderFragment)(select =>
                {
                    select.OpenComponent<MudSelectItem<string>>(126);
                    select.AddAttribute(127, "Value", "All");
                    select.AddAttribute(128, "ChildContent", (RenderFragment)(text => text.AddContent(129, "All")));
                    select.CloseComponent();

                    select.OpenComponent<MudSelectItem<string>>(131);
                    select.AddAttribute(132, "Value", "Day");
                    select.AddAttribute(133, "ChildContent", (RenderFragment)(text => text.AddContent(134, "Day")));
                    select.CloseComponent();

                    select.OpenComponent<MudSelectItem<string>>(136);
                    select.AddAttribute(137, "Value", "Month");
                    select.AddAttribute(138, "ChildContent", (RenderFragment)(text => text.AddContent(139, "Month")));
                    select.CloseComponent();
                }));
                paper.CloseComponent();
            }

            // The View button sits centred in a paragraph and starts GenerateReport.
            paper.OpenElement(140, "p");
            paper.AddAttribute(141, "style", "text-align:center");
            paper.OpenComponent<MudButton>(142);
            paper.AddAttribute(143, "Size", Size.Small);
            paper.AddAttribute(144, "Variant", Variant.Filled);
            paper.AddAttribute(145, "Color", Color.Secondary);
            paper.AddAttribute(146, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GenerateReport));
            paper.AddAttribute(147, "ChildContent", (RenderFragment)(text => text.AddContent(148, "View")));
            paper.CloseComponent();
            paper.CloseElement();
        }

        /// <summary>
        /// Copies the chosen report type's five visibility flags into the component's fields, then
        /// re-renders so the matching filters appear or disappear.
        /// </summary>
        private void OnSelectedOptionChanged(ReportDD selectedOption)
        {
            SelectedOption = selectedOption;
            materialDropDownVisible = SelectedOption.MaterialVisible;
            fromDateVisible = SelectedOption.FromDateToDateVisible;
            customerSiteDropDownVisible = SelectedOption.CustomerSiteVisible;
            customerMultipleSiteDDVisible = SelectedOption.MultiCustomerSiteVisible;
            dayOrMonthVisible = SelectedOption.DayOrMonthVisible;

            // The settings flag is written onto the option object itself, so it travels with
            // reportDTO.ReportDD when GenerateReport posts it.
            SelectedOption.FilterIncludeAuditFieldFilter = settingsViewModel.FilterIncludeAuditFieldsDates;

            StateHasChanged();
        }

        /// <summary>
        /// Settings are fetched first because selecting the first report option calls
        /// OnSelectedOptionChanged, which reads settingsViewModel.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            SelectedOption = reportDD.GetReportDD().FirstOrDefault();
            SelectedOption.FilterIncludeAuditFieldFilter = settingsViewModel.FilterIncludeAuditFieldsDates;
            OnSelectedOptionChanged(SelectedOption); // the first report's filters show too

            // For example, opening the page on day D gives D 00:00 to D+1 00:00, a one-day range.
            FromDate = DateTime.Now.Date;
            ToDate = FromDate.Value.AddDays(1);

            isVisible = true;

            // The three lists load one after another, and each await finishes before the next
            // request starts.
            customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");
            customerSites = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync");
            meterialMasters = await httpContext.GetListItems<MeterialMaster>("api/MaterialMasters/GetListAsync");


            // Each placeholder gets Id 0, and sorting by Id puts it before the entries with larger
            // Ids. The search functions re-sort by name, so its place in search results follows
            // the name ordering instead.
            customerDetails.Add(new CustomerDetail() { Id = 0, CustomerName = "--SELECT--" });
            customerDetails = customerDetails.OrderBy(x => x.Id).ToList();

            customerSites.Add(new SiteLocations() { Id = 0, SiteName = "--SELECT--" });
            customerSites = customerSites.OrderBy(x => x.Id).ToList();

            meterialMasters.Add(new MeterialMaster() { Id = 0, MaterialName = "--SELECT--" });
            meterialMasters = meterialMasters.OrderBy(x => x.Id).ToList();

            isVisible = false;

            StateHasChanged();
        }

        #region customerDetail
        /// <summary>
        /// A cleared box passes null, which yields CustomerId 0, the same as picking the
        /// "--SELECT--" entry. The isVisible pair runs with no await between its two settings.
        /// </summary>
        private async Task CustomerHasChanged(CustomerDetail customerDetail)
        {
            isVisible = true;
            reportDTO.SelectedCustomerDetail = customerDetail;
            reportDTO.CustomerId = customerDetail?.Id ?? 0;
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Blank or whitespace input returns every customer sorted by name. Otherwise the list is
        /// filtered case-insensitively and sorted by name.
        /// </summary>
        private async Task<IEnumerable<CustomerDetail>> CustomerSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                try
                {
                    // The match runs against name and contact number joined with no separator. For
                    // example, "Acme" + "555" gives "Acme555", so typing "me55" finds it across
                    // the join.
                    var matches = customerDetails.Where(x => (x.CustomerName + x.ContactNumber).Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.CustomerName).ToList();

                    return matches;
                }
                catch (Exception)
                {
                    // Any exception while filtering falls back to the full name-sorted list
                    // instead of failing the search.
                    return customerDetails.OrderBy(x => x.CustomerName).ToList();
                }
            }

            return customerDetails.OrderBy(x => x.CustomerName).ToList();
        }
        #endregion

        #region SiteLocation
        /// <summary>
        /// Stores both the Id (0 when cleared) and the object, so the box can show the selection
        /// again on re-render.
        /// </summary>
        private async Task SiteLocationHasChanged(SiteLocations siteLocation)
        {
            reportDTO.SiteLocationId = siteLocation?.Id ?? 0;
            reportDTO.SelectedSiteLocations = siteLocation;
        }

        private async Task<IEnumerable<SiteLocations>> SiteLocationSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return customerSites.Where(x => x.SiteName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();

            return customerSites.OrderBy(x => x.SiteName).ToList();
        }

        public async Task<IEnumerable<SiteLocations>> SiteMultiLocationSearch(string search)
        {
            // This uses IsNullOrEmpty, not IsNullOrWhiteSpace, so a query of " " goes on to filter
            // names that contain a space.
            if (string.IsNullOrEmpty(search))
                return customerSites.OrderBy(x => x.SiteName).ToList();

            // Matching is ordinal and case-insensitive, unlike the invariant-culture matching in
            // the other searches. The Where is lazy, so it runs against customerSites only when
            // the multi-select enumerates it.
            return await Task.FromResult(customerSites.Where(x => x.SiteName.Contains(search, StringComparison.OrdinalIgnoreCase)));
        }

        #endregion


        #region MaterialMaster
        /// <summary>
        /// Same pattern as the site handler: the Id becomes 0 when cleared, and the object is kept
        /// for display.
        /// </summary>
        private async Task MaterialHasChanged(MeterialMaster meterialMaster)
        {
            reportDTO.MaterialId = meterialMaster?.Id ?? 0;
            reportDTO.SelectedMeterialMaster = meterialMaster;
        }

        private async Task<IEnumerable<MeterialMaster>> MaterialSearch(string value, CancellationToken token)
        {
            // Filtered results keep load order, and a blank query returns all materials sorted by
            // name, including the "--SELECT--" entry.
            if (!string.IsNullOrWhiteSpace(value))
                return meterialMasters.Where(x => x.MaterialName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();

            return meterialMasters.OrderBy(x => x.MaterialName).ToList();
        }


        #endregion

        /// <summary>
        /// Copies the picked dates into reportDTO. Reading .Value throws InvalidOperationException
        /// if either date is null.
        /// </summary>
        private void View()
        {
            isVisible = true;
            reportDTO.FromDate = FromDate.Value;
            reportDTO.ToDate = ToDate.Value;
            isVisible = false;
        }

        /// <summary>
        /// Both dates are required even when the chosen report hides the pickers. In that case the
        /// defaults from OnInitializedAsync are sent.
        /// </summary>
        private async void GenerateReport()
        {
            if (FromDate == null || ToDate == null)
            {
                snackbar.Add("Please select From Date and To Date.", Severity.Warning);
                return;
            }

            isVisible = true;

            reportDTO.FromDate = FromDate.Value;
            reportDTO.ToDate = ToDate.Value;
            // SelectedOption carries both the report type and the FilterIncludeAuditFieldFilter
            // copied from settings.
            reportDTO.ReportDD = SelectedOption;

            var response = await httpContext.PostItem(reportDTO, "api/Report/GetReport");
            // The response is turned into a string by interpolation and parsed as JSON into
            // HttpFileDTO, which holds the status, file name, bytes and message.
            HttpFileDTO httpFile = JsonConvert.DeserializeObject<HttpFileDTO>($"{response}");
            // The overlay is cleared before the branch, so both success and failure hide the
            // spinner.
            isVisible = false;
            if (httpFile.StatusCode == HttpStatusCode.OK)
            {
                // The file bytes travel to JavaScript as Base64, so bytes {1,2,3} become "AQID",
                // and the file name is passed along with them.
                await JS.InvokeVoidAsync("jsOpenIntoNewTab", httpFile.FileName, Convert.ToBase64String(httpFile.FileData));
            }
            else
            {
                snackbar.Add(httpFile.Message, Severity.Warning);
            }

            // The button's callback wraps this void method and completes at its first await, so
            // Blazor's automatic render after the click only shows the spinner. This call is what
            // redraws once the request has finished.
            StateHasChanged();
        }

        // view Activity Logs
        private async Task<TableData<ActivityLogs>> ServerReload(TableState state)
        {
            ActivityLogRequest activityLogRequest = new ActivityLogRequest()
            {
                FromDate = FromDate.Value,
                ToDate = ToDate.Value,
                TableState = state,
                SearchString = searchString
            };

            var response = await httpContext.PostItem(activityLogRequest, "api/ActivityLogs/GetAsync");
            ActivityLogResponse activityLogResponse = JsonConvert.DeserializeObject<ActivityLogResponse>($"{response}");

            // TotalItems is the server's full count, not the length of this page, and the table
            // uses it to size its pager.
            return new TableData<ActivityLogs>() { TotalItems = activityLogResponse.TotalItems, Items = activityLogResponse.Elements };
        }
        /// <summary>
        /// searchString must be set before ReloadServerData, because the reload calls ServerReload,
        /// which reads it.
        /// </summary>
        private void OnSearch(string text)
        {
            searchString = text;
            table.ReloadServerData();
        }
    }
}
