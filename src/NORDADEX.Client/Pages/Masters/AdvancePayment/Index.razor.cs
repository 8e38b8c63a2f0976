/*
 * Shows advance payments in a MudBlazor data grid and lets the user add, edit, delete and switch
 * them on or off. On initialisation it fetches settings and then the payment list from the API.
 * The render methods build the page tree by hand: BlazePage, then a grid item holding a panel with
 * a search box and an Add button, then the data grid with its columns. Create, update and delete
 * open a dialog or message box, send the result through the injected HTTP client and reload the
 * list. The search text is shared state: the input writes it and the grid's quick filter reads it
 * on each render.
 */
#region Using Directives
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;

using MudBlazor;

using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
#endregion
namespace NORDADEX.Client.Pages.Masters.AdvancePayment;
using Shared = NORDADEX.Shared;

[Authorize]
[Route("/Masters/AdvancePayment/index")]
public class Index : ComponentBase
{
    #region Fields - Private
    #endregion

    #region Fields - public
    /// <summary>
    /// Replaced by the API result in OnInitializedAsync and passed to every AddOrUpdate dialog. It
    /// starts as an empty instance so the dialog still receives an object if the user opens it
    /// before the settings request finishes.
    /// </summary>
    public SettingsViewModel settingsViewModel { get; set; } = new();
    #endregion

    #region Enumerables
    #endregion

    #region Properties - Parameters

    #endregion

    #region Properties - private

    #endregion

    #region Properties - Public

    #endregion

