/*
 * Renders a list page of employee advance records, building its MudBlazor layout in code instead
 * of markup, and sends create, update, status and delete requests through an HTTP client wrapper
 * to the api/EmployeeAdvance routes. On initialization it fetches settings and then the advance
 * list into Elements. The data grid shows Elements, filtered by the search box text. The Add
 * button and each row's edit button open the AddOrUpdate dialog with a prepared
 * EmployeeAdvanceDto, send the returned DTO by POST or PUT, and reload the list; delete asks for
 * confirmation first.
 */
using MudBlazor;
using System.Text.Json;

using NORDADEX.Shared.Models;
using NORDADEX.Shared.DTO;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR.Client;

namespace NORDADEX.Client.Pages.Masters.EmployeeAdvance
{
    /// <summary>
    /// EmployeeAdvance
    /// </summary>
    [Authorize]
    [Route("/Masters/EmployeeAdvance/index")]
    public class Index : ComponentBase
    {
        /// <summary>
        /// Used only for injection; no member below reads it.
        /// </summary>
        [Inject]
        NavigationManager NavigationHelper { set; get; } = null!;
        /// <summary>
        /// Shows the success toast after create, update and delete complete.
        /// </summary>
        [Inject]
        ISnackbar snackbar { get; set; } = null!;

        /// <summary>
        /// Wrapper through which every API call on this page goes: settings fetch, list load, POST,
        /// PUT and DELETE.
        /// </summary>
        [Inject]
        HttpClientBase httpContext { get; set; } = null!;

        /// <summary>
        /// Opens the AddOrUpdate dialog for create and edit, and the delete confirmation box.
        /// </summary>
        [Inject]
        IDialogService _dialogService { set; get; } = null!;

        /// <summary>
        /// Starts as an empty instance and is replaced by the settings fetched in
        /// OnInitializedAsync. It is passed to the AddOrUpdate dialog, so dialogs opened before
        /// that fetch finishes receive the empty one.
        /// </summary>
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        /// <summary>
        /// Breadcrumb trail handed to BlazePage; the second and third icons are raw SVG path
        /// markup, not named Material icons.
        /// </summary>
        List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),

            new BreadcrumbItem("Masters", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),

