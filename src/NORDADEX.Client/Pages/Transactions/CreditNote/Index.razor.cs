/*
 * Lets a user pick a customer, load that customer's credit-note rows into an editable grid, change
 * debit or credit amounts, add vouchers and open reports in a new browser tab. The page builds its
 * whole UI by hand in BuildRenderTree, and each button, field and grid event calls back into the
 * methods below, which call the injected HttpClientBase and then re-render. The chosen
 * autocomplete text carries the customer id after a "|#" marker, and Search, CreateAsync and
 * ReportCreditNoteAsync each split that id out before doing anything else. Permissions and
 * settings that decide what the grid and toolbar show are loaded in OnInitializedAsync, and the
 * default instances in the fields cover the first render before those calls finish. The shared
 * isVisible flag drives the loading overlay around server calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Transactions.CreditNote
{
    /// <summary>
    /// Takes no route parameters, so the customer is always chosen on the page rather than from the
    /// address.
    /// </summary>
    [Route("/transactions/creditnote/index")]
    public class Index : ComponentBase
    {
        /// <summary>
        /// Only CustomerId is ever set on this object here; it holds the customer parsed from the
        /// last Search, report or voucher action.
        /// </summary>
        CreditNoteDTO request = new CreditNoteDTO();
        /// <summary>
        /// Holds the raw autocomplete text, which must contain "|#" followed by a numeric customer
        /// id before any action that needs a customer will run.
        /// </summary>
        private string? selectedValue { get; set; }

        /// <summary>
        /// Sequence numbers must stay hard-coded and unique within each builder so Blazor's diffing
        /// can match frames across renders, including the branches inside the toolbar and action
        /// cells; new elements need new literal numbers rather than computed ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBreadcrumbs>(0);
            builder.AddAttribute(1, "Items", _breadcrumbItems);
            builder.CloseComponent();

            builder.OpenComponent<MudPaper>(2);
            builder.AddAttribute(3, "Class", "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudGrid>(5);
                paper.AddAttribute(6, "Class", "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1");
                paper.AddAttribute(7, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudOverlay>(8);
                    // Bound to isVisible, so the spinner only shows or hides when the page
                    // re-renders after that flag changes.
                    grid.AddAttribute(9, "Visible", isVisible);
                    grid.AddAttribute(10, "Class", "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1");
                    grid.AddAttribute(11, "DarkBackground", true);
                    // Absolute positioning confines the overlay to its positioned container
                    // instead of covering the whole viewport.
                    grid.AddAttribute(12, "Absolute", true);
                    grid.AddAttribute(13, "ChildContent", (RenderFragment)(overlay =>
                    {
                        overlay.OpenComponent<MudProgressCircular>(14);
                        overlay.AddAttribute(15, "Color", Color.Secondary);
                        overlay.AddAttribute(16, "Indeterminate", true);
                        overlay.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(17);
                    grid.AddAttribute(18, "xs", 12);
                    grid.AddAttribute(19, "sm", 12);
                    grid.AddAttribute(20, "md", 12);
                    grid.AddAttribute(21, "Class", "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1");
                    grid.AddAttribute(22, "ChildContent", (RenderFragment)(searchItem =>
                    {
                        searchItem.OpenComponent<MudAutocomplete<string>>(23);
                        // A null MaxItems lets MudAutocomplete list every match the server returns
                        // instead of capping the list.
                        searchItem.AddAttribute(24, "MaxItems", (int?)null);
                        searchItem.AddAttribute(25, "Clearable", true);
                        searchItem.AddAttribute(26, "Label", "Credit Note Customers");
                        // Each keystroke runs CustomerSearch, which returns the display strings
                        // that become selectedValue once chosen.
                        searchItem.AddAttribute(27, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<string>>>(CustomerSearch));
                        searchItem.AddAttribute(28, "Margin", Margin.Dense);
                        searchItem.AddAttribute(29, "Dense", true);
                        searchItem.AddAttribute(30, "Variant", Variant.Outlined);
                        searchItem.AddAttribute(31, "AdornmentIcon", "<path d=\"M0 0h24v24H0zm0 0h24v24H0zm0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 0H4v2h16V0zM4 24h16v-2H4v2zM20 4H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zm-8 2.75c1.24 0 2.25 1.01 2.25 2.25s-1.01 2.25-2.25 2.25S9.75 10.24 9.75 9 10.76 6.75 12 6.75zM17 17H7v-1.5c0-1.67 3.33-2.5 5-2.5s5 .83 5 2.5V17z\"/>");
                        searchItem.AddAttribute(32, "AnchorOrigin", Origin.BottomCenter);
                        searchItem.AddAttribute(33, "Value", selectedValue);
                        // Writing straight into selectedValue keeps the field as the only source
                        // of the selected customer for Search, CreateAsync and
                        // ReportCreditNoteAsync.
                        searchItem.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedValue = value));
                        searchItem.CloseComponent();
                        searchItem.AddMarkupContent(35, "&nbsp;");
                        searchItem.OpenComponent<MudButton>(36);
                        searchItem.AddAttribute(37, "Size", Size.Small);
                        searchItem.AddAttribute(38, "Variant", Variant.Filled);
                        searchItem.AddAttribute(39, "Color", Color.Success);
                        // Search does nothing unless a value containing "|#" has been selected.
                        searchItem.AddAttribute(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Search));
                        searchItem.AddAttribute(41, "ChildContent", (RenderFragment)(content => content.AddContent(42, "Search")));
                        searchItem.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(43);
                    grid.AddAttribute(44, "xs", 12);
                    grid.AddAttribute(45, "sm", 12);
                    grid.AddAttribute(46, "md", 12);
                    grid.AddAttribute(47, "ChildContent", (RenderFragment)(gridItem =>
                    {
                        gridItem.OpenComponent<MudDataGrid<CreditNoteDTO>>(48);
                        // Elements starts as an empty list and is replaced wholesale by Search and
                        // CreateAsync, so the grid shows rows for one customer at a time.
                        gridItem.AddAttribute(49, "Items", Elements);
                        // Before OnInitializedAsync finishes, these flags come from the default
                        // SettingsViewModel in the field, so the first render uses its default
                        // values.
                        gridItem.AddAttribute(50, "ReadOnly", settingsViewModel.CreditReportReadonly);
                        gridItem.AddAttribute(51, "EditMode", (DataGridEditMode?)(settingsViewModel.CreditReportIsCellEditMode ? DataGridEditMode.Form : DataGridEditMode.Cell));
                        gridItem.AddAttribute(52, "MultiSelection", true);
                        gridItem.AddAttribute(53, "StartedEditingItem", EventCallback.Factory.Create<CreditNoteDTO>(this, StartedEditingItem));
                        gridItem.AddAttribute(54, "CanceledEditingItem", EventCallback.Factory.Create<CreditNoteDTO>(this, CanceledEditingItem));
                        // Row commits go to CommittedItemChanges, which is what sends an edited
                        // amount to the server.
                        gridItem.AddAttribute(55, "CommittedItemChanges", EventCallback.Factory.Create<CreditNoteDTO>(this, CommittedItemChanges));
                        gridItem.AddAttribute(56, "Bordered", true);
                        gridItem.AddAttribute(57, "Dense", true);
                        gridItem.AddAttribute(58, "EditTrigger", (DataGridEditTrigger?)(settingsViewModel.CreditReportEditTriggerRowClick ? DataGridEditTrigger.OnRowClick : DataGridEditTrigger.Manual));
                        gridItem.AddAttribute(59, "SortMode", SortMode.Multiple);
                        gridItem.AddAttribute(60, "FixedHeader", true);
                        gridItem.AddAttribute(61, "ToolBarContent", (RenderFragment)(toolbar =>
                        {
                            // The Add Voucher and Print buttons appear only after rows are loaded
                            // and the settings flag is on; Any on the initial empty list keeps
                            // them hidden before the first search.
                            if (Elements.Any() && settingsViewModel.CreditReportAddVoucherButtonVisble)
                            {
                                // Add Voucher additionally needs the CompanyStockAdd permission,
                                // while Print needs no permission check.
                                if (rolePermission.CompanyStockAdd)
                                {
                                    toolbar.OpenComponent<MudButton>(62);
                                    toolbar.AddAttribute(63, "Size", Size.Small);
                                    toolbar.AddAttribute(64, "Variant", Variant.Filled);
                                    toolbar.AddAttribute(65, "Color", Color.Primary);
                                    toolbar.AddAttribute(66, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateAsync));
                                    toolbar.AddAttribute(67, "ChildContent", (RenderFragment)(content => content.AddContent(68, "Add Voucher")));
                                    toolbar.CloseComponent();
                                }
                                toolbar.OpenComponent<MudButton>(69);
                                toolbar.AddAttribute(70, "Size", Size.Small);
                                toolbar.AddAttribute(71, "Variant", Variant.Filled);
                                toolbar.AddAttribute(72, "Color", Color.Success);
                                toolbar.AddAttribute(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ReportCreditNoteAsync));
                                toolbar.AddAttribute(74, "ChildContent", (RenderFragment)(content => content.AddContent(75, "Print")));
                                toolbar.CloseComponent();
                            }
                            toolbar.OpenComponent<MudSpacer>(76);
                            toolbar.CloseComponent();
                            toolbar.OpenComponent<MudTextField<string>>(77);
                            toolbar.AddAttribute(78, "Margin", Margin.Dense);
                            toolbar.AddAttribute(79, "Placeholder", "Search");
                            toolbar.AddAttribute(80, "Adornment", Adornment.Start);
                            toolbar.AddAttribute(81, "Immediate", true);
                            toolbar.AddAttribute(82, "AdornmentIcon", Icons.Material.Filled.Search);
                            toolbar.AddAttribute(83, "IconSize", Size.Small);
                            toolbar.AddAttribute(84, "Class", "mt-0");
                            toolbar.AddAttribute(85, "Value", _searchString);
                            toolbar.AddAttribute(86, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
                            toolbar.CloseComponent();
                        }));
                        gridItem.AddAttribute(87, "Columns", (RenderFragment)(columns =>
                        {
                            columns.OpenComponent<PropertyColumn<CreditNoteDTO, DateTime>>(88);
                            // Date and description are display-only, so only the two amount
                            // columns can change a row.
                            columns.AddAttribute(89, "Property", (Expression<Func<CreditNoteDTO, DateTime>>)(x => x.DateTime));
                            columns.AddAttribute(90, "Title", "Date Time");
                            columns.AddAttribute(91, "Editable", false);
                            columns.CloseComponent();

                            columns.OpenComponent<PropertyColumn<CreditNoteDTO, string>>(92);
                            columns.AddAttribute(93, "Property", (Expression<Func<CreditNoteDTO, string>>)(x => x.Description));
                            columns.AddAttribute(94, "Title", "Description");
                            columns.AddAttribute(95, "Editable", false);
                            columns.CloseComponent();

                            columns.OpenComponent<PropertyColumn<CreditNoteDTO, decimal>>(96);
                            columns.AddAttribute(97, "CellStyle", "text-align:end");
                            columns.AddAttribute(98, "Property", (Expression<Func<CreditNoteDTO, decimal>>)(x => x.DebitAmount));
                            columns.AddAttribute(99, "Title", "Debit (Db)");
                            columns.AddAttribute(100, "Editable", true);
                            columns.AddAttribute(101, "AggregateDefinition", _debitAmountAggregation);
                            // The custom numeric field writes each change directly into the row
                            // object, so CommittedItemChanges reads the amount the user typed.
                            columns.AddAttribute(102, "CellTemplate", (RenderFragment<CellContext<CreditNoteDTO>>)(context => cell =>
                            {
                                cell.OpenComponent<MudNumericField<decimal>>(103);
                                cell.AddAttribute(104, "Style", "text-align:end");
                                // Disabled and ReadOnly share one row flag, so a locked debit cell
                                // can be neither focused nor edited.
                                cell.AddAttribute(105, "Disabled", context.Item.AllowDebitAmountReadonly);
                                cell.AddAttribute(106, "ReadOnly", context.Item.AllowDebitAmountReadonly);
                                cell.AddAttribute(107, "Value", context.Item.DebitAmount);
                                cell.AddAttribute(108, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => context.Item.DebitAmount = value));
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();

                            columns.OpenComponent<PropertyColumn<CreditNoteDTO, decimal>>(109);
                            columns.AddAttribute(110, "CellStyle", "text-align:end");
                            columns.AddAttribute(111, "Property", (Expression<Func<CreditNoteDTO, decimal>>)(x => x.CreditAmount));
                            columns.AddAttribute(112, "Title", "Credit (Cr)");
                            columns.AddAttribute(113, "Editable", true);
                            columns.AddAttribute(114, "AggregateDefinition", _creditAmountAggregation);
                            columns.AddAttribute(115, "CellTemplate", (RenderFragment<CellContext<CreditNoteDTO>>)(context => cell =>
                            {
                                cell.OpenComponent<MudNumericField<decimal>>(116);
                                cell.AddAttribute(117, "Style", "text-align:end");
                                // Only the credit field hides its spin buttons; both fields are
                                // otherwise configured alike.
                                cell.AddAttribute(118, "HideSpinButtons", true);
                                cell.AddAttribute(119, "Disabled", context.Item.AllowCreditAmountReadonly);
                                cell.AddAttribute(120, "ReadOnly", context.Item.AllowCreditAmountReadonly);
                                cell.AddAttribute(121, "Value", context.Item.CreditAmount);
                                cell.AddAttribute(122, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => context.Item.CreditAmount = value));
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();

                            columns.OpenComponent<PropertyColumn<CreditNoteDTO, decimal>>(123);
                            columns.AddAttribute(124, "Property", (Expression<Func<CreditNoteDTO, decimal>>)(x => x.Balance));
                            columns.AddAttribute(125, "Title", "Balance");
                            columns.AddAttribute(126, "Editable", false);
                            // The balance column has no cell template and shows the stored
                            // Balance, while its footer total is computed from the row amounts in
                            // _balanceAmountAggregation.
                            columns.AddAttribute(127, "AggregateDefinition", _balanceAmountAggregation);
                            columns.CloseComponent();

                            columns.OpenComponent<TemplateColumn<CreditNoteDTO>>(128);
                            columns.AddAttribute(129, "Title", "Action");
                            columns.AddAttribute(130, "Editable", false);
                            columns.AddAttribute(131, "CellTemplate", (RenderFragment<CellContext<CreditNoteDTO>>)(context => cell =>
                            {
                                // A row gets an outward-report print button only when it has a
                                // positive OutwardId.
                                if (context.Item.OutwardId > 0)
                                {
                                    cell.OpenComponent<MudIconButton>(132);
                                    cell.AddAttribute(133, "Icon", Icons.Material.Filled.Print);
                                    cell.AddAttribute(134, "Size", Size.Small);
                                    cell.AddAttribute(135, "Variant", Variant.Filled);
                                    cell.AddAttribute(136, "Color", Color.Secondary);
                                    cell.AddAttribute(137, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ReportAsync(context.Item)));
                                    cell.CloseComponent();
                                }
                                // Checked independently of the outward button, so a row with both
                                // ids shows two print buttons in different colours.
                                if (context.Item.CenteringInvoiceId > 0)
                                {
                                    cell.OpenComponent<MudIconButton>(138);
                                    cell.AddAttribute(139, "Icon", Icons.Material.Filled.Print);
                                    cell.AddAttribute(140, "Size", Size.Small);
                                    cell.AddAttribute(141, "Variant", Variant.Filled);
                                    cell.AddAttribute(142, "Color", Color.Primary);
                                    cell.AddAttribute(143, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ReportInvoiceAsync(context.Item)));
                                    cell.CloseComponent();
                                }
                            }));
                            columns.CloseComponent();
                        }));
                        gridItem.AddAttribute(144, "PagerContent", (RenderFragment)(pager =>
                        {
                            pager.OpenComponent<MudDataGridPager<CreditNoteDTO>>(145);
                            // Only the label text is set, so the pager uses MudBlazor's default
                            // page sizes.
                            pager.AddAttribute(146, "RowsPerPageString", "Rows Per Page");
                            pager.CloseComponent();
                        }));
                        gridItem.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Serves the autocomplete by asking the server for CreditNote customers whose name matches
        /// the typed text and returning just their display text.
        /// </summary>
        async Task<IEnumerable<string>> CustomerSearch(string value, CancellationToken token)
        {
            // A 5 ms pause runs before each lookup; the cancellation token is not passed to it or
            // to the request.
            await Task.Delay(5);

            // A null search text becomes the literal segment "NoData" so the route still has a
            // value in its name slot.
            return (await httpContext.GetListItems<DropDownDTO>("api/CustomerDetails/GetListAsyncV2/{customertype}/filter/{name}".Replace("{customertype}", "CreditNote").Replace("{name}", value == null ? "NoData" : value))).Select(x=>x.Text).ToArray();
        }

        private List<DropDownDTO> tempCustomerDetails = new List<DropDownDTO>();
        
        [Inject] private IJSRuntime JS { get; set; }

        /// <summary>
        /// An async void handler is not awaited by the EventCallback, which re-renders once when
        /// the method first yields and so shows the overlay; the closing StateHasChanged is what
        /// hides it again.
        /// </summary>
        public async void ReportAsync(CreditNoteDTO e)
        {
            isVisible = true;
            try
            {
                // Fetches the outward report for this row's OutwardId, with fixed type and title
                // segments in the route.
                var data = await httpContext.GetItem<HttpFileDTO>("api/OutwardTransaction/ReportAsync/{id}/type/{type}/reporttitle/{title}".Replace("{id}", e.OutwardId.ToString()).Replace("{type}", "OU").Replace("{title}", "Outward DC"));
                // The file bytes go to the browser as Base64, together with the file name, through
                // the jsOpenIntoNewTab JavaScript function.
                await JS.InvokeVoidAsync("jsOpenIntoNewTab", data.FileName, Convert.ToBase64String(data.FileData));
                await JS.InvokeVoidAsync("jsOpenIntoNewTab", data.FileName, Convert.ToBase64String(data.FileData));
            }
            catch (Exception)
            {
                // Any failure in the fetch or the JS call is caught here, so the user sees one
                // error message and the overlay still gets cleared.
                snackbar.Add("Report could not be loaded", Severity.Error);
            }
            // Reset after both the success and failure paths, then rendered explicitly because
            // nothing else re-renders an async void handler at this point.
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Same flow as ReportAsync, but uses the row's CenteringInvoiceId and a report route that
        /// takes only the id.
        /// </summary>
        public async void ReportInvoiceAsync(CreditNoteDTO e)
        {
            isVisible = true;
            try
            {
                var data = await httpContext.GetItem<HttpFileDTO>("api/CentringInvoice/ReportAsync/{id}".Replace("{id}", e.CenteringInvoiceId.ToString()));
                await JS.InvokeVoidAsync("jsOpenIntoNewTab", data.FileName, Convert.ToBase64String(data.FileData));
            }
            catch (Exception)
            {
                snackbar.Add("Report could not be loaded", Severity.Error);
            }
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Builds a credit-note statement for the selected customer by posting a ReportDTO to the
        /// report endpoint, then opens the returned file or shows the server's message.
        /// </summary>
        public async void ReportCreditNoteAsync()
        {
            // Returns silently when no customer is chosen or the text lacks the "|#" marker, so no
            // overlay appears and no request is made.
            if (string.IsNullOrEmpty(selectedValue) || !selectedValue.Contains("|#"))
            {
                return;
            }
            isVisible = true;
            // Takes the segment after the first marker: "Acme|#42" gives "42", and "A|#1|#2" gives
            // "1"; Convert.ToInt64 throws FormatException if that segment is not a number.
            string customerId = selectedValue.Split("|#")[1];
            request.CustomerId = Convert.ToInt64(customerId);
           
            // FromDate and ToDate both get the current time, and the report descriptor turns off
            // the date-range, material and site options; the report path comes from the loaded
            // settings.
            var result = await httpContext.PostItem<ReportDTO>(new ReportDTO
            {
                CustomerId = request.CustomerId,
                FromDate = DateTime.Now,
                ToDate = DateTime.Now,
                ReportDD = new ReportDD
                {
                    Text = "Credit Note Statement",
                    Value = "CreditNoteStatement",
                    ReportName = "CreditNote Statement",
                    ReportPath = settingsViewModel.CreditNote,
                    MaterialVisible = false,
                    FromDateToDateVisible = false,
                    CustomerSiteVisible = false
                }
            }, "api/Report/GetReport");
            // The response's string form is parsed as an HttpFileDTO, so its StatusCode, FileName,
            // FileData and Message drive the branch below.
            var data = JsonConvert.DeserializeObject<HttpFileDTO>(result.ToString());
            // Only an OK status opens the file; any other status shows the server's message as a
            // warning instead.
            if (data.StatusCode == System.Net.HttpStatusCode.OK)
            {
                
                await JS.InvokeVoidAsync("jsOpenIntoNewTab", data.FileName, Convert.ToBase64String(data.FileData));
            }
            else
            {
                snackbar.Add(data.Message, Severity.Warning );
            }
            isVisible = false;
            StateHasChanged();
        }
        /// <summary>
        /// Blazor renders the page once while these awaits are pending, so the defaults in
        /// rolePermission and settingsViewModel must be usable until the loaded values replace
        /// them.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Permissions load first, so Add Voucher visibility depends on the loaded
            // RolePermission from the next render onward.
            rolePermission = await httpContext.LoadPermissionData();
            isVisible = true;
            // Settings supply the grid's edit mode, trigger, read-only state, toolbar visibility
            // and the credit-note report path.
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            StateHasChanged();
            isVisible = false;
        }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] private NavigationManager NavigationHelper { get; set; }
        /// <summary>
        /// Starts empty so the grid and the toolbar's Any check work before any customer has been
        /// searched.
        /// </summary>
        private IEnumerable<CreditNoteDTO> Elements = new List<CreditNoteDTO>();
        /// <summary>
        /// Newest entry first; each grid edit event prepends a JSON snapshot of the row it
        /// concerns.
        /// </summary>
        private List<string> _events = new();
        /// <summary>
        /// Initialised so the toolbar's permission check reads a real object during the first
        /// render.
        /// </summary>
        public RolePermission rolePermission = new RolePermission();

        /// <summary>
        /// Static trail shown above the page; every item links to "#".
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
            {
                new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
                new BreadcrumbItem("Transactions", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,12c0-5.52-4.48-10-10-10S2,6.48,2,12c0,5.52,4.48,10,10,10S22,17.52,22,12z M12,13l-4,0v-2l4,0V8l4,4l-4,4V13z\"/></g>"),
                new BreadcrumbItem("Credit Note", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,12c0-5.52-4.48-10-10-10S2,6.48,2,12c0,5.52,4.48,10,10,10S22,17.52,22,12z M12,13l-4,0v-2l4,0V8l4,4l-4,4V13z\"/></g>"),
               
            };
        /// <summary>
        /// Footer total for the debit column: the plain sum of DebitAmount over the rows the grid
        /// passes in, formatted with default number formatting.
        /// </summary>
        AggregateDefinition<CreditNoteDTO> _debitAmountAggregation =
            new AggregateDefinition<CreditNoteDTO>
            {
                Type = AggregateType.Custom,
                CustomAggregate = (x) =>
                {
                    decimal total = x.Sum(z => z.DebitAmount);
                    return $"{total}";
                }
            };
        /// <summary>
        /// Same as the debit total but over CreditAmount.
        /// </summary>
        AggregateDefinition<CreditNoteDTO> _creditAmountAggregation =
            new AggregateDefinition<CreditNoteDTO>
            {
                Type = AggregateType.Custom,
                CustomAggregate = (x) =>
                {
                    decimal total = x.Sum(z => z.CreditAmount);
                    return $"{total}";
                }
            };
        AggregateDefinition<CreditNoteDTO> _balanceAmountAggregation =
            new AggregateDefinition<CreditNoteDTO>
            {
                Type = AggregateType.Custom,
                CustomAggregate = (x) =>
                {
                    // Credits minus debits: credits 100 and 30 with debits 50 and 0 give 130 minus
                    // 50, so the footer shows 80, and a negative result shows with its sign.
                    decimal total = x.Sum(z => z.CreditAmount) - x.Sum(e => e.DebitAmount);
                    return $"{total}";
                }
            };
        /// <summary>
        /// Only logs the event and re-renders; no server call happens when editing starts.
        /// </summary>
        private void StartedEditingItem(CreditNoteDTO item)
        {
            _events.Insert(0, $"Event = StartedEditingItem, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
            StateHasChanged();
        }

        /// <summary>
        /// Cancelling only logs; any amount already written by the numeric cell stays in the row
        /// object.
        /// </summary>
        private void CanceledEditingItem(CreditNoteDTO item)
        {
            _events.Insert(0, $"Event = CanceledEditingItem, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
            StateHasChanged();
        }

        /// <summary>
        /// Sends an edited row back as a voucher update, but only for rows tied to a journal entry
        /// and with a positive editable amount.
        /// </summary>
        private async Task CommittedItemChanges(CreditNoteDTO item)
        {
            
            _events.Insert(0, $"Event = CommittedItemChanges, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
            
            // A zero JournalEntryId means the row has no voucher to update, so the user gets an
            // error and nothing is sent.
            if (item.JournalEntryId == 0)
            {
                snackbar.Add("Only Allowed Vouchers", Severity.Error);
            }
           
            else
            {
                // Only the id, date and amount are sent, so the update carries no other voucher
                // fields from this page.
                VoucherDTO add = new VoucherDTO()
                {
                    Id = item.JournalEntryId,
                    VoucherDate = item.DateTime,
                    Amount = item.AllowDebitAmountReadonly ? item.CreditAmount : item.DebitAmount
                };
                
                // Uses the same choice of side as the amount above; zero or negative values stop
                // the update and show an error instead.
                if ((item.AllowDebitAmountReadonly ? item.CreditAmount : item.DebitAmount) > 0)
                {
                    await httpContext.PutItem(add, "api/Vouchers/UpdateAsync");
                    snackbar.Add("Updated Successfully", Severity.Success);
                }
                else
                {
                    snackbar.Add("Please enter valid Debit or Credit Values", Severity.Error);
                }
                
                
            }
                
            // Runs on every path so the snackbar state and any changed row render together.
            StateHasChanged();
        }

        /// <summary>
        /// Loads the grid rows for the customer whose id follows "|#" in the selected text.
        /// </summary>
        private async Task Search()
        {
            // Returns without showing the overlay when there is no valid selection, leaving the
            // current rows in place.
            if (string.IsNullOrEmpty(selectedValue) || !selectedValue.Contains("|#"))
            {
                return;
            }
            isVisible = true;
            
            string customerId = selectedValue.Split("|#")[1];
            // Same parsing as in ReportCreditNoteAsync; a non-numeric id throws here before any
            // request is made.
            request.CustomerId = Convert.ToInt64(customerId);
            
            // The whole row set is replaced, so the grid, toolbar buttons and footer totals all
            // reflect this customer after the render below.
            Elements =await httpContext.GetListItems<CreditNoteDTO>("api/CreditNotes/GetListAsync/{customerId}".Replace("{customerId}", customerId.ToString()));
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Clears the stored customer id on request and re-renders; the autocomplete text and
        /// loaded rows are not touched.
        /// </summary>
        private void Reset()
        {
            isVisible = true;
            request.CustomerId = 0;
          

            StateHasChanged();
            isVisible = false;
        }
        /// <summary>
        /// Opens the AddOrUpdate dialog for the selected customer and, if it returns a voucher,
        /// posts it and reloads that customer's rows.
        /// </summary>
        private async Task CreateAsync()
        {
            if (string.IsNullOrEmpty(selectedValue) || !selectedValue.Contains("|#"))
            {
                return;
            }
            string customerId = selectedValue.Split("|#")[1];
            // The dialog gets an empty VoucherDTO to fill in and the customer id as the raw string
            // taken from the selection.
            DialogParameters dialogParameters = new DialogParameters
            {
                 
                 { "VoucherDTO", new VoucherDTO() },
                 {"CustomerId", customerId }
                
            };
            var dialog = _dialogService.Show<AddOrUpdate>("Add/Update Voucher", dialogParameters);
            // Execution pauses here until the dialog closes, so nothing below runs while it is
            // open.
            var result = await dialog.Result;

            // A dialog closed without data, such as a cancel, leaves the list and request
            // untouched.
            if (result.Data != null)
            {
                // The dialog's data is cast to VoucherDTO before posting.
                var newItem = await httpContext.PostItem(result.Data as VoucherDTO, "api/Vouchers/AddAsync");
                snackbar.Add("Created Successfully", Severity.Success);
                isVisible = true;
                request.CustomerId = Convert.ToInt64(customerId);
                // Reloads with the same route as Search so the new voucher appears in the grid and
                // in the footer totals.
                Elements = await httpContext.GetListItems<CreditNoteDTO>("api/CreditNotes/GetListAsync/{customerId}".Replace("{customerId}", customerId.ToString()));
                isVisible = false;
                StateHasChanged();
            }

        }
        private string _searchString;
       
        /// <summary>
        /// Shared by every server call on the page; it only affects the screen once a render
        /// happens after it changes.
        /// </summary>
        private bool isVisible;
        /// <summary>
        /// A default instance so the grid's settings-driven attributes can be read during the first
        /// render, before OnInitializedAsync replaces it.
        /// </summary>
        private SettingsViewModel settingsViewModel = new SettingsViewModel();
    }


}
