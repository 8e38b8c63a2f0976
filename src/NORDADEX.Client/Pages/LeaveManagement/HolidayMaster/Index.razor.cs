/*
 * Shows the holiday records from the API in a searchable MudBlazor data grid, building the whole
 * UI in code through RenderTreeBuilder instead of markup. OnInitializedAsync fetches the settings
 * and then the holiday list into Elements. BuildRenderTree nests page, grid, item and panel, and
 * the panel shows either a loading indicator or the grid, whose quick filter reads _searchString.
 * Add, Edit and Delete open dialogs, send the change through the injected HttpClientBase, and
 * refill Elements through LoadData so the next render shows the server's list.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using NORDADEX.Client;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.LeaveManagement.HolidayMaster
{
    using HolidayMaster = NORDADEX.Shared.Models.HolidayMaster;

    /// <summary>
    /// Authorize requires an authenticated user before this page at /Leave/Holiday/index is
    /// rendered.
    /// </summary>
    [Authorize]
    [Route("/Leave/Holiday/index")]
    public class Index : ComponentBase
    {
        [Inject] private NavigationManager NavigationHelper { get; set; }
        [Inject] ISnackbar snackbar { get; set; }
        /// <summary>
        /// Shared API client behind every GET, POST, PUT and DELETE on this page.
        /// </summary>
        [Inject] HttpClientBase httpContext { get; set; }
        [Inject] IDialogService _dialogService { get; set; }
        /// <summary>
        /// Trail handed to BlazePage; the second and third entries pass inline SVG markup as their
        /// icon instead of a MudBlazor icon constant.
        /// </summary>
        List<BreadcrumbItem> _breadcrumbItems = new()
        {
            new BreadcrumbItem("Home",href: "#", icon: Icons.Material.Filled.Home),
            new BreadcrumbItem("Masters",href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
            new BreadcrumbItem("Holiday",href: "#", icon: "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M8.58 10H1l6.17 4.41L4.83 22 11 17.31 17.18 22l-2.35-7.59L21 10h-7.58L11 2l-2.42 8zm12.78 12-1.86-6.01L23.68 13h-3.44l-3.08 2.2 1.46 4.72L21.36 22zM17 8l-1.82-6-1.04 3.45.77 2.55H17z\"/>")
        };
        /// <summary>
        /// Filled on init and passed unchanged into both the Create and Update dialogs.
        /// </summary>
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
        /// <summary>
        /// Starts as an empty list, so the first render shows an empty grid titled "Holiday (0)"
        /// rather than the loading indicator; every fetch replaces it wholesale.
        /// </summary>
        private IEnumerable<HolidayMaster> Elements = new List<HolidayMaster>();
        /// <summary>
        /// Bound to the search box; null or whitespace turns the quick filter off.
        /// </summary>
        private string _searchString;
        private bool _sortNameByLength;
        /// <summary>
        /// Newest entries go to index 0, written by RowClicked and SelectedItemsChanged.
        /// </summary>
        private List<string> _events = new List<string>();

        /// <summary>
        /// Typed on HolidayMasterDto rather than the grid's HolidayMaster; returns the name's
        /// length when _sortNameByLength is set, otherwise the name itself.
        /// </summary>
        private Func<HolidayMasterDto, object> _sortBy => x =>
        {
            if (_sortNameByLength)
                return x.Holiday.Length;
            else
                return x.Holiday;
        };

        /// <summary>
        /// Case-insensitive substring match on Holiday, e.g. a search of "YEAR" keeps "New Year".
        /// </summary>
        private Func<HolidayMaster, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            if (x.Holiday.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        };

        /// <summary>
        /// Every Open/AddAttribute call carries a literal sequence number that must stay the same
        /// between renders so Blazor's diff can match frames; each nested RenderFragment gets its
        /// own builder and numbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazePage>(0);
            builder.AddAttribute(1, "Title", "Holiday");
            builder.AddAttribute(2, "Breadcrumbs", _breadcrumbItems.ToArray());
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudGrid>(4);
                grid.AddAttribute(5, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudItem>(6);
                    item.AddAttribute(7, "sm", 12);
                    // BuildPanel is handed over as a RenderFragment, so it runs when MudItem
                    // renders its content.
                    item.AddAttribute(8, "ChildContent", (RenderFragment)BuildPanel);
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildPanel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazePanel>(9);
            // Count() walks the whole sequence; a null Elements gives 0.
            builder.AddAttribute(10, "Title", $"Holiday ({Elements?.Count() ?? 0})");
            builder.AddAttribute(11, "PanelActionsSpacing", 4);
            builder.AddAttribute(12, "PanelActionsTemplate", (RenderFragment)BuildPanelActions);
            // Sequence 27 continues after 13–26, which the actions fragment uses, keeping the
            // hand-written numbers from overlapping.
            builder.AddAttribute(27, "ChildContent", (RenderFragment)BuildPanelContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Immediate makes ValueChanged fire on each keystroke; because the callback is created
        /// with this as receiver, the component re-renders after _searchString is set, and the grid
        /// re-applies _quickFilter.
        /// </summary>
        private void BuildPanelActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudInput<string>>(13);
            builder.AddAttribute(14, "Immediate", true);
            builder.AddAttribute(15, "Variant", Variant.Outlined);
            builder.AddAttribute(16, "Placeholder", "Type to search");
            builder.AddAttribute(17, "Margin", Margin.Dense);
            builder.AddAttribute(18, "AdornmentIcon", Icons.Material.Rounded.Search);
            builder.AddAttribute(19, "Value", _searchString);
            builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
            builder.CloseComponent();

            builder.OpenComponent<BlazeButton>(22);
            builder.AddAttribute(23, "Color", Color.Info);
            builder.AddAttribute(24, "Icon", Icons.Material.Rounded.Add);
            // CreateAsync runs as an EventCallback, so the page re-renders once the whole create
            // flow has finished.
            builder.AddAttribute(25, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
            builder.AddAttribute(26, "Text", "Add");
            builder.CloseComponent();
        }

        private void BuildPanelContent(RenderTreeBuilder builder)
        {
            // Elements is null only if a fetch returned null, since it starts as an empty list.
            if (Elements == null)
            {
                builder.OpenComponent<MudStack>(28);
                builder.AddAttribute(29, "Class", "flex mx-auto opacity-60");
                builder.AddAttribute(30, "Row", true);
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(loading =>
                {
                    loading.AddMarkupContent(32, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                    loading.OpenComponent<MudText>(33);
                    loading.AddAttribute(34, "Class", "my-auto");
                    loading.AddAttribute(35, "ChildContent", (RenderFragment)(text => text.AddContent(36, "Loading Data")));
                    loading.CloseComponent();
                }));
                builder.CloseComponent();
                return;
            }

            // Filterable false hides column filters, but QuickFilter still narrows the rows;
            // SortMode is Multiple while every column here sets Sortable false.
            builder.OpenComponent<MudDataGrid<HolidayMaster>>(37);
            builder.AddAttribute(38, "Elevation", 0);
            builder.AddAttribute(39, "Items", Elements);
            builder.AddAttribute(40, "Filterable", false);
            builder.AddAttribute(41, "QuickFilter", _quickFilter);
            builder.AddAttribute(42, "SortMode", SortMode.Multiple);
            builder.AddAttribute(43, "Groupable", false);
            builder.AddAttribute(44, "Dense", true);
            builder.AddAttribute(45, "Columns", (RenderFragment)BuildColumns);
            // Sequence 122 sits past the numbers used by the columns fragment.
            builder.AddAttribute(122, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudDataGridPager<HolidayMaster>>(123);
                pager.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each column is wrapped in OpenRegion so its inner numbers can restart at 0; the outer
        /// numbers 46, 57, 68, 79 and 90 must stay distinct.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder builder)
        {
            AddTextColumn(builder, 46, "HolidayList", item => item.Holiday.ToUpper());
            // Day-month-year with two-digit day and month, e.g. day 5 of month 3 shows as "05-03-"
            // followed by the four-digit year.
            AddTextColumn(builder, 57, "Date", item => item.Date.ToString("dd-MM-yyyy"));

            builder.OpenRegion(68);
            builder.OpenComponent<TemplateColumn<HolidayMaster>>(0);
            builder.AddAttribute(1, "Title", "Status");
            builder.AddAttribute(2, "Sortable", false);
            builder.AddAttribute(3, "Filterable", false);
            // The switch sets IsActive on the row first, so it shows the new state at once, then
            // PUTs a DTO copied from the row with LeaveTypeId null; the list is not reloaded
            // afterwards.
            builder.AddAttribute(4, "CellTemplate", (RenderFragment<CellContext<HolidayMaster>>)(context => cell =>
            {
                cell.OpenComponent<MudSwitch<bool>>(0);
                cell.AddAttribute(1, "Color", Color.Success);
                cell.AddAttribute(2, "UncheckedColor", Color.Error);
                cell.AddAttribute(3, "Value", context.Item.IsActive);
                cell.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, async value =>
                {
                    context.Item.IsActive = value;
                    await httpContext.PutItem<HolidayMasterDto>(new HolidayMasterDto() { Id = context.Item.Id, Date = context.Item.Date, Holiday = context.Item.Holiday, LeaveTypeId = null, IsActive = value }, "api/HolidayMaster/UpdateAsync");
                }));
                cell.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();

            // hh:mm tt is a 12-hour clock with AM/PM, so 14:05 shows as "02:05 PM".
            AddTextColumn(builder, 79, "Notes", item => item.CreatedAt.ToString("dd-MM-yyyy hh:mm tt"));

            builder.OpenRegion(90);
            builder.OpenComponent<TemplateColumn<HolidayMaster>>(0);
            builder.AddAttribute(1, "Title", "Actions");
            builder.AddAttribute(2, "Sortable", false);
            // Custom header only to centre the "Actions" title.
            builder.AddAttribute(3, "HeaderTemplate", (RenderFragment<HeaderContext<HolidayMaster>>)(context => header =>
            {
                header.OpenComponent<MudStack>(0);
                header.AddAttribute(1, "Class", "mx-auto");
                header.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(3, "Actions")));
                header.CloseComponent();
            }));
            builder.AddAttribute(4, "CellTemplate", (RenderFragment<CellContext<HolidayMaster>>)(context => cell =>
            {
                cell.OpenComponent<MudStack>(0);
                cell.AddAttribute(1, "ChildContent", (RenderFragment)(outer =>
                {
                    outer.OpenComponent<MudStack>(2);
                    outer.AddAttribute(3, "Class", "mx-auto");
                    outer.AddAttribute(4, "Row", true);
                    outer.AddAttribute(5, "ChildContent", (RenderFragment)(buttons =>
                    {
                        // The lambdas capture context.Item, so each row's buttons act on that
                        // row's record.
                        AddIconButton(buttons, 6, () => UpdateAsync(context.Item), Color.Success, Icons.Material.Filled.Edit);
                        AddIconButton(buttons, 7, () => DeleteAsync(context.Item), Color.Error, Icons.Material.Filled.Delete);
                    }));
                    outer.CloseComponent();
                }));
                cell.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds a non-sortable, non-filterable column whose cell is a bold paragraph holding
        /// text(item), followed by a MudSpacer.
        /// </summary>
        private static void AddTextColumn(RenderTreeBuilder builder, int sequence, string title, Func<HolidayMaster, string> text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TemplateColumn<HolidayMaster>>(0);
            builder.AddAttribute(1, "Title", title);
            builder.AddAttribute(2, "Sortable", false);
            builder.AddAttribute(3, "Filterable", false);
            builder.AddAttribute(4, "CellTemplate", (RenderFragment<CellContext<HolidayMaster>>)(context => cell =>
            {
                cell.OpenElement(0, "p");
                cell.AddAttribute(1, "style", "font-weight:600;font-size:14px;");
                cell.AddContent(2, text(context.Item));
                cell.CloseElement();
                cell.OpenComponent<MudSpacer>(3);
                cell.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps the Func&lt;Task&gt; in an EventCallback&lt;MouseEventArgs&gt;, dropping the mouse
        /// arguments; the page re-renders after the returned task completes.
        /// </summary>
        private void AddIconButton(RenderTreeBuilder builder, int sequence, Func<Task> onClick, Color color, string icon)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudIconButton>(0);
            builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(2, "Size", Size.Small);
            builder.AddAttribute(3, "Color", color);
            builder.AddAttribute(4, "Variant", Variant.Filled);
            builder.AddAttribute(5, "Icon", icon);
            builder.AddAttribute(6, "DropShadow", false);
            builder.AddAttribute(7, "Class", "my-auto");
            builder.CloseComponent();
            builder.CloseRegion();
        }

        protected override async Task OnInitializedAsync()
        {
            // Settings are fetched before the list, so they are in place by the time the dialogs
            // can be opened from the loaded grid.
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();

        }
        private void CallLoadData()
        {
            // Starts LoadData on the thread pool without awaiting it; nothing here asks for a
            // render when it finishes.
            Task.Run(async () => { await LoadData(); });
        }
        protected async Task LoadData()
        {
            // Replaces Elements; the caller's render after its await is what makes the new rows
            // appear.
            Elements = await httpContext.GetListItems<HolidayMaster>($"api/HolidayMaster/GetListAsync");
        }
        /// <summary>
        /// Opens AddOrUpdate with a blank DTO dated now; a null dialog Data is treated as a cancel.
        /// </summary>
        private async Task CreateAsync()
        {
            var parameters = new DialogParameters();
            parameters.Add("settingsViewModel", settingsViewModel);
            parameters.Add("holidayMasterDto", new HolidayMasterDto() { Date = DateTime.Now, Holiday = "", LeaveTypeId = null });
            var dialog = await _dialogService.Show<AddOrUpdate>("Create", parameters).Result;
            if (dialog.Data != null)
            {
                var model = dialog.Data as HolidayMasterDto;
                // Re-fetches the list so the duplicate check runs against the server's current
                // records.
                Elements = await httpContext.GetListItems<HolidayMaster>("api/HolidayMaster/GetListAsync");
                // Duplicate means the same name ignoring case, the same Date including its time
                // part, and a different Id; e.g. an existing "Diwali" with Id 7 blocks a new
                // "diwali" with Id 0 on the same DateTime, and nothing is posted.
                if (Elements.Any(x => x.Holiday.ToLower()== model?.Holiday.ToLower() && x.Date == model?.Date && x.Id != model?.Id))
                {
                    snackbar.Add("Holiday  Already Exist", Severity.Error);
                }
                else
                {
                    // POST, then reload, then report success.
                    var result = await httpContext.PostItem<HolidayMasterDto>(dialog.Data as HolidayMasterDto, "api/HolidayMaster/AddAsync");
                    await LoadData();
                    snackbar.Add("Created Successfully", Severity.Success);
                }
            }

        }
        /// <summary>
        /// Same flow as CreateAsync, but the dialog starts from a copy of the row, so editing the
        /// DTO never touches the grid item.
        /// </summary>
        public async Task UpdateAsync(HolidayMaster e)
        {
            var parameters = new DialogParameters();
            parameters.Add("settingsViewModel", settingsViewModel);
            parameters.Add("holidayMasterDto", new HolidayMasterDto() { Id = e.Id, Date = e.Date, Holiday = e.Holiday, LeaveTypeId = null,IsActive=e.IsActive });
            var dialog = await _dialogService.Show<AddOrUpdate>("Update", parameters).Result;
            if (dialog.Data != null)
            {
                var model = dialog.Data as HolidayMasterDto;
                Elements = await httpContext.GetListItems<HolidayMaster>("api/HolidayMaster/GetListAsync");
                // x.Id != model.Id excludes the record being edited, so saving it with an
                // unchanged name and date passes the check.
                if (Elements.Any(x =>x.Holiday.ToLower() == model?.Holiday.ToLower() && x.Date == model?.Date && x.Id != model?.Id))
                {
                    snackbar.Add("Holiday Already Exist", Severity.Error);
                }
                else
                {
                    var result = await httpContext.PutItem<HolidayMasterDto>(dialog.Data as HolidayMasterDto, $"api/HolidayMaster/UpdateAsync");
                    // The message shows before the reload, so it appears while the grid still
                    // holds the list fetched for the duplicate check.
                    snackbar.Add("Updated Successfully", Severity.Success);
                    await LoadData();
                    
                }
            }

        }
        private async Task DeleteAsync(HolidayMaster e)
        {
            // ShowMessageBox gives true for Delete and false or null for Cancel or dismissal; only
            // true deletes.
            bool? result = await _dialogService.ShowMessageBox("Delete Confirmation", $"Deleting can not be undone!", yesText: "Delete!", cancelText: "Cancel");
            if (result == true)
            {
                // The "{id}" placeholder is replaced with the row's Id, so Id 12 gives
                // "api/HolidayMaster/DeleteAsync/12".
                await httpContext.DeleteItem($"api/HolidayMaster/DeleteAsync/" + "{id}".Replace("{id}", e.Id.ToString()));
                await LoadData();
                snackbar.Add("Record Deleted", Severity.Success);
            }
        }
        Microsoft.AspNetCore.SignalR.Client.HubConnection hubConnection;

        /// <summary>
        /// Invokes the hub method "SendMessage" with no arguments.
        /// </summary>
        private Task SendMessage() => hubConnection.SendAsync("SendMessage");

        public bool IsConnected => hubConnection.State == HubConnectionState.Connected;

        public void Dispose()
        {
            // DisposeAsync is started but not awaited.
            hubConnection.DisposeAsync();
        }
        private void RowClicked(DataGridRowClickEventArgs<HolidayMaster> args)
        {
            // Prepends the row index and a JSON snapshot of the clicked item.
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
        }

        private void SelectedItemsChanged(HashSet<HolidayMaster> items)
        {
            // Prepends the whole selected set serialized as a JSON array.
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = " + JsonSerializer.Serialize(items));
        }

    }

}