            new BreadcrumbItem("EmployeeAdvance", href: "#", icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M21 5v14h2V5h-2zm-4 14h2V5h-2v14zM14 5H2c-.55 0-1 .45-1 1v12c0 .55.45 1 1 1h12c.55 0 1-.45 1-1V6c0-.55-.45-1-1-1zM8 7.75c1.24 0 2.25 1.01 2.25 2.25S9.24 12.25 8 12.25 5.75 11.24 5.75 10 6.76 7.75 8 7.75zM12.5 17h-9v-.75c0-1.5 3-2.25 4.5-2.25s4.5.75 4.5 2.25V17z\"/>")
        };

        /// <summary>
        /// Rows shown by the grid and counted in the panel title. LoadData replaces it as a whole
        /// rather than editing it. It starts as an empty list, not null, so the grid shows zero
        /// rows until the first load completes.
        /// </summary>
        private IEnumerable<Advance> Elements = new List<Advance>();
        /// <summary>
        /// Event descriptions are inserted at index 0, so the newest entry is always first.
        /// </summary>
        private List<string> _events = new();
        /// <summary>
        /// Search box text; stays null until the user types, and the quick filter treats null or
        /// whitespace as "show every row".
        /// </summary>
        private string _searchString = null!;

        /// <summary>
        /// SVG path markup strings used as icon values for the search adornment and the add, edit
        /// and delete buttons.
        /// </summary>
        private const string SearchIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
        private const string AddIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>";
        private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";
        private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";
        /// <summary>
        /// Inline style shared by every text cell in the grid.
        /// </summary>
        private const string CellStyle = "font-weight:600;font-size:14px;";

        /// <summary>
        /// The integer on each builder call is the sequence number the renderer uses to match
        /// frames between renders. Each call site keeps its own fixed literal, so an added call
        /// needs a number not already used within the same builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazePage>(0);
            builder.AddAttribute(1, "Title", "EmployeeAdvance");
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
                        // Count() runs over the current Elements on each render; for example three
                        // loaded rows give the title "EmployeeAdvance (3)", and a null list gives
                        // "(0)".
                        item.AddAttribute(10, "Title", $"EmployeeAdvance ({Elements?.Count() ?? 0})");
                        item.AddAttribute(11, "PanelActionsSpacing", 4);
                        // Method groups are cast to RenderFragment, so the actions and panel body
                        // are built by the separate methods below during the same render.
                        item.AddAttribute(12, "PanelActionsTemplate", (RenderFragment)BuildPanelActions);
                        item.AddAttribute(27, "ChildContent", (RenderFragment)BuildPanelContent);
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the search input and the Add button shown in the panel header.
        /// </summary>
        private void BuildPanelActions(RenderTreeBuilder actions)
        {
            actions.OpenComponent<MudInput<string>>(13);
            // With Immediate set, the value is pushed on each keystroke, so the grid refilters
            // while typing instead of on blur.
            actions.AddAttribute(14, "Immediate", true);
            actions.AddAttribute(15, "Variant", Variant.Outlined);
            actions.AddAttribute(16, "Placeholder", "Type to search");
            actions.AddAttribute(17, "Margin", Margin.Dense);
            actions.AddAttribute(18, "AdornmentIcon", SearchIcon);
            actions.AddAttribute(19, "Value", _searchString);
            // Created with this as receiver, so after _searchString is set this component
            // re-renders. The grid then gets the quick filter again and applies the new text.
            actions.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
            actions.CloseComponent();

            actions.OpenComponent<BlazeButton>(22);
            actions.AddAttribute(23, "Color", Color.Info);
            actions.AddAttribute(24, "Icon", AddIcon);
            // CreateAsync is awaited by the callback, and the page re-renders after it finishes,
            // which shows the reloaded list.
            actions.AddAttribute(25, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
            actions.AddAttribute(26, "Text", "Add");
            actions.CloseComponent();
        }

        /// <summary>
        /// Shows a spinner row when Elements is null, otherwise the data grid. Because Elements
        /// starts as an empty list, the spinner appears only if LoadData assigns null.
        /// </summary>
        private void BuildPanelContent(RenderTreeBuilder content)
        {
            if (Elements == null)
            {
                content.OpenComponent<MudStack>(28);
                content.AddAttribute(29, "Class", "flex mx-auto opacity-60");
                content.AddAttribute(30, "Row", true);
                content.AddAttribute(31, "ChildContent", (RenderFragment)(loading =>
                {
                    loading.AddMarkupContent(32, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                    loading.OpenComponent<MudText>(33);
                    loading.AddAttribute(34, "Class", "my-auto");
                    loading.AddAttribute(35, "ChildContent", (RenderFragment)(text => text.AddContent(36, "Loading Data")));
                    loading.CloseComponent();
                }));
                content.CloseComponent();
                // Returning here keeps the grid from being built with a null Items source.
                return;
            }

            content.OpenComponent<MudDataGrid<Advance>>(37);
            content.AddAttribute(38, "Elevation", 0);
            content.AddAttribute(39, "Items", Elements);
            content.AddAttribute(40, "Filterable", false);
            // Passes a delegate that reads _searchString when it runs, so each evaluation uses the
            // latest search text.
            content.AddAttribute(41, "QuickFilter", _quickFilter);
            content.AddAttribute(42, "SortMode", SortMode.Multiple);
            content.AddAttribute(43, "Groupable", false);
            content.AddAttribute(44, "Hover", true);
            content.AddAttribute(45, "Columns", (RenderFragment)BuildColumns);
            // PagerContent places a default pager under the grid; sequence numbers 133 and 134 are
            // used only here.
            content.AddAttribute(133, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudDataGridPager<Advance>>(134);
                pager.CloseComponent();
            }));
            content.CloseComponent();
        }

        /// <summary>
        /// Defines six template columns; none are sortable, and every column except Actions also
        /// sets Filterable to false.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder columns)
        {
            columns.OpenComponent<TemplateColumn<Advance>>(46);
            columns.AddAttribute(47, "Title", "Levels");
            columns.AddAttribute(48, "Sortable", false);
            columns.AddAttribute(49, "Filterable", false);
            columns.AddAttribute(50, "CellTemplate", (RenderFragment<CellContext<Advance>>)(context => cell =>
            {
                cell.OpenElement(51, "p");
                cell.AddAttribute(52, "style", CellStyle);
                // When LevelMaster is null the conditional access yields null and the cell shows
                // no text.
                cell.AddContent(53, context.Item.LevelMaster?.Name.ToUpper());
                cell.CloseElement();
                cell.OpenComponent<MudSpacer>(55);
                cell.CloseComponent();
            }));
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<Advance>>(57);
            columns.AddAttribute(58, "Title", "EmployeeName");
            columns.AddAttribute(59, "Sortable", false);
            columns.AddAttribute(60, "Filterable", false);
            columns.AddAttribute(61, "CellTemplate", (RenderFragment<CellContext<Advance>>)(context => cell =>
            {
                cell.OpenElement(62, "p");
                cell.AddAttribute(63, "style", CellStyle);
                // Same null handling as the Levels column, applied to EmployeeDetails.
                cell.AddContent(64, context.Item.EmployeeDetails?.EmployeeName.ToUpper());
                cell.CloseElement();
                cell.OpenComponent<MudSpacer>(66);
                cell.CloseComponent();
            }));
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<Advance>>(68);
            columns.AddAttribute(69, "Title", "Amount");
            columns.AddAttribute(70, "Sortable", false);
            columns.AddAttribute(71, "Filterable", false);
            columns.AddAttribute(72, "CellTemplate", (RenderFragment<CellContext<Advance>>)(context => cell =>
            {
                cell.OpenElement(73, "p");
                cell.AddAttribute(74, "style", CellStyle);
                cell.AddContent(75, context.Item.Amount);
                cell.CloseElement();
                cell.OpenComponent<MudSpacer>(77);
                cell.CloseComponent();
            }));
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<Advance>>(79);
            columns.AddAttribute(80, "Title", "Status");
            columns.AddAttribute(81, "Sortable", false);
            columns.AddAttribute(82, "Filterable", false);
            columns.AddAttribute(83, "CellTemplate", (RenderFragment<CellContext<Advance>>)(context => cell =>
            {
                // The switch shows IsActive for the row and calls SetActiveAsync when it is
                // flipped, without a dialog or confirmation.
                cell.OpenComponent<MudSwitch<bool>>(84);
                cell.AddAttribute(85, "Color", Color.Success);
                cell.AddAttribute(86, "UncheckedColor", Color.Error);
                cell.AddAttribute(87, "Value", context.Item.IsActive);
                // The lambda returns SetActiveAsync's task, so the callback awaits the PUT before
                // re-rendering.
                cell.AddAttribute(88, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => SetActiveAsync(context.Item, value)));
                cell.CloseComponent();
            }));
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<Advance>>(90);
            columns.AddAttribute(91, "Title", "Notes");
            columns.AddAttribute(92, "Sortable", false);
            columns.AddAttribute(93, "Filterable", false);
            columns.AddAttribute(94, "CellTemplate", (RenderFragment<CellContext<Advance>>)(context => cell =>
            {
                cell.OpenElement(95, "p");
                cell.AddAttribute(96, "style", CellStyle);
                // The Notes column renders the entry's CreatedAt value.
                cell.AddContent(97, context.Item.CreatedAt);
                cell.CloseElement();
                cell.OpenComponent<MudSpacer>(99);
                cell.CloseComponent();
            }));
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<Advance>>(101);
            columns.AddAttribute(102, "Title", "Actions");
            columns.AddAttribute(103, "Sortable", false);
            // Custom header so the "Actions" caption is centered over the buttons.
            columns.AddAttribute(104, "HeaderTemplate", (RenderFragment<HeaderContext<Advance>>)(context => header =>
            {
                header.OpenComponent<MudStack>(105);
                header.AddAttribute(106, "Class", "mx-auto");
                header.AddAttribute(107, "ChildContent", (RenderFragment)(stack => stack.AddMarkupContent(108, "Actions")));
                header.CloseComponent();
            }));
            columns.AddAttribute(109, "CellTemplate", (RenderFragment<CellContext<Advance>>)(context => cell =>
            {
                cell.OpenComponent<MudStack>(110);
                cell.AddAttribute(111, "ChildContent", (RenderFragment)(outer =>
                {
                    outer.OpenComponent<MudStack>(112);
                    outer.AddAttribute(113, "Class", "mx-auto");
                    outer.AddAttribute(114, "Row", true);
                    outer.AddAttribute(115, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<MudIconButton>(116);
                        // Each row's lambda captures context.Item, so the edit and delete buttons
                        // act on that row's record; the click arguments are ignored.
                        buttons.AddAttribute(117, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                        buttons.AddAttribute(118, "Size", Size.Small);
                        buttons.AddAttribute(119, "Color", Color.Success);
                        buttons.AddAttribute(120, "Variant", Variant.Filled);
                        buttons.AddAttribute(121, "Icon", EditIcon);
                        buttons.AddAttribute(122, "DropShadow", false);
                        buttons.AddAttribute(123, "Class", "my-auto");
                        buttons.CloseComponent();

                        buttons.OpenComponent<MudIconButton>(125);
                        buttons.AddAttribute(126, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                        buttons.AddAttribute(127, "Size", Size.Small);
                        buttons.AddAttribute(128, "Color", Color.Error);
                        buttons.AddAttribute(129, "Variant", Variant.Filled);
                        buttons.AddAttribute(130, "Icon", DeleteIcon);
                        buttons.AddAttribute(131, "DropShadow", false);
                        buttons.AddAttribute(132, "Class", "my-auto");
                        buttons.CloseComponent();
                    }));
                    outer.CloseComponent();
                }));
                cell.CloseComponent();
            }));
            columns.CloseComponent();
        }

        /// <summary>
        /// Opens the AddOrUpdate dialog titled "Create" with an empty DTO dated now. If the dialog
        /// returns data, it POSTs that DTO, reloads the list and shows a toast.
        /// </summary>
        async Task CreateAsync()
        {
            var parameters = new DialogParameters();
            // These names are the keys under which the dialog receives its parameters.
            parameters.Add("settingsViewModel", settingsViewModel);
            parameters.Add("employeeAdvanceDto", new EmployeeAdvanceDto
            {
                AdvanceDate = DateTime.Now,
                Code = 0,
                PrefixAdv = "",
                EntryNo = "",
                LevelId = 0,
                EmpDetailId = 0,
                Amount = 0
            });
            var dialog = await _dialogService.Show<AddOrUpdate>("Create", parameters).Result;
            // A result with null Data, such as a cancelled dialog, sends nothing and leaves the
            // list as it is.
            if (dialog.Data != null)
            {

                // The as-cast yields null if Data is some other type, and that null is what gets
                // posted.
                EmployeeAdvanceDto employeeAdvanceDto = dialog.Data as EmployeeAdvanceDto;
                await httpContext.PostItem<EmployeeAdvanceDto>(employeeAdvanceDto, "api/EmployeeAdvance/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }

        /// <summary>
        /// Copies the row's fields into a new DTO, so edits made in the dialog do not touch the
        /// displayed row. Only the returned data is PUT, after which the list is reloaded.
        /// </summary>
        public async Task UpdateAsync(Advance? e)
        {
            var parameters = new DialogParameters();
            parameters.Add("settingsViewModel", settingsViewModel);
            parameters.Add("employeeAdvanceDto", new EmployeeAdvanceDto
            {
                Id = e.Id,
                AdvanceDate = e.AdvanceDate,
                Code = e.Code,
                PrefixAdv = e.PrefixAdv,
                EntryNo = e.EntryNo,
                LevelId = e.LevelId,
                EmpDetailId = e.EmpDetailId,
                Amount = e.Amount,
                IsActive = e.IsActive
            });
            var dialog = await _dialogService.Show<AddOrUpdate>("Update", parameters).Result;
            if (dialog.Data != null)
            {
                EmployeeAdvanceDto employeeAdvanceDto = dialog.Data as EmployeeAdvanceDto;
                await httpContext.PutItem<EmployeeAdvanceDto>(employeeAdvanceDto, "api/EmployeeAdvance/UpdateAsync");
                snackbar.Add("Updated Successfully", Severity.Success);
                await LoadData();
            }
        }

        /// <summary>
        /// Sets IsActive on the grid's own object first, so the switch keeps its new position
        /// without a reload. It then PUTs a full DTO built from that object, so every field is
        /// sent, not just the flag.
        /// </summary>
        private async Task SetActiveAsync(Advance e, bool value)
        {
            e.IsActive = value;
            await httpContext.PutItem<EmployeeAdvanceDto>(new EmployeeAdvanceDto
            {
                Id = e.Id,
                AdvanceDate = e.AdvanceDate,
                Code = e.Code,
                PrefixAdv = e.PrefixAdv,
                EntryNo = e.EntryNo,
                LevelId = e.LevelId,
                EmpDetailId = e.EmpDetailId,
                Amount = e.Amount,
                IsActive = e.IsActive
            }, "api/EmployeeAdvance/UpdateAsync");
        }

        /// <summary>
        /// Shows a confirmation box and, only on an explicit yes, deletes the record by id, reloads
        /// and notifies.
        /// </summary>
        async Task DeleteAsync(Advance e)
        {
            var result = await _dialogService.ShowMessageBox(
                "Delete Confirmation",
                "Deleting can not be undone!",
                yesText: "Delete!", cancelText: "Cancel");
            // ShowMessageBox returns a nullable bool; comparing to true treats both Cancel and a
            // dismissed box as "do not delete".
            if (result == true)
            {
                // For example, Id 42 yields the route "api/EmployeeAdvance/DeleteAsync/42".
                string route = "api/EmployeeAdvance/DeleteAsync/{id}".Replace("{id}", e.Id.ToString());
                await httpContext.DeleteItem(route);
                await LoadData();
                snackbar.Add("Record Deleted", Severity.Success);
            }
        }

        /// <summary>
        /// Yields an entry's LevelId as the sort key for either value of _sortNameByLength.
        /// </summary>
        private Func<EmployeeAdvanceDto, object> _sortBy => x =>
        {
            if (_sortNameByLength)
                return x.LevelId;
            else
                return x.LevelId;
        };

        private bool _sortNameByLength;

        /// <summary>
        /// Keeps a row when the search text is blank or appears, case-insensitively, in the level
        /// name, the employee name or the amount's text. For example, "50" keeps a row whose Amount
        /// prints as "1500".
        /// </summary>
        private Func<Advance, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            // The == true comparison turns a null from the conditional chain into false, so rows
            // missing LevelMaster or Name simply fall through.
            if (x.LevelMaster?.Name?.Contains(_searchString, StringComparison.OrdinalIgnoreCase) == true)
                return true;

            if (x.EmployeeDetails?.EmployeeName?.Contains(_searchString, StringComparison.OrdinalIgnoreCase) == true)
                return true;

            if (x.Amount.ToString().Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        };


        /// <summary>
        /// Settings are awaited before the list so that they are in place by the time the first
        /// render with data happens.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();
        }


        /// <summary>
        /// Starts LoadData on the thread pool and returns at once without waiting for it.
        /// </summary>
        private void CallLoadData() => Task.Run(async () => await LoadData());

        HubConnection hubConnection;


        /// <summary>
        /// Replaces Elements with the server list; when called from an event callback, the
        /// re-render after that callback shows the new rows.
        /// </summary>
        protected async Task LoadData()
        {
            Elements = await httpContext.GetListItems<Advance>("api/EmployeeAdvance/GetListAsync");
        }

        /// <summary>
        /// Invokes the hub method "SendMessage" with no arguments on hubConnection.
        /// </summary>
        private Task SendMessage() => hubConnection.SendAsync("SendMessage");

        /// <summary>
        /// True only while hubConnection reports the Connected state.
        /// </summary>
        public bool IsConnected => hubConnection.State == HubConnectionState.Connected;
        public void Dispose()
        {
            // The returned task is not awaited, so Dispose returns before the connection finishes
            // disposing.
            hubConnection.DisposeAsync();

        }


        /// <summary>
        /// Records the clicked row's index and its JSON form at the front of _events.
        /// </summary>
        private void RowClicked(DataGridRowClickEventArgs<Advance> args)
        {
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
        }

        /// <summary>
        /// Records the whole selected set serialized as JSON at the front of _events.
        /// </summary>
        private void SelectedItemsChanged(HashSet<Advance> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {JsonSerializer.Serialize(items)}");
        }
    }
}
