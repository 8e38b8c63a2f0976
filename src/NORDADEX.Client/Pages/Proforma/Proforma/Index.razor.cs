/*
 * Proforma list page whose UI is written directly with RenderTreeBuilder calls. At start it loads
 * settings and the proforma list over HTTP, then renders a breadcrumbed page containing a
 * searchable MudDataGrid; each row offers edit, delete and print actions. The search box writes
 * _searchString, and _quickFilter reads it on each render to hide rows by customer name. Add and
 * edit navigate to the add-or-update page, while delete asks for confirmation, calls the API and
 * reloads Elements. isVisible drives a page overlay spinner during the initial load and report
 * fetch, and a temporary drawer exists in the tree only while openv3 is true.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using MudBlazor;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Proforma.Proforma;

/// <summary>
/// The class builds its own render tree, so the route and authorization attributes sit on the class
/// itself; only signed-in users reach the page.
/// </summary>
[Authorize]
[Route("/proforma/proforma/index")]
public class Index : ComponentBase
{
    /// <summary>
    /// Raw SVG path markup, used as MudBlazor icon strings in the same form as its built-in icon
    /// constants.
    /// </summary>
    private const string PanelIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>";
    private const string SearchIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>";
    private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";
    private const string PrintIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>";

    /// <summary>
    /// Breadcrumb trail handed to BlazePage, copied to an array on every render.
    /// </summary>
    private List<BreadcrumbItem> _breadcrumbItems = new()
    {
        new BreadcrumbItem("Home", href: "#", disabled: false, icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
        new BreadcrumbItem("Transaction", href: "#", disabled: false, icon: PanelIcon),
        new BreadcrumbItem("Proforma", href: "#", disabled: false, icon: PanelIcon),
    };

    /// <summary>
    /// Loaded at start and handed to the drawer content together with MaterialDto.
    /// </summary>
    public SettingsViewModel settingsViewModel { get; set; } = new();

    /// <summary>
    /// Starts as an empty list, so the grid renders with a count of zero until LoadData replaces
    /// it.
    /// </summary>
    IEnumerable<ProformaListDTO> Elements = new List<ProformaListDTO>();

    private bool open;
    private bool openv2;
    /// <summary>
    /// openv3, anchorv3, width and height together configure the drawer; OpenDrawerv3 sets them in
    /// one step.
    /// </summary>
    private bool openv3;
    private Anchor anchor;
    private Anchor anchorv2;
    private Anchor anchorv3;
    private string width;
    private string height;

    private ProformaDTO MaterialDto { get; set; }

    /// <summary>
    /// Bound to the search box and read by _quickFilter.
    /// </summary>
    private string _searchString;

    private bool _sortNameByLength;

    private HubConnection hubConnection;

    /// <summary>
    /// Filled newest-first by RowClicked and SelectedItemsChanged.
    /// </summary>
    List<string> _events = new();

    /// <summary>
    /// Renders up to three siblings in order: the drawer when open, the page, then the overlay.
    /// Each literal sequence number identifies a frame for Blazor's diffing and must stay the same
    /// across renders, so new frames need fresh literal numbers, never computed ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The drawer leaves the tree entirely when openv3 is false, so closing it discards its
        // content.
        if (openv3)
        {
            builder.OpenComponent<MudDrawer>(0);
            builder.AddAttribute(1, "Style", "background-color:white");
            builder.AddAttribute(2, "Width", width);
            builder.AddAttribute(3, "Height", height);
            builder.AddAttribute(4, "Anchor", anchorv3);
            builder.AddAttribute(5, "Elevation", 1);
            builder.AddAttribute(6, "Variant", DrawerVariant.Temporary);
            builder.AddAttribute(7, "Open", openv3);
            // The temporary drawer reports its own close, such as a click outside it, through this
            // callback, which keeps openv3 in step.
            builder.AddAttribute(8, "OpenChanged", EventCallback.Factory.Create<bool>(this, value => openv3 = value));
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(drawer =>
            {
                drawer.OpenElement(10, "AddPayment");
                drawer.AddAttribute(11, "settingsViewModel", settingsViewModel);
                drawer.AddAttribute(12, "model", MaterialDto);
                drawer.CloseElement();
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<BlazePage>(13);
        builder.AddAttribute(14, "Title", "Proforma");
        builder.AddAttribute(15, "Breadcrumbs", _breadcrumbItems.ToArray());
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(page =>
        {
            page.OpenComponent<MudGrid>(17);
            page.AddAttribute(18, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(19);
                grid.AddAttribute(20, "sm", 12);
                grid.AddAttribute(21, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<BlazePanel>(22);
                    // Counts every loaded row, not the rows left by the search; for example, 12
                    // rows give "Proforma (12)" and null Elements gives "Proforma (0)".
                    item.AddAttribute(23, "Title", $"Proforma ({Elements?.Count() ?? 0})");
                    item.AddAttribute(24, "PanelActionsSpacing", 4);
                    // The casts turn method groups into RenderFragments, which BlazePanel renders
                    // as its header actions and body.
                    item.AddAttribute(25, "PanelActionsTemplate", (RenderFragment)RenderPanelActions);
                    item.AddAttribute(40, "ChildContent", (RenderFragment)RenderPanelContent);
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            page.CloseComponent();
        }));
        builder.CloseComponent();

        // Drawn after the page so it sits on top; Visible follows isVisible, so it shows during
        // the initial load and while a report is fetched.
        builder.OpenComponent<MudOverlay>(155);
        builder.AddAttribute(156, "Visible", isVisible);
        builder.AddAttribute(157, "DarkBackground", true);
        builder.AddAttribute(158, "Absolute", true);
        builder.AddAttribute(159, "ChildContent", (RenderFragment)(overlay =>
        {
            overlay.OpenComponent<MudProgressCircular>(160);
            overlay.AddAttribute(161, "Color", Color.Secondary);
            overlay.AddAttribute(162, "Indeterminate", true);
            overlay.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderPanelActions(RenderTreeBuilder actions)
    {
        actions.OpenComponent<MudInput<string>>(26);
        // Immediate makes the input raise ValueChanged on each keystroke instead of on blur, so
        // the grid filters while the user types.
        actions.AddAttribute(27, "Immediate", true);
        actions.AddAttribute(28, "Variant", Variant.Outlined);
        actions.AddAttribute(29, "Placeholder", "Type to search");
        actions.AddAttribute(30, "Margin", Margin.Dense);
        actions.AddAttribute(31, "AdornmentIcon", SearchIcon);
        actions.AddAttribute(32, "Value", _searchString);
        // The callback is created with this component as receiver, so setting _searchString also
        // re-renders the page and the grid re-applies _quickFilter.
        actions.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
        actions.CloseComponent();

        actions.OpenComponent<BlazeButton>(35);
        actions.AddAttribute(36, "Color", Color.Info);
        actions.AddAttribute(37, "Icon", AddIcon);
        // Plain navigation; nothing is created until the add-or-update page saves.
        actions.AddAttribute(38, "OnClick", EventCallback.Factory.Create(this, CreateProformaAsync));
        actions.AddAttribute(39, "Text", "Add");
        actions.CloseComponent();
    }

    private void RenderPanelContent(RenderTreeBuilder content)
    {
        // Reached only if LoadData stored null, because the initial empty list goes straight to
        // the grid.
        if (Elements == null)
        {
            content.OpenComponent<MudStack>(41);
            content.AddAttribute(42, "Class", "flex mx-auto opacity-60");
            content.AddAttribute(43, "Row", true);
            content.AddAttribute(44, "ChildContent", (RenderFragment)(loading =>
            {
                loading.AddMarkupContent(45, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                loading.OpenComponent<MudText>(46);
                loading.AddAttribute(47, "Class", "my-auto");
                loading.AddAttribute(48, "ChildContent", (RenderFragment)(text => text.AddContent(49, "Loading Data")));
                loading.CloseComponent();
            }));
            content.CloseComponent();
            return;
        }

        content.OpenComponent<MudDataGrid<ProformaListDTO>>(50);
        content.AddAttribute(51, "Elevation", 0);
        // The grid receives the full in-memory list and applies the quick filter, sorting and
        // paging itself on the client.
        content.AddAttribute(52, "Items", Elements);
        content.AddAttribute(53, "Filterable", false);
        // _quickFilter is a property that builds its lambda on each read, and that lambda reads
        // _searchString when it runs, so the current text is always used.
        content.AddAttribute(54, "QuickFilter", _quickFilter);
        content.AddAttribute(55, "SortMode", SortMode.Multiple);
        content.AddAttribute(56, "Hideable", false);
        content.AddAttribute(57, "Dense", true);
        content.AddAttribute(58, "Columns", (RenderFragment)RenderColumns);
        content.AddAttribute(152, "PagerContent", (RenderFragment)(pager =>
        {
            pager.OpenComponent<MudDataGridPager<ProformaListDTO>>(153);
            pager.CloseComponent();
        }));
        content.CloseComponent();
    }

    /// <summary>
    /// Emits five columns: number, proforma date, due date, customer and contact, and row actions.
    /// Sorting is turned off on each of them, and filtering on all but Actions.
    /// </summary>
    private void RenderColumns(RenderTreeBuilder columns)
    {
        columns.OpenComponent<PropertyColumn<ProformaListDTO, string>>(59);
        columns.AddAttribute(60, "Property", (Expression<Func<ProformaListDTO, string>>)(x => x.ProformaNo));
        columns.AddAttribute(61, "Title", "No");
        columns.AddAttribute(62, "Sortable", (bool?)false);
        columns.AddAttribute(63, "Filterable", (bool?)false);
        columns.AddAttribute(64, "ChildContent", (RenderFragment)(no => no.AddContent(65, "#")));
        columns.CloseComponent();

        columns.OpenComponent<TemplateColumn<ProformaListDTO>>(67);
        columns.AddAttribute(68, "Title", "Proforma Date");
        columns.AddAttribute(69, "Sortable", (bool?)false);
        columns.AddAttribute(70, "Filterable", (bool?)false);
        // Shows the date line and a 12-hour time line under it. A null date leaves both lines
        // empty; a 14:05 value shows as 02:05 followed by the culture's PM designator.
        columns.AddAttribute(71, "CellTemplate", (RenderFragment<CellContext<ProformaListDTO>>)(context => cell =>
        {
            cell.OpenElement(72, "p");
            cell.AddAttribute(73, "style", "font-weight:400;font-size:14px;");
            cell.AddContent(74, context.Item.ProformaDate?.ToString("dd-MM-yyyy"));
            cell.CloseElement();
            cell.OpenComponent<MudSpacer>(76);
            cell.CloseComponent();
            cell.OpenElement(78, "p");
            cell.AddAttribute(79, "style", "font-style: italic");
            cell.AddContent(80, context.Item.ProformaDate?.ToString("hh:mm tt"));
            cell.CloseElement();
        }));
        columns.CloseComponent();

        columns.OpenComponent<TemplateColumn<ProformaListDTO>>(82);
        columns.AddAttribute(83, "Title", "Due Date");
        columns.AddAttribute(84, "Sortable", (bool?)false);
        columns.AddAttribute(85, "Filterable", (bool?)false);
        // Same two-line layout as the proforma date, applied to DueDate.
        columns.AddAttribute(86, "CellTemplate", (RenderFragment<CellContext<ProformaListDTO>>)(context => cell =>
        {
            cell.OpenElement(87, "p");
            cell.AddAttribute(88, "style", "font-weight:400;font-size:14px;");
            cell.AddContent(89, context.Item.DueDate?.ToString("dd-MM-yyyy"));
            cell.CloseElement();
            cell.OpenComponent<MudSpacer>(91);
            cell.CloseComponent();
            cell.OpenElement(93, "p");
            cell.AddAttribute(94, "style", "font-style: italic");
            cell.AddContent(95, context.Item.DueDate?.ToString("hh:mm tt"));
            cell.CloseElement();
        }));
        columns.CloseComponent();

        columns.OpenComponent<TemplateColumn<ProformaListDTO>>(97);
        columns.AddAttribute(98, "Title", "Customer/Site");
        columns.AddAttribute(99, "Sortable", (bool?)false);
        columns.AddAttribute(100, "Filterable", (bool?)false);
        // Customer name on top, with the contact number in italics beneath it.
        columns.AddAttribute(101, "CellTemplate", (RenderFragment<CellContext<ProformaListDTO>>)(context => cell =>
        {
            cell.OpenElement(102, "p");
            cell.AddAttribute(103, "style", "font-weight:400;font-size:14px;");
            cell.AddContent(104, context.Item.CustomerName);
            cell.CloseElement();
            cell.OpenComponent<MudSpacer>(106);
            cell.CloseComponent();
            cell.OpenElement(108, "p");
            cell.AddAttribute(109, "style", "font-style: italic");
            cell.AddContent(110, context.Item.ContactNumber);
            cell.CloseElement();
        }));
        columns.CloseComponent();

        columns.OpenComponent<TemplateColumn<ProformaListDTO>>(112);
        columns.AddAttribute(113, "Title", "Actions");
        columns.AddAttribute(114, "Sortable", (bool?)false);
        // Replaces the plain header text so the title can be centred above the buttons.
        columns.AddAttribute(115, "HeaderTemplate", (RenderFragment<HeaderContext<ProformaListDTO>>)(context => header =>
        {
            header.OpenComponent<MudStack>(116);
            header.AddAttribute(117, "Class", "mx-auto");
            header.AddAttribute(118, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(119, "Actions")));
            header.CloseComponent();
        }));
        // Each lambda captures context.Item, so every button acts on the row it was rendered in.
        columns.AddAttribute(120, "CellTemplate", (RenderFragment<CellContext<ProformaListDTO>>)(context => cell =>
        {
            cell.OpenComponent<MudStack>(121);
            cell.AddAttribute(122, "ChildContent", (RenderFragment)(outer =>
            {
                outer.OpenComponent<MudStack>(123);
                outer.AddAttribute(124, "Class", "mx-auto");
                outer.AddAttribute(125, "Row", true);
                outer.AddAttribute(126, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<MudIconButton>(127);
                    buttons.AddAttribute(128, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateProformaAsync(context.Item)));
                    buttons.AddAttribute(129, "Size", Size.Small);
                    buttons.AddAttribute(130, "Color", Color.Success);
                    buttons.AddAttribute(131, "Variant", Variant.Filled);
                    buttons.AddAttribute(132, "Icon", EditIcon);
                    buttons.AddAttribute(133, "DropShadow", false);
                    buttons.AddAttribute(134, "Class", "my-auto");
                    buttons.CloseComponent();

                    buttons.OpenComponent<MudIconButton>(136);
                    buttons.AddAttribute(137, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                    buttons.AddAttribute(138, "Size", Size.Small);
                    buttons.AddAttribute(139, "Color", Color.Error);
                    buttons.AddAttribute(140, "Variant", Variant.Filled);
                    buttons.AddAttribute(141, "Icon", DeleteIcon);
                    buttons.AddAttribute(142, "DropShadow", false);
                    buttons.AddAttribute(143, "Class", "my-auto");
                    buttons.CloseComponent();

                    buttons.OpenComponent<MudIconButton>(145);
                    buttons.AddAttribute(146, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ReportAsync(context.Item)));
                    buttons.AddAttribute(147, "Size", Size.Small);
                    buttons.AddAttribute(148, "Variant", Variant.Filled);
                    buttons.AddAttribute(149, "Color", Color.Success);
                    buttons.AddAttribute(150, "Icon", PrintIcon);
                    buttons.AddAttribute(151, "Title", "DC");
                    buttons.CloseComponent();
                }));
                outer.CloseComponent();
            }));
            cell.CloseComponent();
        }));
        columns.CloseComponent();
    }

    /// <summary>
    /// Asks for confirmation, deletes through the API, reloads the list, then confirms with a
    /// snackbar.
    /// </summary>
    private async Task DeleteAsync(ProformaListDTO e)
    {
        var result = await _dialogService.ShowMessageBox
        (
            "Delete Confirmation",
            "Deleting can not be undone!",
            yesText: "Delete!",
            cancelText: "Cancel"
        );
        // ShowMessageBox returns a nullable bool that is null when the box is dismissed without a
        // choice. GetValueOrDefault makes both null and false skip the delete.
        if (result.GetValueOrDefault())
        {
            await httpContext.DeleteItem("api/Proforma/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));
            // Reloading before the snackbar means the row is already gone from the grid when the
            // message appears.
            await LoadData();
            snackbar.Add($"Record Deleted", Severity.Success);
        }
    }

    public async Task UpdateCustomerSiteAsync(CustomerDetail e)
    {

    }

    /// <summary>
    /// Empty or whitespace search keeps every row. Otherwise it keeps rows whose CustomerName
    /// contains the text, ignoring case; "nor" keeps "North Site" and "NORTHWAY" but drops "South
    /// Yard".
    /// </summary>
    private Func<ProformaListDTO, bool> _quickFilter => x =>
    {
        if (string.IsNullOrWhiteSpace(_searchString))
            return true;

        if (x.CustomerName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
            return true;

        return false;
    };


    /// <summary>
    /// Only the Bottom anchor sets the size; any other anchor keeps whatever width and height were
    /// last set, null at first.
    /// </summary>
    private void OpenDrawerv3(Anchor anchor)
    {
        openv3 = true;
        anchorv3 = anchor;
        if (anchor == Anchor.Bottom)
        {
            width = "50%";
            height = "100%";
        }
    }

    /// <summary>
    /// Blazor renders once at the first incomplete await, so the overlay appears while settings and
    /// the list load. It is cleared and the page re-rendered afterwards.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        isVisible = true;

        settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");

        await LoadData();

        isVisible = false;
        StateHasChanged();
    }


    /// <summary>
    /// Starts LoadData on Task.Run and returns at once; the caller does not wait for the new rows.
    /// </summary>
    private void CallLoadData()
    {
        Task.Run(async () =>
        {
            await LoadData();
        });
    }

    /// <summary>
    /// Replaces Elements wholesale with the server's list; the caller decides when to re-render.
    /// </summary>
    protected async Task LoadData()
    {
        Elements = await httpContext
             .GetListItems<ProformaListDTO>("api/Proforma/GetListAsync");
    }

    private void RowClicked(DataGridRowClickEventArgs<CustomerDetail> args)
    {
        // Inserting at index 0 keeps the newest event first; the row is serialized to JSON for
        // display.
        _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
    }

    private void SelectedItemsChanged(HashSet<CustomerDetail> items)
    {
        _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
    }

    private async Task CreateProformaAsync()
    {
        // The two false arguments are forceLoad and replace: the app navigates client-side and
        // adds a browser history entry.
        NavigationHelper.NavigateTo($"/proforma/proforma/addorupdate", false, false);
    }

    public async Task UpdateProformaAsync(ProformaListDTO ee)
    {
        // The row id becomes the last route segment of the edit page.
        NavigationHelper.NavigateTo($"/proforma/proforma/addorupdate/" + ee.Id.ToString(), false, false);
    }

    [Inject] private NavigationManager NavigationHelper { get; set; }
    [Inject] private ISnackbar snackbar { get; set; }
    [Inject] private HttpClientBase httpContext { get; set; }
    [Inject] IDialogService _dialogService { get; set; }
    [Inject] IJSRuntime JS { get; set; }

    /// <summary>
    /// The overlay covers the page during the fetch and is cleared with a render before the
    /// JavaScript call. The file bytes go to the script as a Base64 string together with the file
    /// name.
    /// </summary>
    public async Task ReportAsync(ProformaListDTO e)
    {
        isVisible = true;
        var rslt = await httpContext.GetItem<HttpFileDTO>("api/ProformaSALES/ReportAsync/{id}".Replace("{id}", e.Id.ToString()));
        isVisible = false;
        StateHasChanged();

        await JS.InvokeVoidAsync("jsOpenIntoNewTab", rslt.FileName, Convert.ToBase64String(rslt.FileData));
    }


    /// <summary>
    /// Drives the overlay's Visible parameter.
    /// </summary>
    public bool isVisible;
}
