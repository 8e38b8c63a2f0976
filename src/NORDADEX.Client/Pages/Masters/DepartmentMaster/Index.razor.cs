/*
 * Shows the department list page as a hand-built Blazor render tree. A page shell with breadcrumbs
 * wraps a panel whose header holds a live search box and an Add button, and whose body is either a
 * loading indicator or a data grid of departments. On initialization it fetches settings and then
 * the department list through the injected HTTP client, and the Elements field is shared state
 * read by the panel title count, the quick filter and the grid. Create, edit and delete open
 * dialogs, send the change to the API and reload the list; create and edit first re-fetch the list
 * to reject duplicate names. Flipping a row's status switch updates that row and sends an update
 * straight away.
 */
namespace NORDADEX.Client.Pages.Masters.DepartmentMaster
{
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

    /// <summary>
    /// The Route attribute makes the page reachable at this path, and the Authorize attribute puts
    /// it behind the app's authorization setup.
    /// </summary>
    [Authorize]
    [Route("/Masters/Department/index")]
    public class Index : ComponentBase
    {
        [Inject]
        NavigationManager NavigationHelper { get; set; }

        [Inject] private ISnackbar snackbar {get; set; }
        [Inject] private HttpClientBase httpContext {get; set; }

        [Inject] IDialogService _dialogService { get; set; }
        

