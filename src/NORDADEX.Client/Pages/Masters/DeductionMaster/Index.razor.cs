/*
 * Renders an authorized page that lists deduction master records in a MudBlazor data grid, built
 * by hand with RenderTreeBuilder instead of Razor markup. On initialization it loads settings,
 * then fetches the list into Elements, which feeds the grid, the panel title count and the
 * duplicate-name checks. A search box writes _searchString, and the grid's quick filter reads it
 * on each render. Create and edit open the AddOrUpdate dialog, re-fetch the list to reject a name
 * that already exists, then post or put and reload. The status switch and the delete button call
 * the API directly from the row.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Net.Http;
using System.Text.Json;
using Microsoft.JSInterop;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.Models;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Masters.DeductionMaster;

[Authorize]
[Route("/Masters/Deduction/index")]
public class Index : ComponentBase
{
    /// <summary>
    /// Injected services. HttpClientBase supplies the GetItem, GetListItems, PostItem, PutItem and
    /// DeleteItem calls, which take relative API paths. The dialog service hosts both the
    /// AddOrUpdate form and the delete confirmation.
    /// </summary>
    [Inject] private NavigationManager NavigationHelper { get; set; }
    [Inject] private ISnackbar snackbar { get; set; }
    [Inject] private HttpClientBase httpContext { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    /// <summary>
    /// Each entry takes a label, an href, a disabled flag of false and SVG path markup for the
    /// icon. The list is copied to an array when it is passed to BlazePage.
    /// </summary>
    private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
   {
        new BreadcrumbItem("Home", href: "#",false,"<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
        new BreadcrumbItem("Masters", href: "#",false,"<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
        new BreadcrumbItem("Deduction", href: "#",false,"<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm5 11H7v-2h10v2z\"/>")
   };
    /// <summary>
    /// Starts as an empty instance and is replaced by the API result in OnInitializedAsync. Both
    /// dialogs receive it unchanged.
    /// </summary>
    public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();


    /// <summary>
    /// Every fetch replaces this list as a whole rather than changing it in place. It starts empty,
    /// not null, so the loading branch in RenderPanelContent shows only if a fetch returns null.
    /// </summary>
    private IEnumerable<NORDADEX.Shared.Models.DeductionMaster> Elements = new List<NORDADEX.Shared.Models.DeductionMaster>();

    #region For Search

    /// <summary>
    /// Null until the user types. It is bound two-way to the search input in RenderPanelActions.
    /// </summary>
    private string _searchString;
    private bool _sortNameByLength;

    private Func<NORDADEX.Shared.DTO.DeductionMasterDto, object> _sortBy => x =>
    {
        if (_sortNameByLength)
            return x.Name.Length;
        else
            return x.Name;
    };

    /// <summary>
    /// A blank or whitespace search keeps every row. Otherwise the row is kept when its Name
    /// contains the text, ignoring case; for example "med" matches "Medical".
    /// </summary>
    private Func<NORDADEX.Shared.Models.DeductionMaster, bool> _quickFilter => x =>
    {

        if (string.IsNullOrWhiteSpace(_searchString))
            return true;
        if (x.Name.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
            return true;

        return false;
    };
    #endregion

    #region Layout

    /// <summary>
    /// Sequence numbers are literal constants that Blazor's diffing uses to match frames between
    /// renders. They run across the helper methods, so new frames need unused numbers rather than
    /// reused or computed ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BlazePage>(0);
        builder.AddAttribute(1, "Title", "Deduction");
        builder.AddAttribute(2, "Breadcrumbs", _breadcrumbItems.ToArray());
        // Each nested ChildContent is its own RenderFragment lambda with its own builder, so
        // frames are opened and closed inside the lambda that owns them.
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(pageContent =>
        {
            pageContent.OpenComponent<MudGrid>(4);
            pageContent.AddAttribute(5, "ChildContent", (RenderFragment)(gridContent =>
            {
                gridContent.OpenComponent<MudItem>(6);
                gridContent.AddAttribute(7, "sm", 12);
                gridContent.AddAttribute(8, "ChildContent", (RenderFragment)(itemContent =>
                {
                    itemContent.OpenComponent<BlazePanel>(9);
                    // Counts the full list, not the filtered rows: with 12 records and a search
                    // matching 3, the title still reads "Deduction (12)". A null list gives 0.
                    itemContent.AddAttribute(10, "Title", $"Deduction ({Elements?.Count() ?? 0})");
                    itemContent.AddAttribute(11, "PanelActionsSpacing", 4);
                    // The method groups match the RenderFragment signature, so the cast turns them
                    // into delegates. Sequence 27 comes after the range 13–26, which
                    // RenderPanelActions uses.
                    itemContent.AddAttribute(12, "PanelActionsTemplate", (RenderFragment)RenderPanelActions);
                    itemContent.AddAttribute(27, "ChildContent", (RenderFragment)RenderPanelContent);
                    itemContent.CloseComponent();
                }));
                gridContent.CloseComponent();
            }));
            pageContent.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Draws the panel header: the search box, then the Add button that starts CreateAsync.
    /// </summary>
    private void RenderPanelActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudInput<string>>(13);
        // Immediate makes ValueChanged fire on each keystroke instead of on blur, so the grid
        // filters while the user types.
        builder.AddAttribute(14, "Immediate", true);
        builder.AddAttribute(15, "Variant", Variant.Outlined);
        builder.AddAttribute(16, "Placeholder", "Type to search");
        builder.AddAttribute(17, "Margin", Margin.Dense);
        builder.AddAttribute(18, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
        builder.AddAttribute(19, "Value", _searchString);
        // Because the callback is created with this as the receiver, the component re-renders
        // after _searchString is set, and the new value reaches the quick filter.
        builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
        builder.CloseComponent();

        builder.OpenComponent<BlazeButton>(22);
        builder.AddAttribute(23, "Color", Color.Info);
        builder.AddAttribute(24, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>");
        builder.AddAttribute(25, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
        builder.AddAttribute(26, "Text", "Add");
        builder.CloseComponent();
    }

    /// <summary>
    /// Draws either a spinner with "Loading Data" when Elements is null, or the data grid; the
    /// early return keeps the grid from rendering against a null list.
    /// </summary>
    private void RenderPanelContent(RenderTreeBuilder builder)
    {
        if (Elements == null)
        {
            builder.OpenComponent<MudStack>(28);
            builder.AddAttribute(29, "Class", "flex mx-auto opacity-60");
            builder.AddAttribute(30, "Row", true);
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(stackContent =>
            {
                stackContent.AddMarkupContent(32, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                stackContent.OpenComponent<MudText>(33);
                stackContent.AddAttribute(34, "Class", "my-auto");
                stackContent.AddAttribute(35, "ChildContent", (RenderFragment)(textContent =>
                {
                    textContent.AddContent(36, "Loading Data");
                }));
                stackContent.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        // The grid works on the client over the full Elements list. The quick filter narrows rows,
        // and the pager below splits the filtered result into pages.
        builder.OpenComponent<MudDataGrid<NORDADEX.Shared.Models.DeductionMaster>>(37);
        builder.AddAttribute(38, "Elevation", 0);
        builder.AddAttribute(39, "Items", Elements);
        builder.AddAttribute(40, "Filterable", false);
        builder.AddAttribute(41, "QuickFilter", _quickFilter);
        builder.AddAttribute(42, "SortMode", SortMode.Multiple);
        builder.AddAttribute(43, "Groupable", false);
        builder.AddAttribute(44, "Hover", true);
        builder.AddAttribute(45, "Columns", (RenderFragment)RenderColumns);
        builder.AddAttribute(111, "PagerContent", (RenderFragment)(pagerContent =>
        {
            pagerContent.OpenComponent<MudDataGridPager<NORDADEX.Shared.Models.DeductionMaster>>(112);
            pagerContent.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Defines four template columns: uppercased name, an active switch, a text cell, and the edit
    /// and delete buttons.
    /// </summary>
    private void RenderColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TemplateColumn<NORDADEX.Shared.Models.DeductionMaster>>(46);
        builder.AddAttribute(47, "Title", "DeductionList");
        builder.AddAttribute(48, "Sortable", (bool?)false);
        builder.AddAttribute(49, "Filterable", (bool?)false);
        builder.AddAttribute(50, "CellTemplate", (RenderFragment<CellContext<NORDADEX.Shared.Models.DeductionMaster>>)(context => cellContent =>
        {
            cellContent.OpenElement(51, "p");
            cellContent.AddAttribute(52, "style", "font-weight:600;font-size:14px;");
            // Upper-casing affects display only. Filtering and duplicate checks use the stored
            // Name. ToUpper with no argument follows the current culture.
            cellContent.AddContent(53, context.Item.Name.ToUpper());
            cellContent.CloseElement();
            cellContent.OpenComponent<MudSpacer>(55);
            cellContent.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<NORDADEX.Shared.Models.DeductionMaster>>(57);
        builder.AddAttribute(58, "Title", "Status");
        builder.AddAttribute(59, "Sortable", (bool?)false);
        builder.AddAttribute(60, "Filterable", (bool?)false);
        builder.AddAttribute(61, "CellTemplate", (RenderFragment<CellContext<NORDADEX.Shared.Models.DeductionMaster>>)(context => cellContent =>
        {
            cellContent.OpenComponent<MudSwitch<bool>>(62);
            cellContent.AddAttribute(63, "Color", Color.Success);
            cellContent.AddAttribute(64, "UncheckedColor", Color.Error);
            // The switch shows the row's IsActive. UpdateStatusAsync sets that flag on the same
            // row object, so the switch keeps the new state on the next render without a reload.
            cellContent.AddAttribute(65, "Value", context.Item.IsActive);
            // The lambda captures this cell's item, so each switch updates its own row.
            cellContent.AddAttribute(66, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => UpdateStatusAsync(context.Item, value)));
            cellContent.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<NORDADEX.Shared.Models.DeductionMaster>>(68);
        builder.AddAttribute(69, "Title", "Notes");
        builder.AddAttribute(70, "Sortable", (bool?)false);
        builder.AddAttribute(71, "Filterable", (bool?)false);
        builder.AddAttribute(72, "CellTemplate", (RenderFragment<CellContext<NORDADEX.Shared.Models.DeductionMaster>>)(context => cellContent =>
        {
            cellContent.OpenElement(73, "p");
            cellContent.AddAttribute(74, "style", "font-weight:600;font-size:14px;");
            cellContent.AddContent(75, context.Item.CreatedAt);
            cellContent.CloseElement();
            cellContent.OpenComponent<MudSpacer>(77);
            cellContent.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<NORDADEX.Shared.Models.DeductionMaster>>(79);
        builder.AddAttribute(80, "Title", "Actions");
        builder.AddAttribute(81, "Sortable", (bool?)false);
        builder.AddAttribute(82, "HeaderTemplate", (RenderFragment<HeaderContext<NORDADEX.Shared.Models.DeductionMaster>>)(context => headerContent =>
        {
            headerContent.OpenComponent<MudStack>(83);
            headerContent.AddAttribute(84, "Class", "mx-auto");
            headerContent.AddAttribute(85, "ChildContent", (RenderFragment)(stackContent =>
            {
                stackContent.AddContent(86, "Actions");
            }));
            headerContent.CloseComponent();
        }));
        builder.AddAttribute(87, "CellTemplate", (RenderFragment<CellContext<NORDADEX.Shared.Models.DeductionMaster>>)(context => cellContent =>
        {
            cellContent.OpenComponent<MudStack>(88);
            cellContent.AddAttribute(89, "ChildContent", (RenderFragment)(outerStack =>
            {
                outerStack.OpenComponent<MudStack>(90);
                outerStack.AddAttribute(91, "Class", "mx-auto");
                outerStack.AddAttribute(92, "Row", true);
                outerStack.AddAttribute(93, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<MudIconButton>(94);
                    // Each button captures its own row through context.Item. The edit button opens
                    // the update dialog for that record.
                    buttons.AddAttribute(95, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                    buttons.AddAttribute(96, "Size", Size.Small);
                    buttons.AddAttribute(97, "Color", Color.Success);
                    buttons.AddAttribute(98, "Variant", Variant.Filled);
                    buttons.AddAttribute(99, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                    buttons.AddAttribute(100, "DropShadow", false);
                    buttons.AddAttribute(101, "Class", "my-auto");
                    buttons.CloseComponent();

                    buttons.OpenComponent<MudIconButton>(103);
                    // The delete button asks for confirmation before anything is sent.
                    buttons.AddAttribute(104, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                    buttons.AddAttribute(105, "Size", Size.Small);
                    buttons.AddAttribute(106, "Color", Color.Error);
                    buttons.AddAttribute(107, "Variant", Variant.Filled);
                    buttons.AddAttribute(108, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                    buttons.AddAttribute(109, "DropShadow", false);
                    buttons.AddAttribute(110, "Class", "my-auto");
                    buttons.CloseComponent();
                }));
                outerStack.CloseComponent();
            }));
            cellContent.CloseComponent();
        }));
        builder.CloseComponent();
    }
    #endregion

    /// <summary>
    /// Settings are awaited before the list. Blazor renders once when the first await yields, so
    /// the grid first appears with the initial empty list and renders again after both calls
    /// finish.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        settingsViewModel = await httpContext.GetItem<NORDADEX.Shared.DTO.SettingsViewModel>("api/Settings/GetAsync");
        await LoadData();
    }

    #region CallLoadData

    private void CallLoadData()
    {
        Task.Run(async () =>
        {
            await LoadData();
        });
    }
    #endregion
    /// <summary>
    /// Replaces Elements with a fresh server list and does not call StateHasChanged itself. When it
    /// runs inside an event handler, the re-render comes when the handler finishes.
    /// </summary>
    protected async Task LoadData()
    {
        Elements = await httpContext.GetListItems<NORDADEX.Shared.Models.DeductionMaster>("api/DeductionMaster/GetListAsync");

    }
    #region Crud Operation
    /// <summary>
    /// Opens the form with a blank DTO and waits on Result until the dialog closes. Null Data means
    /// the dialog returned nothing, and no request is made.
    /// </summary>
    private async Task CreateAsync()
    {
        var parameters = new DialogParameters();
        parameters.Add("settingsViewModel", settingsViewModel);
        parameters.Add("deductionMasterDto", new NORDADEX.Shared.DTO.DeductionMasterDto() { Name = "" });
        var dialog = await _dialogService.Show<AddOrUpdate>("Create", parameters).Result;
        if (dialog.Data != null)
        {
            var model = dialog.Data as NORDADEX.Shared.DTO.DeductionMasterDto;
            // Re-fetches the list so the duplicate check sees current server data and not the
            // possibly stale grid contents. This also refreshes the grid even when the name is
            // then rejected.
            Elements = await httpContext.GetListItems<NORDADEX.Shared.Models.DeductionMaster>("api/DeductionMaster/GetListAsync");

            // Names are compared after ToLower on both sides, so an existing "Tax" blocks a new
            // "TAX" or "tax". On a match nothing is posted.
            if (Elements.Any(x => x.Name.ToLower() == model?.Name.ToLower()))
            {
                snackbar.Add("Name  Already Exist", Severity.Error);
            }
            else
            {

                // After the post succeeds the list is reloaded, so the grid shows the new record
                // as the server stored it, and only then is success shown.
                await httpContext.PostItem(dialog.Data as NORDADEX.Shared.DTO.DeductionMasterDto, "api/DeductionMaster/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }
    }

    /// <summary>
    /// Copies Id, Name and IsActive into a new DTO, so edits in the dialog never touch the grid's
    /// row object. Only the saved result is sent.
    /// </summary>
    public async Task UpdateAsync(NORDADEX.Shared.Models.DeductionMaster e)
    {
        var parameters = new DialogParameters();
        parameters.Add("settingsViewModel", settingsViewModel);
        parameters.Add("deductionMasterDto", new NORDADEX.Shared.DTO.DeductionMasterDto()
        {


            Id = e.Id,
            Name = e.Name,
            IsActive = e.IsActive


        });
        var dialog = await _dialogService.Show<AddOrUpdate>("Update", parameters).Result;
        if (dialog.Data != null)
        {
            var model = dialog.Data as NORDADEX.Shared.DTO.DeductionMasterDto;
            Elements = await httpContext.GetListItems<NORDADEX.Shared.Models.DeductionMaster>("api/DeductionMaster/GetListAsync");


            // The record's own Id is excluded from the check, so renaming "Tax" to "tax" on the
            // same record is allowed. The same name on a different Id is rejected.
            if (Elements.Any(x => x.Name.ToLower() == model?.Name.ToLower() && x.Id != model?.Id))
            {
                snackbar.Add("Name Already Exist", Severity.Error);
            }
            else
            {
                // Sends the dialog's DTO through the same update endpoint that the status switch
                // uses. The success message is queued before the reload, so it appears even while
                // the list is still being fetched.
                await httpContext.PutItem(dialog.Data as NORDADEX.Shared.DTO.DeductionMasterDto, "api/DeductionMaster/UpdateAsync");
                snackbar.Add("Updated Successfully", Severity.Success);
                await LoadData();
            }
        }
    }

    /// <summary>
    /// Sets the flag on the row first, so the switch shows the change at once. It then sends a full
    /// DTO with the row's current Name and no reload, so the grid relies on that local change.
    /// </summary>
    private async Task UpdateStatusAsync(NORDADEX.Shared.Models.DeductionMaster e, bool value)
    {
        e.IsActive = value;
        await httpContext.PutItem(new NORDADEX.Shared.DTO.DeductionMasterDto() { Id = e.Id, Name = e.Name, IsActive = value }, "api/DeductionMaster/UpdateAsync");
    }

    /// <summary>
    /// ShowMessageBox gives true for the yes button and false or null otherwise. The strict
    /// comparison with true means a dismissed or cancelled box deletes nothing.
    /// </summary>
    private async Task DeleteAsync(NORDADEX.Shared.Models.DeductionMaster e)
    {
        bool? result = await _dialogService.ShowMessageBox(
            "Delete Confirmation",
            "Deleting can not be undone!",
            yesText: "Delete!", cancelText: "Cancel");

        if(result == true)
        {

            // The record's Id is placed into the {id} segment of the route. For example, Id 7
            // gives api/DeductionMaster/DeleteAsync/7. The list is reloaded afterwards, so the
            // removed row disappears from the grid and the title count.
            await httpContext.DeleteItem("api/DeductionMaster/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));
            await LoadData();
            snackbar.Add("Record Deleted", Severity.Success);
        }



    }
    #endregion

    #region For Singalr
    private HubConnection hubConnection;
    private Task SendMessage() => hubConnection.SendAsync("SendMessage");
    public bool IsConnected => hubConnection.State == HubConnectionState.Connected;

    public void Dispose()
    {
        hubConnection.DisposeAsync();
    }
    private List<string> _events = new List<string>();
    private void RowClicked(DataGridRowClickEventArgs<NORDADEX.Shared.Models.DeductionMaster> args)
    {
        _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
    }

    private void SelectedItemsChanged(HashSet<NORDADEX.Shared.Models.DeductionMaster> items)
    {
        _events.Insert(0, $"Event = SelectedItemsChanged, Data = {JsonSerializer.Serialize(items)}");
    }
    #endregion

}
