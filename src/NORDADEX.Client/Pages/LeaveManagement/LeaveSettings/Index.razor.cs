/*
 * Renders an authorized page that lists leave-settings records fetched from the API in a MudBlazor
 * data grid, with a live text search, add and edit dialogs, a delete confirmation and a per-row
 * active switch. On initialization the page first loads a SettingsViewModel, then fills Elements
 * through LoadData. Every create, update and delete goes through the AddOrUpdate dialog or a
 * message box, sends the change through the injected HttpClientBase and then reloads the whole
 * list. BuildRenderTree nests page, grid, item and panel, and the panel body is either a loading
 * spinner or the grid. The grid's rows come from the shared Elements field, filtered by the shared
 * _searchString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using MudBlazor;
using NORDADEX.Shared.Models;

using NORDADEX.Client.Components;
namespace NORDADEX.Client.Pages.LeaveManagement.LeaveSettings
{
    using Shared = NORDADEX.Shared;
    /// <summary>
    /// Only authenticated users can reach this route; Route makes the component addressable without
    /// a .razor markup file.
    /// </summary>
    [Authorize]
    [Route("/leave/LeaveSettings/index")]
    public class Index : ComponentBase
    {
        #region Properties
        
        [Inject] private NavigationManager NavigationHelper { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }
        /// <summary>
        /// Despite its name this is the injected HttpClientBase, and every API call on the page
        /// goes through it.
        /// </summary>
        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] IDialogService _dialogService { get; set; }
        /// <summary>
        /// Icons are raw SVG path markup strings, and the list is copied to an array each time the
        /// page renders.
        /// </summary>
        List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Home", href: "#", icon:  "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
            new BreadcrumbItem("Masters", href: "#", icon:  "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
            new BreadcrumbItem("LeaveSettings", href: "#", icon:  "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><g><path d=\"M21,3H3C1.9,3,1,3.9,1,5v8h2V5h18v16c1.1,0,2-0.9,2-2V5C23,3.9,22.1,3,21,3z\"/></g><g><circle cx=\"9\" cy=\"10\" r=\"4\"/></g><g><path d=\"M15.39,16.56C13.71,15.7,11.53,15,9,15c-2.53,0-4.71,0.7-6.39,1.56C1.61,17.07,1,18.1,1,19.22V22h16v-2.78 C17,18.1,16.39,17.07,15.39,16.56z\"/></g></g></g>"),       
        };
        /// <summary>
        /// Replaced in OnInitializedAsync by the API result and handed unchanged to every
        /// AddOrUpdate dialog; until that call finishes, a dialog would receive this empty
        /// instance.
        /// </summary>
        public SettingsViewModel settingsViewModel { get; set;} = new SettingsViewModel();
        /// <summary>
        /// Grid source, replaced wholesale by LoadData. It starts as an empty list rather than
        /// null, so the spinner branch in RenderPanelContent shows only when LoadData assigns null.
        /// </summary>
        private IEnumerable<Shared.Models.LeaveSettings> Elements = new List<Shared.Models.LeaveSettings>();
        /// <summary>
        /// Bound to the search box; null or whitespace makes _quickFilter accept every row.
        /// </summary>
        private string _searchString = null;

        /// <summary>
        /// Chooses the key that _sortBy returns: true selects Month, false selects CategoryId.
        /// </summary>
        private bool _sortNameByLength;
        /// <summary>
        /// Event log kept newest first, because entries are inserted at index 0.
        /// </summary>
        private List<string> _events = new();
        #endregion
        #region Events
            private HubConnection hubConnection;
            private Task SendMessage() => hubConnection.SendAsync("SendMessage");
            /// <summary>
            /// True only in the Connected state; Connecting, Reconnecting and Disconnected all give
            /// false.
            /// </summary>
            public bool IsConnected { get { return hubConnection.State == HubConnectionState.Connected; } } 
            public void Dispose()
            {
                hubConnection.DisposeAsync();
            } 
        #endregion
        #region Methods
        /// <summary>
        /// Opens the dialog in create mode with a blank DTO. A cancelled dialog yields null Data,
        /// so nothing is sent; otherwise the DTO is posted, the list is reloaded and only then is
        /// the success toast shown.
        /// </summary>
        private async Task CreateAsync()
        {
            // Both dates start at the current local time, and every count and id starts at 0; Id
            // and IsActive are left at their defaults.
            var parameters = new DialogParameters { { "settingsViewModel", settingsViewModel }, { "leaveSettingsDto", new LeaveSettingsDto { StartDate = DateTime.Now, EndDate = DateTime.Now, Month = 0, NoOfLeaves = 0, PerMonthOfLeaves = 0, LeaveTypeId = 0, CategoryId = 0, LevelId = 0 } }, };
            var lookData = await _dialogService.Show<AddOrUpdate>("Create", parameters).Result;
            if(lookData.Data is not null)
            {
                var response = lookData.Data as LeaveSettingsDto;
                await httpContext.PostItem(response, "api/LeaveSettings/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            } 
        }
        /// <summary>
        /// Copies the clicked row into a new LeaveSettingsDto, Id and IsActive included, so edits
        /// made in the dialog change that DTO and not the grid row. A non-null result is sent with
        /// PUT, the toast is shown and then the list is reloaded, the reverse of the order used in
        /// CreateAsync.
        /// </summary>
        public async Task UpdateAsync(Shared.Models.LeaveSettings models)
        {
            var parameters = new DialogParameters {
                { "settingsViewModel", settingsViewModel },
                { "leaveSettingsDto", new LeaveSettingsDto { Id = models.Id, StartDate = models.StartDate, EndDate = models.EndDate, Month = models.Month, NoOfLeaves = models.NoOfLeaves, PerMonthOfLeaves = models.PerMonthOfLeaves, LeaveTypeId = models.LeaveTypeId, CategoryId = models.CategoryId, LevelId = models.LevelId, IsActive = models.IsActive } }, };
            var lookData = await _dialogService.Show<AddOrUpdate>("Update", parameters).Result;
            if (lookData.Data is not null)
            {
                var response = lookData.Data as LeaveSettingsDto;
                await httpContext.PutItem(response,"api/LeaveSettings/UpdateAsync");
                snackbar.Add("Updated Successfully", Severity.Success);
                await LoadData();
            } 
        }
        /// <summary>
        /// Asks for confirmation, then deletes by id and reloads the list.
        /// </summary>
        private async Task DeleteAsync(Shared.Models.LeaveSettings models)
        {
            bool? result = await _dialogService.ShowMessageBox(
                    "Delete Confirmation",
                    "Deleting can not be undone!",
                    yesText: "Delete!", cancelText: "Cancel");
            // The message box gives true for Delete and no true value when it is cancelled or
            // dismissed; GetValueOrDefault turns null into false, so only an explicit Delete
            // proceeds.
            if(result.GetValueOrDefault())
            {
                // The id is substituted into the path template, so Id 42 gives
                // "api/LeaveSettings/DeleteAsync/42".
                await httpContext.DeleteItem("api/LeaveSettings/DeleteAsync/{id}".Replace("{id}", models.Id.ToString()));
                await LoadData();
                snackbar.Add("Record Deleted", Severity.Success);
            }

        }
        /// <summary>
        /// Each read of this property builds a new lambda that reads _sortNameByLength at call time
        /// and boxes the int key, for example Month 6 or CategoryId 3.
        /// </summary>
        private Func<LeaveSettingsDto, object> _sortBy => x =>
        {
            if (_sortNameByLength)
                 return x.Month;
            else
                return x.CategoryId; 
        };
        /// <summary>
        /// A case-insensitive substring match on three renderings of a row: Month as text,
        /// StartDate as dd-MM-yyyy and CreatedAt as dd-MM-yyyy with 12-hour time and the culture's
        /// AM/PM designator. A search of "12" matches Month 12 and also any row whose formatted
        /// dates contain "12" anywhere in the day, month, year or time.
        /// </summary>
        private Func<Shared.Models.LeaveSettings, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;
            if ($"{x.Month}".Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            if (x.StartDate.ToString("dd-MM-yyyy").Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            if (x.CreatedAt.ToString("dd-MM-yyyy hh:mm tt").Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            return false;
        };
        /// <summary>
        /// The calls run in sequence, so settingsViewModel is loaded before the list request
        /// starts.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();
        }
        /// <summary>
        /// Starts LoadData on a thread-pool task and returns at once, so the caller gets no task to
        /// await.
        /// </summary>
        private void CallLoadData()
        {
             Task.Run(async () =>
            {
                await LoadData();

            }); 
        }
        /// <summary>
        /// Fetches the full list in one call; paging and filtering happen afterwards in the grid on
        /// the client. When an EventCallback handler awaits this, Blazor re-renders after the
        /// handler's task completes.
        /// </summary>
        protected async Task LoadData()
        {
            Elements = await httpContext.GetListItems<Shared.Models.LeaveSettings>("api/LeaveSettings/GetListAsync");
        }
        #endregion  
          
        /// <summary>
        /// Logs the row index and the row serialized to JSON.
        /// </summary>
        private void RowClicked(DataGridRowClickEventArgs<Shared.Models.LeaveSettings> args)
        {
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }
        /// <summary>
        /// Logs the whole selected set serialized as one JSON array.
        /// </summary>
        private void SelectedItemsChanged(HashSet<Shared.Models.LeaveSettings> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
        }

        #region Layout
        /// <summary>
        /// Builds the markup by hand. Sequence numbers are fixed per source position, which is what
        /// Blazor's diffing matches on, and each nested RenderFragment starts its own numbering.
        /// The nesting is BlazePage, then a full-width MudItem inside a MudGrid, then a BlazePanel
        /// whose actions and body come from the two methods below.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazePage>(0);
            builder.AddAttribute(1, "Title", "LeaveSettings");
            builder.AddAttribute(2, "Breadcrumbs", _breadcrumbItems.ToArray());
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(pageBuilder =>
            {
                pageBuilder.OpenComponent<MudGrid>(4);
                pageBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<MudItem>(6);
                    gridBuilder.AddAttribute(7, "sm", 12);
                    gridBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        itemBuilder.OpenComponent<BlazePanel>(9);
                        // Counts the rows by enumerating Elements: five rows give "LeaveSettings
                        // (5)", and null gives 0.
                        itemBuilder.AddAttribute(10, "Title", $"LeaveSettings ({Elements?.Count() ?? 0})");
                        itemBuilder.AddAttribute(11, "PanelActionsSpacing", 4);
                        itemBuilder.AddAttribute(12, "PanelActionsTemplate", (RenderFragment)RenderPanelActions);
                        itemBuilder.AddAttribute(13, "ChildContent", (RenderFragment)RenderPanelContent);
                        itemBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                pageBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Immediate makes ValueChanged fire on every keystroke rather than on blur. The callback
        /// stores the text, and EventCallback re-renders the component, so the grid re-filters as
        /// the user types.
        /// </summary>
        private void RenderPanelActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudInput<string>>(0);
            builder.AddAttribute(1, "Immediate", true);
            builder.AddAttribute(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "Placeholder", "Type to search");
            builder.AddAttribute(4, "Margin", Margin.Dense);
            builder.AddAttribute(5, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
            builder.AddAttribute(6, "Value", _searchString);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
            builder.CloseComponent();

            builder.OpenComponent<BlazeButton>(8);
            builder.AddAttribute(9, "Color", Color.Info);
            builder.AddAttribute(10, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>");
            // The Add button starts CreateAsync, and the EventCallback awaits it before
            // re-rendering.
            builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
            builder.AddAttribute(12, "Text", "Add");
            builder.CloseComponent();
        }

        private void RenderPanelContent(RenderTreeBuilder builder)
        {
            // The early return keeps the spinner and the grid from appearing together.
            if (Elements == null)
            {
                builder.OpenComponent<MudStack>(0);
                builder.AddAttribute(1, "Class", "flex mx-auto opacity-60");
                builder.AddAttribute(2, "Row", true);
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(stackBuilder =>
                {
                    stackBuilder.AddMarkupContent(4, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                    stackBuilder.OpenComponent<MudText>(5);
                    stackBuilder.AddAttribute(6, "Class", "my-auto");
                    stackBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(8, "Loading Data")));
                    stackBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                return;
            }

            // The grid receives all of Elements plus the quick-filter delegate. Multiple sort mode
            // is set, but every column below turns sorting off, and the pager pages the filtered
            // rows on the client.
            builder.OpenComponent<MudDataGrid<Shared.Models.LeaveSettings>>(9);
            builder.AddAttribute(10, "Elevation", 0);
            builder.AddAttribute(11, "Items", Elements);
            builder.AddAttribute(12, "Filterable", false);
            builder.AddAttribute(13, "QuickFilter", _quickFilter);
            builder.AddAttribute(14, "SortMode", SortMode.Multiple);
            builder.AddAttribute(15, "Groupable", false);
            builder.AddAttribute(16, "Hover", true);
            builder.AddAttribute(17, "Columns", (RenderFragment)RenderColumns);
            builder.AddAttribute(18, "PagerContent", (RenderFragment)(pagerBuilder =>
            {
                pagerBuilder.OpenComponent<MudDataGridPager<Shared.Models.LeaveSettings>>(19);
                pagerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Defines five template columns, each with Sortable set to false; cells are rendered by
        /// hand instead of being bound to properties.
        /// </summary>
        private void RenderColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TemplateColumn<Shared.Models.LeaveSettings>>(0);
            builder.AddAttribute(1, "Title", "StartDate");
            builder.AddAttribute(2, "Sortable", false);
            builder.AddAttribute(3, "Filterable", false);
            builder.AddAttribute(4, "CellTemplate", (RenderFragment<CellContext<Shared.Models.LeaveSettings>>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(5, "p");
                cellBuilder.AddAttribute(6, "style", "font-weight:600;font-size:14px;");
                cellBuilder.AddContent(7, context.Item.StartDate.ToString("dd-MM-yyyy"));
                cellBuilder.CloseElement();
                cellBuilder.OpenComponent<MudSpacer>(8);
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<Shared.Models.LeaveSettings>>(9);
            builder.AddAttribute(10, "Title", "Month");
            builder.AddAttribute(11, "Sortable", false);
            builder.AddAttribute(12, "Filterable", false);
            builder.AddAttribute(13, "CellTemplate", (RenderFragment<CellContext<Shared.Models.LeaveSettings>>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(14, "p");
                cellBuilder.AddAttribute(15, "style", "font-weight:600;font-size:14px;");
                cellBuilder.AddContent(16, context.Item.Month);
                cellBuilder.CloseElement();
                cellBuilder.OpenComponent<MudSpacer>(17);
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<Shared.Models.LeaveSettings>>(18);
            builder.AddAttribute(19, "Title", "Status");
            builder.AddAttribute(20, "Sortable", false);
            builder.AddAttribute(21, "Filterable", false);
            builder.AddAttribute(22, "CellTemplate", (RenderFragment<CellContext<Shared.Models.LeaveSettings>>)(context => cellBuilder =>
            {
                cellBuilder.OpenComponent<MudSwitch<bool>>(23);
                cellBuilder.AddAttribute(24, "Color", Color.Success);
                cellBuilder.AddAttribute(25, "UncheckedColor", Color.Error);
                cellBuilder.AddAttribute(26, "Value", context.Item.IsActive);
                // Toggling updates the row object in place before the DTO is built, so the PUT
                // carries the new IsActive value. No reload or toast follows, and the switch keeps
                // its new position because the row itself changed.
                cellBuilder.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<bool>(this, async value =>
                {
                    context.Item.IsActive = value;
                    var models = context.Item;
                    await httpContext.PutItem(new LeaveSettingsDto { Id = models.Id, StartDate = models.StartDate, EndDate = models.EndDate, Month = models.Month, NoOfLeaves = models.NoOfLeaves, PerMonthOfLeaves = models.PerMonthOfLeaves, LeaveTypeId = models.LeaveTypeId, CategoryId = models.CategoryId, LevelId = models.LevelId, IsActive = models.IsActive }, "api/LeaveSettings/UpdateAsync");
                }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<Shared.Models.LeaveSettings>>(28);
            builder.AddAttribute(29, "Title", "Notes");
            builder.AddAttribute(30, "Sortable", false);
            builder.AddAttribute(31, "Filterable", false);
            builder.AddAttribute(32, "CellTemplate", (RenderFragment<CellContext<Shared.Models.LeaveSettings>>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(33, "p");
                cellBuilder.AddAttribute(34, "style", "font-weight:600;font-size:14px;");
                // Shows the record's creation time in the same format the quick filter searches,
                // so text copied from this cell matches its row.
                cellBuilder.AddContent(35, context.Item.CreatedAt.ToString("dd-MM-yyyy hh:mm tt"));
                cellBuilder.CloseElement();
                cellBuilder.OpenComponent<MudSpacer>(36);
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<Shared.Models.LeaveSettings>>(37);
            builder.AddAttribute(38, "Title", "Actions");
            builder.AddAttribute(39, "Sortable", false);
            // Replaces the plain title with a centered label.
            builder.AddAttribute(40, "HeaderTemplate", (RenderFragment<HeaderContext<Shared.Models.LeaveSettings>>)(context => headerBuilder =>
            {
                headerBuilder.OpenComponent<MudStack>(41);
                headerBuilder.AddAttribute(42, "Class", "mx-auto");
                headerBuilder.AddAttribute(43, "ChildContent", (RenderFragment)(stackBuilder => stackBuilder.AddMarkupContent(44, "Actions")));
                headerBuilder.CloseComponent();
            }));
            builder.AddAttribute(45, "CellTemplate", (RenderFragment<CellContext<Shared.Models.LeaveSettings>>)(context => cellBuilder =>
            {
                cellBuilder.OpenComponent<MudStack>(46);
                cellBuilder.AddAttribute(47, "ChildContent", (RenderFragment)(outerBuilder =>
                {
                    outerBuilder.OpenComponent<MudStack>(48);
                    outerBuilder.AddAttribute(49, "Class", "mx-auto");
                    outerBuilder.AddAttribute(50, "Row", true);
                    outerBuilder.AddAttribute(51, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.OpenComponent<MudIconButton>(52);
                        // Each lambda captures its own row's context.Item, so the buttons act on
                        // that row, and returning the Task lets the EventCallback await the dialog
                        // flow before re-rendering.
                        buttonBuilder.AddAttribute(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                        buttonBuilder.AddAttribute(54, "Size", Size.Small);
                        buttonBuilder.AddAttribute(55, "Color", Color.Success);
                        buttonBuilder.AddAttribute(56, "Variant", Variant.Filled);
                        buttonBuilder.AddAttribute(57, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                        buttonBuilder.AddAttribute(58, "DropShadow", false);
                        buttonBuilder.AddAttribute(59, "Class", "my-auto");
                        buttonBuilder.CloseComponent();

                        buttonBuilder.OpenComponent<MudIconButton>(60);
                        // Same pattern as the edit button; the confirmation prompt comes from
                        // DeleteAsync.
                        buttonBuilder.AddAttribute(61, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                        buttonBuilder.AddAttribute(62, "Size", Size.Small);
                        buttonBuilder.AddAttribute(63, "Color", Color.Error);
                        buttonBuilder.AddAttribute(64, "Variant", Variant.Filled);
                        buttonBuilder.AddAttribute(65, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                        buttonBuilder.AddAttribute(66, "DropShadow", false);
                        buttonBuilder.AddAttribute(67, "Class", "my-auto");
                        buttonBuilder.CloseComponent();
                    }));
                    outerBuilder.CloseComponent();
                }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
        #endregion
    }

}
