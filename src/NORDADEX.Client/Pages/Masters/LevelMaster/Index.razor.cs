/*
 * Shows LevelMaster records in a MudBlazor data grid whose whole tree is built in C# through
 * RenderTreeBuilder rather than Razor markup. On initialization it fetches the settings and then
 * the record list into Elements, which drives the panel title, the grid rows and the loading view.
 * Add, edit and delete buttons open dialogs. After a confirmed dialog the code calls the
 * LevelMaster API and reloads Elements. The search box writes _searchString, which the grid's
 * quick filter reads on every render, and the status switch sends a change straight to the API
 * without a reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using MudBlazor;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Masters.LevelMaster
{
    using Shared = NORDADEX.Shared;
    /// <summary>
    /// Only authenticated users can open the page, and the route attribute maps it to the given
    /// path.
    /// </summary>
    [Authorize]
    [Route("/Masters/LevelMaster/index")]
    public class Index : ComponentBase
    {
        #region Injections and Properties

        [Inject]
        private NavigationManager NavigationHelper { get; set; }

        [Inject]
        private ISnackbar snackbar { get; set; }

        [Inject]
        private HttpClientBase httpContext { get; set; }

        [Inject]
        private IDialogService _dialogService { get; set; }

        /// <summary>
        /// Icons after the first are raw SVG path markup that MudBlazor draws inside its own svg
        /// element. The list is copied to an array on every render.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new()
        {
            new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
            new BreadcrumbItem("Masters", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
            new BreadcrumbItem("LevelMaster", href: "#", icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2l-5.5 9h11z\"/><circle cx=\"17.5\" cy=\"17.5\" r=\"4.5\"/><path d=\"M3 13.5h8v8H3z\"/>")
        };

        /// <summary>
        /// Replaced in OnInitializedAsync by the settings fetched from the API, then handed to the
        /// AddOrUpdate dialog on both create and update.
        /// </summary>
        public SettingsViewModel settingsViewModel { get; set; } = new();

        /// <summary>
        /// Starts as an empty list, so the first render shows a grid with no rows and the title
        /// "LevelMaster (0)". The loading view appears only if a fetch sets this to null.
        /// </summary>
        private IEnumerable<Shared.Models.LevelMaster> Elements = new List<Shared.Models.LevelMaster>();

        /// <summary>
        /// Handlers insert at index 0, so the newest event is always first.
        /// </summary>
        private List<string> _events = new List<string>();
        #endregion

        #region Layout

        /// <summary>
        /// Sequence numbers are constants, so the diff matches frames across renders. Each nested
        /// RenderFragment gets its own builder, which is why numbering restarts inside lambdas.
        /// sm=12 makes the single item span the full grid width.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazePage>(0);
            builder.AddAttribute(1, "Title", "LevelMaster");
            builder.AddAttribute(2, "Breadcrumbs", _breadcrumbItems.ToArray());
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<MudGrid>(4);
                page.AddAttribute(5, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(6);
                    grid.AddAttribute(7, "sm", 12);
                    grid.AddAttribute(8, "ChildContent", (RenderFragment)RenderPanel);
                    grid.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderPanel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazePanel>(0);
            // Count() enumerates Elements on every render. The null-conditional makes the count 0
            // while Elements is null.
            builder.AddAttribute(1, "Title", $"LevelMaster ({Elements?.Count() ?? 0})");
            builder.AddAttribute(2, "PanelActionsSpacing", 4);
            builder.AddAttribute(3, "PanelActionsTemplate", (RenderFragment)RenderPanelActions);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderPanelContent);
            builder.CloseComponent();
        }

        private void RenderPanelActions(RenderTreeBuilder builder)
        {
            // Immediate makes every keystroke raise ValueChanged instead of waiting for blur. The
            // callback is created with this as receiver, so the page re-renders and the grid
            // re-runs _quickFilter against the new _searchString.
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
            // EventCallback awaits CreateAsync and re-renders this page when it completes, so the
            // reloaded Elements appears.
            builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
            builder.AddAttribute(12, "Text", "Add");
            builder.CloseComponent();
        }

        private void RenderPanelContent(RenderTreeBuilder builder)
        {
            // The early return keeps the grid out of the tree while there is no list, so the grid
            // and the spinner never render together.
            if (Elements == null)
            {
                builder.OpenComponent<MudStack>(0);
                builder.AddAttribute(1, "Class", "flex mx-auto opacity-60");
                builder.AddAttribute(2, "Row", true);
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(loading =>
                {
                    loading.AddMarkupContent(4, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                    loading.OpenComponent<MudText>(5);
                    loading.AddAttribute(6, "Class", "my-auto");
                    loading.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(8, "Loading Data")));
                    loading.CloseComponent();
                }));
                builder.CloseComponent();
                return;
            }

            // Per-column filtering is off, and rows are narrowed only by the quick filter
            // delegate. The pager uses its default settings.
            builder.OpenComponent<MudDataGrid<Shared.Models.LevelMaster>>(10);
            builder.AddAttribute(11, "Elevation", 0);
            builder.AddAttribute(12, "Items", Elements);
            builder.AddAttribute(13, "Filterable", false);
            builder.AddAttribute(14, "QuickFilter", _quickFilter);
            builder.AddAttribute(15, "SortMode", SortMode.Multiple);
            builder.AddAttribute(16, "Groupable", false);
            builder.AddAttribute(17, "Dense", true);
            builder.AddAttribute(18, "Columns", (RenderFragment)RenderColumns);
            builder.AddAttribute(19, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudDataGridPager<Shared.Models.LevelMaster>>(20);
                pager.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TemplateColumn<Shared.Models.LevelMaster>>(0);
            builder.AddAttribute(1, "Title", "LevelMasterList");
            builder.AddAttribute(2, "Sortable", (bool?)false);
            builder.AddAttribute(3, "Filterable", (bool?)false);
            builder.AddAttribute(4, "CellTemplate", (RenderFragment<CellContext<Shared.Models.LevelMaster>>)(context => cell =>
            {
                cell.OpenElement(5, "p");
                cell.AddAttribute(6, "style", "font-weight:600;font-size:14px;");
                // Shows the name upper-cased without changing the stored value, so "Senior"
                // displays as "SENIOR".
                cell.AddContent(7, context.Item.Name.ToUpper());
                cell.CloseElement();
                cell.OpenComponent<MudSpacer>(8);
                cell.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<Shared.Models.LevelMaster>>(10);
            builder.AddAttribute(11, "Title", "Status");
            builder.AddAttribute(12, "Sortable", (bool?)false);
            builder.AddAttribute(13, "Filterable", (bool?)false);
            builder.AddAttribute(14, "CellTemplate", (RenderFragment<CellContext<Shared.Models.LevelMaster>>)(context => cell =>
            {
                cell.OpenComponent<MudSwitch<bool>>(15);
                cell.AddAttribute(16, "Color", Color.Success);
                cell.AddAttribute(17, "UncheckedColor", Color.Error);
                cell.AddAttribute(18, "Value", context.Item.IsActive);
                // The row's IsActive is set before the request, so the switch shows the new state
                // at once. The PUT carries a new DTO built from the row's Id and Name plus the new
                // value. Elements is not reloaded afterwards.
                cell.AddAttribute(19, "ValueChanged", EventCallback.Factory.Create<bool>(this, async value =>
                {
                    context.Item.IsActive = value;
                    await httpContext.PutItem<Shared.DTO.LevelMasterDto>(new LevelMasterDto { Id = context.Item.Id, Name = context.Item.Name, IsActive = value }, "api/LevelMaster/UpdateAsync");
                }));
                cell.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<Shared.Models.LevelMaster>>(20);
            builder.AddAttribute(21, "Title", "Notes");
            builder.AddAttribute(22, "Sortable", (bool?)false);
            builder.AddAttribute(23, "Filterable", (bool?)false);
            builder.AddAttribute(24, "CellTemplate", (RenderFragment<CellContext<Shared.Models.LevelMaster>>)(context => cell =>
            {
                cell.OpenElement(25, "p");
                cell.AddAttribute(26, "style", "font-weight:600;font-size:14px;");
                // Displays the row's CreatedAt value under the "Notes" title.
                cell.AddContent(27, context.Item.CreatedAt);
                cell.CloseElement();
                cell.OpenComponent<MudSpacer>(28);
                cell.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<Shared.Models.LevelMaster>>(30);
            builder.AddAttribute(31, "Title", "Actions");
            builder.AddAttribute(32, "Sortable", (bool?)false);
            // The custom header replaces the default title so "Actions" can be centered with
            // mx-auto.
            builder.AddAttribute(33, "HeaderTemplate", (RenderFragment<HeaderContext<Shared.Models.LevelMaster>>)(context => header =>
            {
                header.OpenComponent<MudStack>(34);
                header.AddAttribute(35, "Class", "mx-auto");
                header.AddAttribute(36, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(37, "Actions")));
                header.CloseComponent();
            }));
            builder.AddAttribute(38, "CellTemplate", (RenderFragment<CellContext<Shared.Models.LevelMaster>>)(context => cell =>
            {
                cell.OpenComponent<MudStack>(39);
                cell.AddAttribute(40, "ChildContent", (RenderFragment)(outer =>
                {
                    outer.OpenComponent<MudStack>(41);
                    outer.AddAttribute(42, "Class", "mx-auto");
                    outer.AddAttribute(43, "Row", true);
                    outer.AddAttribute(44, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<MudIconButton>(45);
                        // Each cell's lambda captures its own context, so the button edits the row
                        // it was rendered in.
                        buttons.AddAttribute(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                        buttons.AddAttribute(47, "Size", Size.Small);
                        buttons.AddAttribute(48, "Color", Color.Success);
                        buttons.AddAttribute(49, "Variant", Variant.Filled);
                        buttons.AddAttribute(50, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                        buttons.AddAttribute(51, "DropShadow", false);
                        buttons.AddAttribute(52, "Class", "my-auto");
                        buttons.CloseComponent();

                        buttons.OpenComponent<MudIconButton>(53);
                        // Passes the clicked row to DeleteAsync, which asks for confirmation
                        // before anything is sent.
                        buttons.AddAttribute(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                        buttons.AddAttribute(55, "Size", Size.Small);
                        buttons.AddAttribute(56, "Color", Color.Error);
                        buttons.AddAttribute(57, "Variant", Variant.Filled);
                        buttons.AddAttribute(58, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                        buttons.AddAttribute(59, "DropShadow", false);
                        buttons.AddAttribute(60, "Class", "my-auto");
                        buttons.CloseComponent();
                    }));
                    outer.CloseComponent();
                }));
                cell.CloseComponent();
            }));
            builder.CloseComponent();
        }

        #endregion

        #region Create and Update Operation

        /// <summary>
        /// Opens the dialog with a blank-named DTO. Awaiting Result suspends the method until the
        /// dialog closes.
        /// </summary>
        private async Task CreateAsync()
        {
            var parameters = new DialogParameters
            {
                { "settingsViewModel", settingsViewModel },
                { "levelMasterDto", new LevelMasterDto{ Name = "" } }
            };

            var dialog = await _dialogService.Show<AddOrUpdate>("Create", parameters).Result;
            // Null Data means the dialog was cancelled, so nothing is fetched or saved.
            if (dialog.Data != null)
            {
                var model = dialog.Data as Shared.DTO.LevelMasterDto;

                // Refetches the list so the duplicate check compares against the server's current
                // rows, not the cached grid. Elements is refreshed even when the create is then
                // rejected.
                Elements = await httpContext.GetListItems<Shared.Models.LevelMaster>("api/LevelMaster/GetListAsync");

                // The comparison is case-insensitive through ToLower. For example, entering
                // "senior" when "SENIOR" exists shows the error and posts nothing.
                if (Elements.Any(x => x.Name.ToLower() == model?.Name.ToLower()))
                {
                    snackbar.Add("Name  Already Exist", Severity.Error);
                }
                else
                {
                    // The list is reloaded after the post so the new row appears. The success
                    // snackbar is added only after the reload finishes.
                    await httpContext.PostItem<Shared.DTO.LevelMasterDto>(dialog.Data as Shared.DTO.LevelMasterDto, "api/LevelMaster/AddAsync");
                    await LoadData();
                    snackbar.Add("Created Successfully", Severity.Success);
                }
            }
        }

        /// <summary>
        /// The dialog gets a new DTO filled from the row, not the row itself, so dialog edits do
        /// not touch the grid item until a reload.
        /// </summary>
        public async Task UpdateAsync(Shared.Models.LevelMaster e)
        {
            var parameters = new DialogParameters
            {
                { "settingsViewModel", settingsViewModel },
                { "levelMasterDto", new LevelMasterDto{ Id = e.Id, Name = e.Name ,
                    IsActive = e.IsActive} }
            };

            var dialog = await _dialogService.Show<AddOrUpdate>("Update", parameters).Result;
            if (dialog.Data != null)
            {
                var model = dialog.Data as Shared.DTO.LevelMasterDto;

                Elements = await httpContext.GetListItems<Shared.Models.LevelMaster>("api/LevelMaster/GetListAsync");

                // Rows with the same Id are excluded, so a record can keep its own name or change
                // its case. For example, Id 5 "Junior" renamed to "junior" passes, but it fails if
                // another Id already holds "JUNIOR".
                if (Elements.Any(x => x.Name.ToLower() == model?.Name.ToLower() && x.Id != model?.Id))
                {
                    snackbar.Add("Name Already Exist", Severity.Error);
                }
                else
                {
                    // In this method the snackbar is added before the reload, which is the reverse
                    // of the create path.
                    await httpContext.PutItem<Shared.DTO.LevelMasterDto>(dialog.Data as Shared.DTO.LevelMasterDto, "api/LevelMaster/UpdateAsync");
                    snackbar.Add("Updated Successfully", Severity.Success);
                    await LoadData();
                }
            }
        }

        #endregion

        #region Delete Operation

        private async Task DeleteAsync(Shared.Models.LevelMaster e)
        {
            // ShowMessageBox yields a nullable bool. Cancel gives false and closing the box
            // another way gives null.
            var result = await _dialogService.ShowMessageBox(
            "Delete Confirmation",
            "Deleting can not be undone!",
            yesText: "Delete!", cancelText: "Cancel");

            // Only an explicit true deletes, so cancelling or dismissing leaves the record
            // untouched.
            if (result == true)
            {
                // The row's Id is substituted into the route template. For example, Id 7 becomes
                // "api/LevelMaster/DeleteAsync/7".
                await httpContext.DeleteItem("api/LevelMaster/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));
                await LoadData();

                snackbar.Add("Record Deleted", Severity.Success);
            }
        }

        #endregion

        #region Filteration

        /// <summary>
        /// Returns a boxed key: the name's length when _sortNameByLength is set, otherwise the name
        /// itself. For example, "Lead" sorts by 4 in length mode and by "Lead" otherwise. The
        /// delegate is recreated on each access and reads the flag at call time.
        /// </summary>
        private Func<LevelMasterDto, object> _sortBy => x =>
        {
            if (_sortNameByLength)
                return x.Name.Length;
            else
                return x.Name;
        };

        private bool _sortNameByLength;
        private string _searchString;

        /// <summary>
        /// A null, empty or whitespace search keeps every row. Otherwise a row stays when its Name
        /// contains the text in any case. For example, "ior" keeps both "Senior" and "JUNIOR".
        /// </summary>
        private Func<Shared.Models.LevelMaster, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            if (x.Name.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;           
            return false;
        };

        #endregion

        #region Execute Code and Load Data

        /// <summary>
        /// Settings are awaited before the list, and the two requests run one after the other.
        /// Blazor renders once the first await yields, so the page first appears with the initial
        /// empty list.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();
        }

        /// <summary>
        /// Starts LoadData on the thread pool without awaiting it. Nothing here requests a
        /// re-render, so the grid updates only on the next render.
        /// </summary>
        private void CallLoadData()
        {
            Task.Run(() => LoadData());
        }

        /// <summary>
        /// Replaces Elements as a whole rather than merging. Callers that are event handlers get a
        /// re-render when their callback completes.
        /// </summary>
        protected async Task LoadData()
        {
            Elements = await httpContext.GetListItems<Shared.Models.LevelMaster>("api/LevelMaster/GetListAsync");
        }

        #endregion

        #region SignaIR Operations

        private HubConnection hubConnection;

        /// <summary>
        /// Invokes the hub method "SendMessage" with no arguments and returns the send task to the
        /// caller.
        /// </summary>
        private Task SendMessage() => hubConnection.SendAsync("SendMessage");

        /// <summary>
        /// True only when the connection's state is exactly Connected. Connecting and Reconnecting
        /// both report false.
        /// </summary>
        public bool IsConnected => hubConnection.State == HubConnectionState.Connected;

        public void Dispose()
        {
            // The task returned by DisposeAsync is discarded, so Dispose returns before disposal
            // completes.
            _ = hubConnection.DisposeAsync();
        }

        #endregion

        #region DataGrid Events
        private void RowClicked(DataGridRowClickEventArgs<Shared.Models.LevelMaster> args)
        {
            // Records the row index and the clicked item serialized as JSON, newest first.
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }

        private void SelectedItemsChanged(HashSet<Shared.Models.LevelMaster> items)
        {
            // Serializes the whole current selection set, so each entry reflects every selected
            // row and not just the one that changed.
            _events.Insert(0, "Event = SelectedItemsChanged, Data = " + System.Text.Json.JsonSerializer.Serialize(items));
        }
        #endregion
    }
}
