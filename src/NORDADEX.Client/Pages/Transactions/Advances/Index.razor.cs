/*
 * Shows advance journal entries in a MudBlazor data grid whose markup is built by hand in
 * BuildRenderTree rather than from Razor. On initialization it loads the user's role permissions
 * and settings, then the entry list, which LoadData places in Elements for the grid to bind.
 * Create, update and delete each open a dialog or message box, send the result through the
 * injected HTTP wrapper, then call LoadData again to refresh the grid. The toolbar search box
 * writes _searchString, which the quick-filter delegate reads for every row. Report requests fetch
 * a file and pass it to a JavaScript function, and row clicks and selection changes are recorded
 * in an in-memory event list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using NORDADEX.Client;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using Index = NORDADEX.Client.Pages.Transactions.Advances.Index;


namespace NORDADEX.Client.Pages.Transactions.Advances
{
    /// <summary>
    /// The page is reachable only by authorized users, at the route given on the next line.
    /// </summary>
    [Authorize]
    [Route("/transactions/advances/index")]
    public class Index : ComponentBase
    {
        [Inject] ISnackbar snackbar { get; set; }
        /// <summary>
        /// Every API call on this page goes through this wrapper: permission loading, list and item
        /// reads, posts, puts and deletes.
        /// </summary>
        [Inject] HttpClientBase httpContext { get; set; }
        [Inject] IDialogService _dialogService { get; set; }
        List<CustomerDetail> customerDetails = new();
        List<SiteLocations> customerSites = new();
        /// <summary>
        /// Null until the user types in the toolbar search field, which makes the quick filter
        /// accept every row.
        /// </summary>
        private string _searchString;
        private bool _sortNameByLength;
        #region Filter
        /// <summary>
        /// The grid calls this delegate once per row. It returns true on the first matching check,
        /// in this order: customer name, site name, type plus code, then date.
        /// </summary>
        private Func<JournalEntries, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            // Name matching is case-insensitive because both sides are lowercased. A missing
            // CustomerDetail yields "", which cannot contain a non-empty search, so that row falls
            // through to the next check.
            if ((x.CustomerDetail?.CustomerName.ToLower() ?? "").Contains(_searchString.ToLower()))
                return true;

            if ((x.SiteLocations?.SiteName.ToLower() ?? "").Contains(_searchString.ToLower()))
                return true;

            // The search text is not lowercased here, so this check is case-sensitive, unlike the
            // name and site checks.
            if ((x.Type + string.Format("{0:00000}", x.Code)).Contains(_searchString))
                return true;

            // The date is compared as ddMMyyyy digits. For example, 5 March 2024 becomes
            // "05032024", so searching "032024" matches every entry dated in March 2024.
            if ((x.Date.ToString("ddMMyyyy") ?? "").Contains(_searchString.ToLower()))
                return true;

            // No field matched the search text, so the grid hides this row.
            return false;
        };

        #endregion

        #region Layout
        /// <summary>
        /// Sequence numbers must stay fixed for each position in the code so the Blazor diff can
        /// match old and new frames. Each nested RenderFragment gets its own builder, which is why
        /// numbering restarts at 0 inside each lambda.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDataGrid<JournalEntries>>(0);
            builder.AddAttribute(1, "Dense", true);
            builder.AddAttribute(2, "MultiSelection", true);
            // The grid reads whatever Elements holds at render time. LoadData replaces the whole
            // list, and the next render shows the new rows.
            builder.AddAttribute(3, "Items", Elements);
            builder.AddAttribute(4, "SortMode", SortMode.Multiple);
            builder.AddAttribute(5, "Filterable", true);
            // The delegate is passed rather than a computed list, so filtering follows
            // _searchString on every render with no extra state.
            builder.AddAttribute(6, "QuickFilter", _quickFilter);
            builder.AddAttribute(7, "Hideable", true);
            // Creating callbacks with this as the receiver makes the component re-render after
            // RowClicked or SelectedItemsChanged runs.
            builder.AddAttribute(8, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<JournalEntries>>(this, RowClicked));
            builder.AddAttribute(9, "SelectedItemsChanged", EventCallback.Factory.Create<HashSet<JournalEntries>>(this, SelectedItemsChanged));
            builder.AddAttribute(10, "Bordered", true);
            builder.AddAttribute(11, "ToolBarContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<MudText>(0);
                toolbar.AddAttribute(1, "Typo", Typo.h6);
                toolbar.AddAttribute(2, "ChildContent", (RenderFragment)(title =>
                {
                    title.AddContent(0, "Advances");
                }));
                toolbar.CloseComponent();
                toolbar.OpenComponent<MudSpacer>(3);
                toolbar.CloseComponent();
                toolbar.OpenComponent<MudTextField<string>>(4);
                toolbar.AddAttribute(5, "Margin", Margin.Dense);
                toolbar.AddAttribute(6, "Placeholder", "Search");
                toolbar.AddAttribute(7, "Adornment", Adornment.Start);
                toolbar.AddAttribute(8, "Immediate", true);
                toolbar.AddAttribute(9, "AdornmentIcon", Icons.Material.Filled.Search);
                toolbar.AddAttribute(10, "IconSize", Size.Small);
                toolbar.AddAttribute(11, "Class", "mt-0");
                toolbar.AddAttribute(12, "Value", _searchString);
                // With Immediate set, this runs on every keystroke instead of on blur. The
                // EventCallback re-renders the page, so the grid applies the new filter at once.
                toolbar.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _searchString = value; }));
                toolbar.CloseComponent();
                toolbar.OpenComponent<MudButton>(14);
                // Opens the empty create dialog. On confirmation it posts the data and reloads the
                // list.
                toolbar.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateAsync));
                toolbar.AddAttribute(16, "ChildContent", (RenderFragment)(text => text.AddContent(17, "Add")));
                toolbar.CloseComponent();
            }));
            builder.AddAttribute(12, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<TemplateColumn<JournalEntries>>(0);
                columns.AddAttribute(1, "Title", "Amount");
                columns.AddAttribute(2, "Sortable", (bool?)false);
                columns.AddAttribute(3, "Filterable", (bool?)false);
                columns.AddAttribute(4, "CellTemplate", (RenderFragment<CellContext<JournalEntries>>)(context => cell =>
                {
                    // A zero amount leaves the cell blank instead of showing the currency symbol
                    // with 0.
                    if (context.Item.Amount != 0)
                    {
                        cell.OpenComponent<MudText>(0);
                        cell.AddAttribute(1, "Style", "text-align:end");
                        cell.AddAttribute(2, "Class", "mud-td-column-bold");
                        cell.AddAttribute(3, "ChildContent", (RenderFragment)(text =>
                        {
                            // AddMarkupContent is used so the non-breaking space entity is emitted
                            // as markup instead of being escaped as literal text.
                            text.AddMarkupContent(0, "₹&nbsp;");
                            text.AddContent(1, context.Item.Amount);
                        }));
                        cell.CloseComponent();
                    }
                }));
                columns.CloseComponent();

                columns.OpenComponent<TemplateColumn<JournalEntries>>(5);
                columns.AddAttribute(6, "Title", "Mode");
                columns.AddAttribute(7, "Sortable", (bool?)false);
                columns.AddAttribute(8, "Filterable", (bool?)false);
                columns.AddAttribute(9, "CellTemplate", (RenderFragment<CellContext<JournalEntries>>)(context => cell =>
                {
                    // Only the exact string "Cash" gets the paid style. Any other code, including
                    // null, gets the pending style, and the text shown is the code itself.
                    if (context.Item.Code == "Cash")
                    {
                        cell.OpenElement(0, "div");
                        cell.AddAttribute(1, "class", "d-inline pa-2 mud-column-status-paid");
                        cell.AddContent(2, context.Item.Code);
                        cell.CloseElement();
                    }
                    else
                    {
                        // This branch uses sequence numbers 3 to 5, distinct from the other
                        // branch, so the diff treats the two div shapes as different frames.
                        cell.OpenElement(3, "div");
                        cell.AddAttribute(4, "class", "d-inline pa-2 mud-column-status-pending");
                        cell.AddContent(5, context.Item.Code);
                        cell.CloseElement();
                    }
                }));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<JournalEntries, DateTime>>(10);
                columns.AddAttribute(11, "Property", (System.Linq.Expressions.Expression<Func<JournalEntries, DateTime>>)(x => x.Date));
                columns.AddAttribute(12, "Title", "Date");
                columns.AddAttribute(13, "Sortable", (bool?)false);
                columns.AddAttribute(14, "Filterable", (bool?)false);
                // Renders dates such as 5 March 2024 as 05-Mar-2024.
                columns.AddAttribute(15, "Format", "dd-MMM-yyyy");
                columns.CloseComponent();

                columns.OpenComponent<TemplateColumn<JournalEntries>>(16);
                columns.AddAttribute(17, "Title", "Reference");
                columns.AddAttribute(18, "Sortable", (bool?)false);
                columns.AddAttribute(19, "Filterable", (bool?)false);
                columns.AddAttribute(20, "CellTemplate", (RenderFragment<CellContext<JournalEntries>>)(context => cell =>
                {
                    cell.OpenComponent<MudContainer>(0);
                    cell.AddAttribute(1, "Class", "d-flex justify-left mb-2");
                    cell.AddAttribute(2, "ChildContent", (RenderFragment)(container =>
                    {
                        // Shows the draft code of the linked invoice detail, or nothing when the
                        // entry has no linked detail.
                        container.AddContent(0, context.Item.CenteringInvoiceDetails?.DraftCode);
                    }));
                    cell.CloseComponent();
                }));
                columns.CloseComponent();

                columns.OpenComponent<TemplateColumn<JournalEntries>>(21);
                columns.AddAttribute(22, "Title", "Customer/Site");
                columns.AddAttribute(23, "Sortable", (bool?)false);
                columns.AddAttribute(24, "Filterable", (bool?)false);
                columns.AddAttribute(25, "CellTemplate", (RenderFragment<CellContext<JournalEntries>>)(context => cell =>
                {
                    // Renders the customer name followed by the contact number in parentheses,
                    // with the site name in italics on a second line.
                    cell.OpenElement(0, "p");
                    cell.AddAttribute(1, "style", "font-weight:400;font-size:14px;");
                    cell.AddContent(2, context.Item.CustomerDetail.CustomerName);
                    cell.AddContent(3, " (");
                    cell.AddContent(4, context.Item.CustomerDetail.ContactNumber);
                    cell.AddContent(5, ")");
                    cell.CloseElement();
                    cell.OpenComponent<MudSpacer>(6);
                    cell.CloseComponent();
                    cell.OpenElement(7, "p");
                    cell.AddAttribute(8, "style", "font-style: italic");
                    cell.AddContent(9, context.Item.SiteLocations.SiteName);
                    cell.CloseElement();
                }));
                columns.CloseComponent();

                columns.OpenComponent<TemplateColumn<JournalEntries>>(26);
                columns.AddAttribute(27, "Title", "Action");
                columns.AddAttribute(28, "Sortable", (bool?)false);
                columns.AddAttribute(29, "Filterable", (bool?)false);
                columns.AddAttribute(30, "CellTemplate", (RenderFragment<CellContext<JournalEntries>>)(context => cell =>
                {
                    cell.OpenComponent<MudContainer>(0);
                    cell.AddAttribute(1, "Class", "d-flex justify-center mb-2");
                    cell.AddAttribute(2, "ChildContent", (RenderFragment)(actions =>
                    {
                        // Edit and delete both need their permission flag, a linked invoice
                        // detail, and a detail Status other than 2. Entries with no linked detail
                        // never show these two buttons.
                        if (rolePermission.AdvanceEdit && context.Item.CenteringInvoiceDetails != null && context.Item.CenteringInvoiceDetails.Status != 2)
                        {
                            actions.OpenComponent<MudIconButton>(0);
                            // The lambda captures this row's item, so each button acts on its own
                            // entry.
                            actions.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                            actions.AddAttribute(2, "Size", Size.Small);
                            actions.AddAttribute(3, "Variant", Variant.Filled);
                            actions.AddAttribute(4, "Color", Color.Info);
                            actions.AddAttribute(5, "Icon", Icons.Material.Filled.Edit);
                            actions.CloseComponent();
                        }
                        if (rolePermission.AdvanceDelete && context.Item.CenteringInvoiceDetails != null && context.Item.CenteringInvoiceDetails.Status != 2)
                        {
                            actions.OpenComponent<MudIconButton>(6);
                            actions.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                            actions.AddAttribute(8, "Size", Size.Small);
                            actions.AddAttribute(9, "Variant", Variant.Filled);
                            actions.AddAttribute(10, "Color", Color.Error);
                            actions.AddAttribute(11, "Icon", Icons.Material.Filled.Delete);
                            actions.CloseComponent();
                        }
                        // The report button depends only on the permission flag, not on the
                        // invoice detail or its status.
                        if (rolePermission.AdvanceReport)
                        {
                            actions.OpenComponent<MudIconButton>(12);
                            // ReportAsync returns void, so this callback does not await it. The
                            // grid re-renders before the report request finishes, and ReportAsync
                            // handles its own errors.
                            actions.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ReportAsync(context.Item); }));
                            actions.AddAttribute(14, "Size", Size.Small);
                            actions.AddAttribute(15, "Variant", Variant.Filled);
                            actions.AddAttribute(16, "Color", Color.Success);
                            actions.AddAttribute(17, "Icon", Icons.Material.Filled.Print);
                            actions.CloseComponent();
                        }
                    }));
                    cell.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            // Adds paging controls below the grid, with a custom label for the rows-per-page
            // selector.
            builder.AddAttribute(13, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudDataGridPager<JournalEntries>>(0);
                pager.AddAttribute(1, "RowsPerPageString", "Rows Per Page");
                pager.CloseComponent();
            }));
            builder.CloseComponent();
        }
        #endregion

        /// <summary>
        /// The dialog gets an empty DTO to fill in. A dialog that returns no data, such as a
        /// cancelled one, skips the post, the reload and the message.
        /// </summary>
        async Task CreateAsync()
        {
            var parameters = new DialogParameters();
            parameters.Add("customerAdvanceDto", new CustomerAdvanceDto());

            var instanceResult = await _dialogService.Show<AddOrUpdate>("Create", parameters).Result;
            if (instanceResult.Data != null)
            {
                // The result is not checked before the reload and the success message run.
                await httpContext.PostItem<CustomerAdvanceDto>(instanceResult.Data as CustomerAdvanceDto, "api/CustomerAdvance/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }

        /// <summary>
        /// Copies the row into a DTO for the dialog. A null CenteringInvoiceDetailId becomes 0, and
        /// the Id is carried through so the put targets the same record.
        /// </summary>
        public async Task UpdateAsync(JournalEntries advance)
        {
            var parameters = new DialogParameters();
            parameters.Add("customerAdvanceDto", new CustomerAdvanceDto
            {
                id = advance.Id,
                CustomerId = advance.CustomerId,
                AdvanceDate = advance.Date,
                Amount = advance.Amount,
                CustomerSiteId = advance.SiteLocationId,
                Code = advance.Code,
                Description = advance.Description,
                IsActive = advance.IsActive,
                IsDeleted = advance.IsDeleted,
                CenteringInvoiceDetailId = advance.CenteringInvoiceDetailId ?? 0,
                PayerName = advance.PayerName,
                InOut =advance.InOut,
            });
           
            var instanceResult = await _dialogService.Show<AddOrUpdate>("Update", parameters).Result;
            if (instanceResult.Data != null)
            {
                await httpContext.PutItem<CustomerAdvanceDto>(instanceResult.Data as CustomerAdvanceDto, "api/CustomerAdvance/UpdateAsync");
                // Unlike create, the success message is shown before the list reloads.
                snackbar.Add("Updated Successfully", Severity.Success);
                await LoadData();
            }
        }

        private async Task DeleteAsync(JournalEntries advance)
        {
            // Returns true only when the user clicks Delete. Cancel or dismissing the box gives
            // false or null, and both skip deletion.
            bool? result = await _dialogService.ShowMessageBox("Delete Confirmation", "Deleting can not be undone!", yesText: "Delete!",cancelText: "Cancel");
            if(result == true)
            {
                // The interpolation yields the literal text "{id}", which Replace then
                // substitutes. For example, Id 42 gives api/CustomerAdvance/DeleteAsync/42.
                await httpContext.DeleteItem($"api/CustomerAdvance/DeleteAsync/{"{id}"}".Replace("{id}", advance.Id.ToString()));
                await LoadData();
                snackbar.Add("Record Deleted", Severity.Success);
            }
        }

        /// <summary>
        /// Starts empty so the grid has a list to render before the first load finishes.
        /// </summary>
        private IEnumerable<JournalEntries> Elements = new List<JournalEntries>();
        SettingsViewModel settingsViewModel = new SettingsViewModel(); 
        /// <summary>
        /// The default object stays in place until OnInitializedAsync replaces it. Buttons rendered
        /// before that use its default flag values.
        /// </summary>
        public RolePermission rolePermission = new RolePermission();
        /// <summary>
        /// Blazor renders once at the first incomplete await, so the grid first appears empty with
        /// default permissions. It renders again after this method completes, with the loaded
        /// permissions and rows.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            rolePermission = await httpContext.LoadPermissionData();
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();
        }
        /// <summary>
        /// Replaces Elements without calling StateHasChanged. Callers rely on the lifecycle or
        /// event callback that invoked them to re-render afterwards.
        /// </summary>
        protected async Task LoadData()
        {
            Elements = await httpContext.GetListItems<JournalEntries>("api/CustomerAdvance/GetListAsync");
        }

        [Inject] private IJSRuntime JS { get; set; }
        /// <summary>
        /// The route is built by replacing placeholders, so entry 42 requests
        /// api/CustomerAdvance/ReportAsync/42/type/CAV/reporttitle/ADVANCE STATEMENT. Because the
        /// method is async void, the catch block keeps failures from escaping to the caller.
        /// </summary>
        public async void ReportAsync(JournalEntries advance)
        {
            try
            {
                HttpFileDTO result = await httpContext.GetItem<HttpFileDTO>($"api/CustomerAdvance/ReportAsync/{"{id}"}/type/{"{type}"}/reporttitle/{"{title}"}"
                     .Replace("{id}", advance.Id.ToString()).Replace("{type}", "CAV").Replace("{title}", "ADVANCE STATEMENT"));
                // The file bytes go to JavaScript as a base64 string along with the file name. A
                // null result throws here and is caught below.
                await JS.InvokeVoidAsync("jsOpenIntoNewTab", result.FileName, Convert.ToBase64String(result.FileData));
            }
            catch (Exception)
            {
                // Any failure here shows the same message, whether from the HTTP call, a missing
                // result or the JavaScript call.
                snackbar.Add("Report could not be loaded", Severity.Error);
            }

        }
        #region EVENTS


        /// <summary>
        /// Inserting at index 0 keeps the newest event first. The list grows by one entry for each
        /// row click or selection change.
        /// </summary>
        private List<string> _events = new();
        private void RowClicked(DataGridRowClickEventArgs<JournalEntries> args)
        {
            // Serializes the whole clicked item to JSON with System.Text.Json, together with its
            // row index.
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }

        private void SelectedItemsChanged(HashSet<JournalEntries> items)
        {
            // Serializes the full current selection each time it changes, not just the item that
            // was added or removed.
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
        }


        #endregion
    }
}