    #region Properties - Injected
    [Inject] private NavigationManager NavigationHelper { get; set; }
    [Inject] private ISnackbar snackbar { get; set; }
    /// <summary>
    /// Wrapper that performs every GET, POST, PUT and DELETE on this page.
    /// </summary>
    [Inject] private HttpClientBase httpContext { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    #endregion

    #region Lifecycle Methods
    #endregion

    #region Methods - Private
    #endregion

    /// <summary>
    /// Breadcrumb trail shown by BlazePage, with each icon given as inline SVG path markup. It is
    /// copied to an array on every render.
    /// </summary>
    private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
    {
        new BreadcrumbItem("Home", "#", icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
        new BreadcrumbItem("Masters", "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
        new BreadcrumbItem("AdvancePayment", "#", icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M21 5v14h2V5h-2zm-4 14h2V5h-2v14zM14 5H2c-.55 0-1 .45-1 1v12c0 .55.45 1 1 1h12c.55 0 1-.45 1-1V6c0-.55-.45-1-1-1zM8 7.75c1.24 0 2.25 1.01 2.25 2.25S9.24 12.25 8 12.25 5.75 11.24 5.75 10 6.76 7.75 8 7.75zM12.5 17h-9v-.75c0-1.5 3-2.25 4.5-2.25s4.5.75 4.5 2.25V17z\"/>")
    };

    /// <summary>
    /// Data source for the grid; LoadData replaces the whole list. When it is null,
    /// RenderPanelContent draws a loading spinner instead of the grid.
    /// </summary>
    private IEnumerable<Shared.Models.AdvancePayment> Elements = new List<Shared.Models.AdvancePayment>();
    /// <summary>
    /// Written by the search input on every keystroke and read by _quickFilter.
    /// </summary>
    private string _searchString;
    private bool _sortNameByLength;
    private List<string> _events = new List<string>();
    private Func<AdvancePaymentDto, object> _sortBy => x =>
    {
        if (_sortNameByLength)
            return x.LevelId;
        else
            return x.LevelId;
    };

    // quick filter - filter gobally across multiple columns with the same input
    private Func<Shared.Models.AdvancePayment, bool> _quickFilter => x =>
    {
        // An empty or whitespace search matches every row.
        if (string.IsNullOrWhiteSpace(_searchString))
            return true;
        // The `== true` comparison turns a null from a missing navigation property into no match.
        // For example, searching "cash" matches a PaymentMode of "CASH" because the comparison
        // ignores case.
        if (x.LevelMaster?.Name?.Contains(_searchString, StringComparison.OrdinalIgnoreCase) == true)
            return true;
        if (x.EmployeeDetails?.EmployeeName?.Contains(_searchString, StringComparison.OrdinalIgnoreCase) == true)
            return true;
        if (x.PaymentMode?.Contains(_searchString, StringComparison.OrdinalIgnoreCase) == true)
            return true;
        return false;
    };

    #region - Layout

    /// <summary>
    /// The sequence numbers are fixed constants for each call site, so the renderer can match
    /// frames between renders. They must stay unique within each builder and must not be computed
    /// at runtime.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BlazePage>(0);
        builder.AddAttribute(1, "Title", "AdvancePayment");
        builder.AddAttribute(2, "Breadcrumbs", _breadcrumbItems.ToArray());
        // Each ChildContent is a nested RenderFragment lambda that receives its own builder.
        // Numbering therefore continues across the nested builders without clashing.
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudGrid>(4);
            grid.AddAttribute(5, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudItem>(6);
                item.AddAttribute(7, "sm", 12);
                item.AddAttribute(8, "ChildContent", (RenderFragment)RenderPanel);
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderPanel(RenderTreeBuilder panel)
    {
        panel.OpenComponent<BlazePanel>(9);
        // The panel title shows the row count, for example "AdvancePayment (12)". The count is the
        // full list, not the quick-filtered rows. It is 0 while Elements is null.
        panel.AddAttribute(10, "Title", $"AdvancePayment ({Elements?.Count() ?? 0})");
        panel.AddAttribute(11, "PanelActionsSpacing", 4);
        panel.AddAttribute(12, "PanelActionsTemplate", (RenderFragment)RenderPanelActions);
        // Numbers 13–26 are used inside RenderPanelActions, so the content attribute continues at
        // 27.
        panel.AddAttribute(27, "ChildContent", (RenderFragment)RenderPanelContent);
        panel.CloseComponent();
    }

    private void RenderPanelActions(RenderTreeBuilder actions)
    {
        // With Immediate set, the input reports its value on each keystroke rather than on blur.
        actions.OpenComponent<MudInput<string>>(13);
        actions.AddAttribute(14, "Immediate", true);
        actions.AddAttribute(15, "Variant", Variant.Outlined);
        actions.AddAttribute(16, "Placeholder", "Type to search");
        actions.AddAttribute(17, "Margin", Margin.Dense);
        actions.AddAttribute(18, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
        actions.AddAttribute(19, "Value", _searchString);
        // Creating the callback with this as receiver makes the page re-render after _searchString
        // changes. The grid then reapplies _quickFilter to Elements.
        actions.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
        actions.CloseComponent();

        actions.OpenComponent<BlazeButton>(22);
        actions.AddAttribute(23, "Color", Color.Info);
        actions.AddAttribute(24, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>");
        actions.AddAttribute(25, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
        actions.AddAttribute(26, "Text", "Add");
        actions.CloseComponent();
    }

    private void RenderPanelContent(RenderTreeBuilder content)
    {
        // The spinner and "Loading Data" text are rendered and the method returns before any grid
        // frames are added.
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
            return;
        }

        content.OpenComponent<MudDataGrid<Shared.Models.AdvancePayment>>(37);
        content.AddAttribute(38, "Elevation", 0);
        content.AddAttribute(39, "Items", Elements);
        content.AddAttribute(40, "Filterable", false);
        // The grid runs this predicate per row. Column filtering and grouping are turned off, so
        // this search box is the only way to narrow the rows.
        content.AddAttribute(41, "QuickFilter", _quickFilter);
        content.AddAttribute(42, "SortMode", SortMode.Multiple);
        content.AddAttribute(43, "Groupable", false);
        content.AddAttribute(44, "Dense", true);
        content.AddAttribute(45, "Columns", (RenderFragment)RenderColumns);
        // The pager uses 144–145 because 46–143 are used for the columns inside RenderColumns.
        content.AddAttribute(144, "PagerContent", (RenderFragment)(pager =>
        {
            pager.OpenComponent<MudDataGridPager<Shared.Models.AdvancePayment>>(145);
            pager.CloseComponent();
        }));
        content.CloseComponent();
    }

    private void RenderColumns(RenderTreeBuilder columns)
    {
        // The levels and employee-name columns show uppercased text. If the related LevelMaster or
        // EmployeeDetails object is missing, the ?. chain yields null and the cell renders empty.
        RenderTextColumn(columns, 46, "Levels", x => x.LevelMaster?.Name.ToUpper());
        RenderTextColumn(columns, 57, "EmployeeName", x => x.EmployeeDetails?.EmployeeName.ToUpper());
        RenderTextColumn(columns, 68, "PaymentMode", x => x.PaymentMode);
        RenderTextColumn(columns, 79, "Amount", x => x.Amount);

        // The Status column holds a switch bound to the row's IsActive. Changing the switch calls
        // ToggleStatusAsync with the clicked row and the new value.
        columns.OpenComponent<TemplateColumn<Shared.Models.AdvancePayment>>(90);
        columns.AddAttribute(91, "Title", "Status");
        columns.AddAttribute(92, "Sortable", (bool?)false);
        columns.AddAttribute(93, "Filterable", (bool?)false);
        columns.AddAttribute(94, "CellTemplate", (RenderFragment<CellContext<Shared.Models.AdvancePayment>>)(context => cell =>
        {
            cell.OpenComponent<MudSwitch<bool>>(95);
            cell.AddAttribute(96, "Color", Color.Success);
            cell.AddAttribute(97, "UncheckedColor", Color.Error);
            cell.AddAttribute(98, "Value", context.Item.IsActive);
            cell.AddAttribute(99, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ToggleStatusAsync(context.Item, value)));
            cell.CloseComponent();
        }));
        columns.CloseComponent();

        RenderTextColumn(columns, 101, "Notes", x => x.CreatedAt);

        columns.OpenComponent<TemplateColumn<Shared.Models.AdvancePayment>>(112);
        columns.AddAttribute(113, "Title", "Actions");
        columns.AddAttribute(114, "Sortable", (bool?)false);
        columns.AddAttribute(115, "HeaderTemplate", (RenderFragment<HeaderContext<Shared.Models.AdvancePayment>>)(context => header =>
        {
            header.OpenComponent<MudStack>(116);
            header.AddAttribute(117, "Class", "mx-auto");
            header.AddAttribute(118, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(119, "Actions")));
            header.CloseComponent();
        }));
        // Each row gets an edit button and a delete button. Both capture context.Item, so the
        // handler acts on the row that was clicked.
        columns.AddAttribute(120, "CellTemplate", (RenderFragment<CellContext<Shared.Models.AdvancePayment>>)(context => cell =>
        {
            cell.OpenComponent<MudStack>(121);
            cell.AddAttribute(122, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudStack>(123);
                stack.AddAttribute(124, "Class", "mx-auto");
                stack.AddAttribute(125, "Row", true);
                stack.AddAttribute(126, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<MudIconButton>(127);
                    buttons.AddAttribute(128, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                    buttons.AddAttribute(129, "Size", Size.Small);
                    buttons.AddAttribute(130, "Color", Color.Success);
                    buttons.AddAttribute(131, "Variant", Variant.Filled);
                    buttons.AddAttribute(132, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                    buttons.AddAttribute(133, "DropShadow", false);
                    buttons.AddAttribute(134, "Class", "my-auto");
                    buttons.CloseComponent();

                    buttons.OpenComponent<MudIconButton>(136);
                    buttons.AddAttribute(137, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                    buttons.AddAttribute(138, "Size", Size.Small);
                    buttons.AddAttribute(139, "Color", Color.Error);
                    buttons.AddAttribute(140, "Variant", Variant.Filled);
                    buttons.AddAttribute(141, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                    buttons.AddAttribute(142, "DropShadow", false);
                    buttons.AddAttribute(143, "Class", "my-auto");
                    buttons.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            cell.CloseComponent();
        }));
        columns.CloseComponent();
    }

    /// <summary>
    /// OpenRegion gives each call its own sequence scope. That lets the inner numbers 0–8 repeat on
    /// every call, while the outer numbers 46, 57, 68, 79 and 101 keep the calls apart.
    /// </summary>
    private static void RenderTextColumn(RenderTreeBuilder columns, int sequence, string title, Func<Shared.Models.AdvancePayment, object> value)
    {
        columns.OpenRegion(sequence);
        columns.OpenComponent<TemplateColumn<Shared.Models.AdvancePayment>>(0);
        columns.AddAttribute(1, "Title", title);
        columns.AddAttribute(2, "Sortable", (bool?)false);
        columns.AddAttribute(3, "Filterable", (bool?)false);
        columns.AddAttribute(4, "CellTemplate", (RenderFragment<CellContext<Shared.Models.AdvancePayment>>)(context => cell =>
        {
            cell.OpenElement(5, "p");
            cell.AddAttribute(6, "style", "font-weight:600;font-size:14px;");
            // The selector result is written with AddContent, which renders it as text. A null
            // result renders nothing.
            cell.AddContent(7, value(context.Item));
            cell.CloseElement();
            cell.OpenComponent<MudSpacer>(8);
            cell.CloseComponent();
        }));
        columns.CloseComponent();
        columns.CloseRegion();
    }

    #endregion

    /// <summary>
    /// Settings are awaited before the list, so settingsViewModel is set by the time the first data
    /// render occurs.
    /// </summary>
    protected async override Task OnInitializedAsync()
    {
        settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
        await LoadData();
    }

    /// <summary>
    /// Starts LoadData on the thread pool and returns without waiting for it or requesting a
    /// re-render.
    /// </summary>
    private void CallLoadData()
    {
        var listTask = Task.Run(async () =>
    {
        await LoadData();
    });
    }


    protected async Task LoadData()
    {
        // Replaces Elements with the server list. When called from an event handler, the re-render
        // after the handler shows the new rows.
        Elements = await httpContext.GetListItems<Shared.Models.AdvancePayment>($"api/AdvancePayment/GetListAsync");
    }

    #region - Models Call Back

    private async Task CreateAsync()
    {
        // A new record is seeded with the current time as PaymentDate and zero or empty defaults.
        // The dialog receives these under parameter names that must match its own parameter
        // properties.
        var parameters = new DialogParameters();
        parameters.Add("settingsViewModel", settingsViewModel);
        parameters.Add("advancePaymentDto", new AdvancePaymentDto()
            {
                PaymentDate = DateTime.Now,
                Code = 0,
                PrefixAdv = "",
                EntryNo = "",
                LevelId = 0,
                PaymentMode = "",
                EmpDetailId = 0,
                Amount =0
            });

        var dialog = _dialogService.Show<AddOrUpdate>("Create", parameters);
        var result = await dialog.Result;
        // A dialog closed without result data sends nothing, reloads nothing and shows no message.
        if (result.Data != null)
        {
            // The new record is posted first and the list reloaded afterwards, so the grid picks
            // up whatever the server saved.
            await httpContext.PostItem(result.Data as AdvancePaymentDto, "api/AdvancePayment/AddAsync");
            await LoadData();
            snackbar.Add("Created Successfully", severity: Severity.Success);
        }
    }

    /// <summary>
    /// Update Popup
    /// </summary>
    public async Task UpdateAsync(Shared.Models.AdvancePayment e)
    {
        // The row is copied into a new DTO, including Id and IsActive. Edits made in the dialog
        // therefore do not change the grid row; the grid only changes on the reload after the PUT.
        var parameters = new DialogParameters();
        parameters.Add("settingsViewModel", settingsViewModel);
        parameters.Add("advancePaymentDto", new AdvancePaymentDto()
        {
            Id=e.Id,
            PaymentDate = e.PaymentDate,
            Code = e.Code,
            PrefixAdv = e.PrefixAdv,
            EntryNo =e.EntryNo,
            LevelId = e.LevelId,
            PaymentMode = e.PaymentMode,
            EmpDetailId = e.EmpDetailId,
            Amount =e.Amount,
            IsActive = e.IsActive
        });

        var dialog = _dialogService.Show<AddOrUpdate>("Update", parameters);
        var result = await dialog.Result;
        if (result.Data != null)
        {            
            // Unlike CreateAsync, the success message is shown before the list is reloaded.
            await httpContext.PutItem(result.Data as AdvancePaymentDto, "api/AdvancePayment/UpdateAsync");
            snackbar.Add("Updated Successfully", severity: Severity.Success);
            await LoadData();

        }
    }
    
    private async Task ToggleStatusAsync(Shared.Models.AdvancePayment e, bool value)
    {
        // The row is changed in place first, so the switch keeps its new position without a
        // reload. The full record is then sent with the same update endpoint that UpdateAsync
        // uses.
        e.IsActive = value;
        await httpContext.PutItem(new AdvancePaymentDto()
        {
            Id = e.Id,
            PaymentDate = e.PaymentDate,
            Code = e.Code,
            PrefixAdv = e.PrefixAdv,
            EntryNo = e.EntryNo,
            LevelId = e.LevelId,
            PaymentMode = e.PaymentMode,
            EmpDetailId = e.EmpDetailId,
            Amount = e.Amount,
            IsActive = e.IsActive
        }, "api/AdvancePayment/UpdateAsync");
    }

    private async Task DeleteAsync(Shared.Models.AdvancePayment e)
    {
        // The message box returns true for "Delete!" and false or null otherwise. Only an explicit
        // true goes on to delete.
        bool? result = await _dialogService.ShowMessageBox("Delete Confirmation", "Deleting can not be undone!", yesText: "Delete!", cancelText: "Cancel");
        // The placeholder is replaced with the row id. For example, Id 42 gives
        // "api/AdvancePayment/DeleteAsync/42". The list is reloaded after the call.
        if (result == true)
        {
            //remove from database
            await httpContext.DeleteItem($"api/AdvancePayment/DeleteAsync/{"{id}"}".Replace("{id}", e.Id.ToString()));
            await LoadData();
            snackbar.Add("Record Deleted", severity: Severity.Success);
        }
    }

    #endregion
    #region - SignalR Trigger
    HubConnection hubConnection;
    /// <summary>
    /// Calls the hub method named SendMessage with no arguments.
    /// </summary>
    private Task SendMessage() =>
    hubConnection.SendAsync(methodName: "SendMessage");

    public bool IsConnected => hubConnection.State == HubConnectionState.Connected;

    /// <summary>
    /// Starts disposing the hub connection and discards the returned task instead of awaiting it.
    /// </summary>
    public void Dispose()
    {
        _ = hubConnection.DisposeAsync();
    }

    #endregion
    // events
    private void RowClicked(DataGridRowClickEventArgs<Shared.Models.AdvancePayment> args)
    {
        // Each event is inserted at index 0, so _events lists the newest first. The row item is
        // included as JSON text.
        _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");

    }

    private void SelectedItemsChanged(HashSet<Shared.Models.AdvancePayment> items)
    {
        // The whole set of selected rows is serialised into a single entry at the front of
        // _events.
        _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
    }
}