        /// <summary>
        /// Three fixed breadcrumb entries handed to the page shell; the first uses a library icon
        /// and the other two carry inline SVG markup as their icon.
        /// </summary>
        List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>()
        {
            new("Home", href: "#", icon: Icons.Material.Filled.Home),
            new("Masters", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
            new("Department", href: "#", icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11.99 2c-5.52 0-10 4.48-10 10s4.48 10 10 10 10-4.48 10-10-4.48-10-10-10zm3.61 6.34c1.07 0 1.93.86 1.93 1.93 0 1.07-.86 1.93-1.93 1.93-1.07 0-1.93-.86-1.93-1.93-.01-1.07.86-1.93 1.93-1.93zm-6-1.58c1.3 0 2.36 1.06 2.36 2.36 0 1.3-1.06 2.36-2.36 2.36s-2.36-1.06-2.36-2.36c0-1.31 1.05-2.36 2.36-2.36zm0 9.13v3.75c-2.4-.75-4.3-2.6-5.14-4.96 1.05-1.12 3.67-1.69 5.14-1.69.53 0 1.2.08 1.9.22-1.64.87-1.9 2.02-1.9 2.68zM11.99 20c-.27 0-.53-.01-.79-.04v-4.07c0-1.42 2.94-2.13 4.4-2.13 1.07 0 2.92.39 3.84 1.15-1.17 2.97-4.06 5.09-7.45 5.09z\"/>")
        };

        /// <summary>
        /// Starts as a fresh instance and is replaced by the server copy in OnInitializedAsync; it
        /// is passed into both the create and the update dialog.
        /// </summary>
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        /// <summary>
        /// Starts as an empty list rather than null, so before the first fetch finishes the grid
        /// renders with no rows; the loading indicator in RenderPanelContent shows only while this
        /// is null.
        /// </summary>
        private IEnumerable<DepartmentMaster> Elements = new List<DepartmentMaster>();
        /// <summary>
        /// Log lines from RowClicked and SelectedItemsChanged, inserted at index 0 so the newest
        /// entry comes first.
        /// </summary>
        private List<string> _events = new();
        /// <summary>
        /// Chooses the key that _sortBy returns: name length when true, the name itself when false.
        /// </summary>
        private bool _sortNameByLength;
        /// <summary>
        /// Bound two ways to the search input and read by _quickFilter on every grid render.
        /// </summary>
        private string _searchString;

        /// <summary>
        /// Sort key selector that returns an int or a string depending on _sortNameByLength; for a
        /// department named "Sales" it yields 5 when the flag is set and "Sales" otherwise.
        /// </summary>
        private Func<DepartmentMasterDto, object> _sortBy => x =>
        {
            if (_sortNameByLength)
                return x.Name.Length;
            else
                return x.Name;
        };

        /// <summary>
        /// Grid quick filter: a null, empty or whitespace search keeps every row; otherwise a row
        /// is kept when its Name contains the search text ignoring case, so "ACC" keeps "Accounts".
        /// </summary>
        private Func<DepartmentMaster, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            if (x.Name.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        };

        /// <summary>
        /// Builds the page frame by frame: BlazePage, then a MudGrid holding one full-width (sm 12)
        /// MudItem, then a BlazePanel whose header and body come from RenderPanelActions and
        /// RenderPanelContent. Sequence numbers are fixed constants so the renderer can match
        /// frames between renders, and they keep rising across the helper fragments.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazePage>(0);
            builder.AddAttribute(1, "Title", "Department");
            builder.AddAttribute(2, "Breadcrumbs", _breadcrumbItems.ToArray());
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<MudGrid>(4);
                page.AddAttribute(5, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(6);
                    grid.AddAttribute(7, "sm", 12);
                    grid.AddAttribute(8, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<BlazePanel>(9);
                        // Count of the current list in the title, falling back to 0 when Elements
                        // is null; with seven departments loaded it reads "Department (7)".
                        item.AddAttribute(10, "Title", $"Department ({Elements?.Count() ?? 0})");
                        item.AddAttribute(11, "PanelActionsSpacing", 4);
                        item.AddAttribute(12, "PanelActionsTemplate", (RenderFragment)RenderPanelActions);
                        item.AddAttribute(27, "ChildContent", (RenderFragment)RenderPanelContent);
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Header actions: a search input and an Add button. Immediate makes the input raise
        /// ValueChanged on every keystroke; the callback stores the text in _searchString, and
        /// because the EventCallback targets this component it re-renders, passing the filter to
        /// the grid again so rows narrow as the user types.
        /// </summary>
        private void RenderPanelActions(RenderTreeBuilder actions)
        {
            actions.OpenComponent<MudInput<string>>(13);
            actions.AddAttribute(14, "Immediate", true);
            actions.AddAttribute(15, "Variant", Variant.Outlined);
            actions.AddAttribute(16, "Placeholder", "Type to search");
            actions.AddAttribute(17, "Margin", Margin.Dense);
            actions.AddAttribute(18, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
            actions.AddAttribute(19, "Value", _searchString);
            actions.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
            actions.CloseComponent();
            actions.AddMarkupContent(21, " ");
            actions.OpenComponent<BlazeButton>(22);
            actions.AddAttribute(23, "Color", Color.Info);
            actions.AddAttribute(24, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>");
            // The Add button runs CreateAsync, which opens the create dialog.
            actions.AddAttribute(25, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
            actions.AddAttribute(26, "Text", "Add");
            actions.CloseComponent();
        }

        /// <summary>
        /// Chooses between a spinner with "Loading Data" while Elements is null and the department
        /// grid otherwise; the early return keeps the grid from being built in the loading case.
        /// </summary>
        private void RenderPanelContent(RenderTreeBuilder content)
        {
            if (Elements == null)
            {
                content.OpenComponent<MudStack>(28);
                content.AddAttribute(29, "Class", "flex mx-auto opacity-60");
                content.AddAttribute(30, "Row", true);
                content.AddAttribute(31, "ChildContent", (RenderFragment)(loading =>
                {
                    loading.AddMarkupContent(32, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div> ");
                    loading.OpenComponent<MudText>(33);
                    loading.AddAttribute(34, "Class", "my-auto");
                    loading.AddAttribute(35, "ChildContent", (RenderFragment)(text => text.AddContent(36, "Loading Data")));
                    loading.CloseComponent();
                }));
                content.CloseComponent();
                return;
            }

            // The grid takes Elements as its rows and _quickFilter as its filter. Built-in column
            // filtering and grouping are off, multi-column sorting is on, the columns come from
            // RenderColumns and a default pager sits at the bottom.
            content.OpenComponent<MudDataGrid<DepartmentMaster>>(37);
            content.AddAttribute(38, "Elevation", 0);
            content.AddAttribute(39, "Items", Elements);
            content.AddAttribute(40, "Filterable", false);
            content.AddAttribute(41, "QuickFilter", _quickFilter);
            content.AddAttribute(42, "SortMode", SortMode.Multiple);
            content.AddAttribute(43, "Groupable", false);
            content.AddAttribute(44, "Hover", true);
            content.AddAttribute(45, "Columns", (RenderFragment)RenderColumns);
            content.AddAttribute(111, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudDataGridPager<DepartmentMaster>>(112);
                pager.CloseComponent();
            }));
            content.CloseComponent();
        }

        /// <summary>
        /// Defines four template columns in display order: name, status switch, Notes and Actions.
        /// Every column sets Sortable to false, and each cell template receives the row through
        /// context.Item.
        /// </summary>
        private void RenderColumns(RenderTreeBuilder columns)
        {
            columns.OpenComponent<TemplateColumn<DepartmentMaster>>(46);
            columns.AddAttribute(47, "Title", "DepartmentList");
            columns.AddAttribute(48, "Sortable", (bool?)false);
            columns.AddAttribute(49, "Filterable", (bool?)false);
            columns.AddAttribute(50, "CellTemplate", (RenderFragment<CellContext<DepartmentMaster>>)(context => cell =>
            {
                cell.OpenElement(51, "p");
                cell.AddAttribute(52, "style", "font-weight:600;font-size:14px;");
                cell.AddContent(53, context.Item.Name);
                cell.CloseElement();
                cell.AddMarkupContent(54, " ");
                cell.OpenComponent<MudSpacer>(55);
                cell.CloseComponent();
            }));
            columns.CloseComponent();
            columns.AddMarkupContent(56, " ");

            columns.OpenComponent<TemplateColumn<DepartmentMaster>>(57);
            columns.AddAttribute(58, "Title", "Status");
            columns.AddAttribute(59, "Sortable", (bool?)false);
            columns.AddAttribute(60, "Filterable", (bool?)false);
            // Status column: a switch shown green when the row is active and red when it is not.
            columns.AddAttribute(61, "CellTemplate", (RenderFragment<CellContext<DepartmentMaster>>)(context => cell =>
            {
                cell.OpenComponent<MudSwitch<bool>>(62);
                cell.AddAttribute(63, "Color", Color.Success);
                cell.AddAttribute(64, "UncheckedColor", Color.Error);
                cell.AddAttribute(65, "Value", context.Item.IsActive);
                // Writes the new flag onto the row object first, so the switch keeps its new
                // position, then sends a PUT built from that row's Id and Name and the new value.
                // The list is not reloaded afterwards.
                cell.AddAttribute(66, "ValueChanged", EventCallback.Factory.Create<bool>(this, async value =>
                {
                    context.Item.IsActive = value;
                    await httpContext.PutItem<DepartmentMasterDto>(new DepartmentMasterDto() { Id = context.Item.Id, Name = context.Item.Name, IsActive = value }, $"api/DepartmentMaster/UpdateAsync");
                }));
                cell.CloseComponent();
            }));
            columns.CloseComponent();
            columns.AddMarkupContent(67, " ");

            columns.OpenComponent<TemplateColumn<DepartmentMaster>>(68);
            columns.AddAttribute(69, "Title", "Notes");
            columns.AddAttribute(70, "Sortable", (bool?)false);
            columns.AddAttribute(71, "Filterable", (bool?)false);
            // The Notes column shows the row's CreatedAt value, not a notes field.
            columns.AddAttribute(72, "CellTemplate", (RenderFragment<CellContext<DepartmentMaster>>)(context => cell =>
            {
                cell.OpenElement(73, "p");
                cell.AddAttribute(74, "style", "font-weight:600;font-size:14px;");
                cell.AddContent(75, context.Item.CreatedAt);
                cell.CloseElement();
                cell.AddMarkupContent(76, " ");
                cell.OpenComponent<MudSpacer>(77);
                cell.CloseComponent();
            }));
            columns.CloseComponent();
            columns.AddMarkupContent(78, " ");

            columns.OpenComponent<TemplateColumn<DepartmentMaster>>(79);
            columns.AddAttribute(80, "Title", "Actions");
            columns.AddAttribute(81, "Sortable", (bool?)false);
            // Custom header that centers the "Actions" title above the buttons.
            columns.AddAttribute(82, "HeaderTemplate", (RenderFragment<HeaderContext<DepartmentMaster>>)(context => header =>
            {
                header.OpenComponent<MudStack>(83);
                header.AddAttribute(84, "Class", "mx-auto");
                header.AddAttribute(85, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(86, "Actions")));
                header.CloseComponent();
            }));
            columns.AddAttribute(87, "CellTemplate", (RenderFragment<CellContext<DepartmentMaster>>)(context => cell =>
            {
                cell.OpenComponent<MudStack>(88);
                cell.AddAttribute(89, "ChildContent", (RenderFragment)(outer =>
                {
                    outer.OpenComponent<MudStack>(90);
                    outer.AddAttribute(91, "Class", "mx-auto");
                    outer.AddAttribute(92, "Row", true);
                    outer.AddAttribute(93, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<MudIconButton>(94);
                        // Each lambda captures its own row's context.Item, so the edit button
                        // opens UpdateAsync for that row.
                        buttons.AddAttribute(95, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                        buttons.AddAttribute(96, "Size", Size.Small);
                        buttons.AddAttribute(97, "Color", Color.Success);
                        buttons.AddAttribute(98, "Variant", Variant.Filled);
                        buttons.AddAttribute(99, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                        buttons.AddAttribute(100, "DropShadow", false);
                        buttons.AddAttribute(101, "Class", "my-auto");
                        buttons.CloseComponent();
                        buttons.AddMarkupContent(102, " ");
                        buttons.OpenComponent<MudIconButton>(103);
                        // The delete button passes the same row to DeleteAsync, which asks for
                        // confirmation before anything is removed.
                        buttons.AddAttribute(104, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                        buttons.AddAttribute(105, "Size", Size.Small);
                        buttons.AddAttribute(106, "Color", Color.Error);
                        buttons.AddAttribute(107, "Variant", Variant.Filled);
                        buttons.AddAttribute(108, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                        buttons.AddAttribute(109, "DropShadow", false);
                        buttons.AddAttribute(110, "Class", "my-auto");
                        buttons.CloseComponent();
                    }));
                    outer.CloseComponent();
                }));
                cell.CloseComponent();
            }));
            columns.CloseComponent();
        }

     
        /// <summary>
        /// Loads settings first and the department list second, awaiting each in turn; the
        /// framework re-renders once this task completes, replacing the empty grid with the fetched
        /// rows.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();
        }

        private HubConnection hubConnection;

        /// <summary>
        /// Starts LoadData on a background task without awaiting it, so this method returns before
        /// Elements has been replaced.
        /// </summary>
        private void CallLoadData()
        {
            Task.Run(async () =>
            {

                await LoadData();

            });

        }

        /// <summary>
        /// Replaces Elements with the full list from the GET endpoint; callers await this after
        /// every create, update or delete.
        /// </summary>
        protected async Task LoadData()
        {
            Elements = await httpContext.GetListItems<DepartmentMaster>("api/DepartmentMaster/GetListAsync");
        }

        /// <summary>
        /// Opens the AddOrUpdate dialog with an empty name and waits for it to close. A null result
        /// Data is treated as nothing to save. Otherwise the list is fetched fresh, and the new
        /// name is compared to every existing name after lowercasing both. Entering "hr" while "HR"
        /// exists gives an error snackbar and no POST. A unique name is posted, then the list is
        /// reloaded and a success snackbar is shown.
        /// </summary>
        protected async Task CreateAsync()
        {
            var parameters = new DialogParameters();
            parameters.Add("settingsViewModel", settingsViewModel);

           
            
            // DialogParameters are matched to the dialog's parameters by name, so these keys must
            // match the parameter names AddOrUpdate declares.
            parameters.Add("departmentMasterDto", new DepartmentMasterDto() {Name = "" });

            var dialog = await _dialogService.Show<AddOrUpdate>("Create", parameters).Result;

            if (dialog.Data != null)
            {
               var model = dialog.Data as DepartmentMasterDto;

                //check if the name already exists in db
                Elements = await httpContext.GetListItems<DepartmentMaster>("api/DepartmentMaster/GetListAsync");
                if( Elements.Any( x => x.Name.ToLower() == model?.Name.ToLower())) 
                    snackbar.Add("Name  Already Exist", Severity.Error);
                else
                {
                    await httpContext.PostItem<DepartmentMasterDto>(dialog.Data as DepartmentMasterDto, $"api/DepartmentMaster/AddAsync");

                    await LoadData();
                    snackbar.Add("Created Successfully", Severity.Success);
                }
            }
        }

        /// <summary>
        /// Opens the same dialog pre-filled with a new DTO copied from the row, so edits made in
        /// the dialog do not touch the row itself. The duplicate check skips rows with the same Id,
        /// so a department can keep or re-case its own name: renaming Id 3 from "HR" to "hr" passes
        /// when no other row is named hr. On success it sends a PUT, shows the snackbar, then
        /// reloads the list.
        /// </summary>
        public async Task UpdateAsync(DepartmentMaster e)
        {

            var parameters = new DialogParameters();
            parameters.Add("settingsViewModel", settingsViewModel);

            
            
            
            parameters.Add("departmentMasterDto", new DepartmentMasterDto() {Id = e.Id,  Name= e.Name, IsActive=e.IsActive});

            var dialog = await _dialogService.Show<AddOrUpdate>("Update", parameters).Result;

            if (dialog.Data != null)
            {

                var model = dialog.Data as DepartmentMasterDto;

                //check if the name already exists in db
                Elements = await httpContext.GetListItems<DepartmentMaster>("api/DepartmentMaster/GetListAsync");
                if( Elements.Any( x => x.Name.ToLower() == model?.Name.ToLower() && x.Id != model?.Id )) 
                    snackbar.Add("Name Already Exist", Severity.Error);
                else
                {


                    await httpContext.PutItem<DepartmentMasterDto>(dialog.Data as DepartmentMasterDto, $"api/DepartmentMaster/UpdateAsync");
                    snackbar.Add("Updated Successfully", Severity.Success);

                    await LoadData();
                }

            }
        }

        /// <summary>
        /// Asks for confirmation first. ShowMessageBox returns a nullable bool that is true only
        /// for the "Delete!" button, false for Cancel and null when the box is dismissed, so
        /// comparing to true treats both of the latter as no.
        /// </summary>
        private async Task DeleteAsync(DepartmentMaster e)
        {
            var dialog = await _dialogService.ShowMessageBox("Delete Confirmation", "Deleting can not be undone!", "Delete!", null, "Cancel", null);

            if (dialog == true)
            {
                // The doubled braces in the interpolated string produce a literal "{id}", which
                // Replace then swaps for the row's Id; for Id 42 the request goes to
                // api/DepartmentMaster/DeleteAsync/42.
                await httpContext.DeleteItem($"api/DepartmentMaster/DeleteAsync/{{id}}".Replace("{id}", e.Id.ToString()));
                await LoadData();
                snackbar.Add("Record Deleted", Severity.Success);
            }
        }


        /// <summary>
        /// Invokes the hub method named "SendMessage" with no arguments on hubConnection.
        /// </summary>
        private Task SendMessage() =>
            hubConnection.SendAsync("SendMessage");

        /// <summary>
        /// True only while hubConnection reports the Connected state.
        /// </summary>
        public bool IsConnected =>
            hubConnection.State == HubConnectionState.Connected;

        /// <summary>
        /// Starts disposing the hub connection without awaiting the returned task.
        /// </summary>
        public void Dispose()
        {
            hubConnection.DisposeAsync();
        }

        

        /// <summary>
        /// Logs the clicked row's index and the row serialized to JSON, placed at the front of
        /// _events.
        /// </summary>
        private void RowClicked(DataGridRowClickEventArgs<DepartmentMaster> args)
        {
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }

        /// <summary>
        /// Logs the whole selection set serialized to JSON, placed at the front of _events like row
        /// clicks.
        /// </summary>
        private void SelectedItemsChanged(HashSet<DepartmentMaster> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
        }
    }
}
