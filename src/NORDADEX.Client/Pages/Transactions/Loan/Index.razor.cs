/*
 * Renders the loan list page. On initialization it fetches the settings object and then the loan
 * list over HTTP, and the render-tree builders show either a loading spinner or a data grid whose
 * rows are narrowed by the search box text. The Add button, each row's edit and delete buttons and
 * each row's status switch all call the loan API endpoints. Create, edit and delete open a dialog
 * first and reload the whole list once the user confirms. Elements, _searchString and
 * settingsViewModel are the state the builders read and the handlers write, and each callback
 * created with this component as receiver re-renders the page when it completes.
 */
using System.Text.Json;
using NORDADEX.Client.Services;
using NORDADEX.Client.Components;
using NORDADEX.Shared.DTO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace NORDADEX.Client.Pages.Transactions.Loan;
using Shared = NORDADEX.Shared;

/// <summary>
/// Only authenticated users reach this page, which is served at /Payments/Loan/index and builds its
/// markup in code rather than from a Razor template.
/// </summary>
[Authorize]
[Route("/Payments/Loan/index")]
public class Index : ComponentBase
{
    [Inject]
    private NavigationManager NavigationHelper { get; set; }

    [Inject]
    private ISnackbar snackbar { get; set; }

    [Inject]
    private HttpClientBase httpContext { get; set; }

    [Inject]
    private IDialogService _dialogService { get; set; }

    /// <summary>
    /// Three fixed breadcrumb entries handed to BlazePage as an array; each icon is inline SVG path
    /// markup.
    /// </summary>
    private List<BreadcrumbItem> _breadcrumbItems = new()
    {
        new BreadcrumbItem( text:"Home" , href:"#" , disabled:false , icon:"<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
        new BreadcrumbItem( text:"Payments" , href:"#" , disabled:false , icon:"<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 14V6c0-1.1-.9-2-2-2H3c-1.1 0-2 .9-2 2v8c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2zm-9-1c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm13-6v11c0 1.1-.9 2-2 2H4v-2h17V7h2z\"/>"),
        new BreadcrumbItem( text:"Loan" , href:"#" , disabled:false , icon:"<rect fill=\"none\" height=\"24\" width=\"24\" x=\"0\" y=\"0\"/><g><path d=\"M10,20h4c0,1.1-0.9,2-2,2S10,21.1,10,20z M14,9c0,2.61,1.67,4.83,4,5.66L18,17h2v2H4v-2h2v-7c0-2.79,1.91-5.14,4.5-5.8V3.5 C10.5,2.67,11.17,2,12,2s1.5,0.67,1.5,1.5v0.7c0.71,0.18,1.36,0.49,1.95,0.9C14.54,6.14,14,7.51,14,9z M24,8h-3V5h-2v3h-3v2h3v3h2 v-3h3V8z\"/></g>"),
       };

    /// <summary>
    /// Starts as an empty instance and is replaced by the server copy in OnInitializedAsync; it is
    /// passed unchanged to every AddOrUpdate dialog.
    /// </summary>
    public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
    /// <summary>
    /// Starts as an empty list, so the grid renders with no rows rather than the spinner until the
    /// first load finishes.
    /// </summary>
    private IEnumerable<Shared.Models.Loan> Elements = new List<Shared.Models.Loan>();

    #region TableFilter&Sorter
    /// <summary>
    /// Bound to the search input; the quick filter reads it on every grid evaluation.
    /// </summary>
    private string _searchString = "";
    private bool _sortNameByLength;

    private Func<LoanDto, object> _sortBy => x =>
    {
        if (_sortNameByLength)
            return x.LevelId;
        else
            return x.LevelId;
    };

    /// <summary>
    /// The grid calls this predicate per row. For example, a search of "ann" keeps a row whose
    /// employee name is "Joanna" because the comparison ignores case.
    /// </summary>
    private Func<Shared.Models.Loan, bool> _quickFilter => x =>
    {
        // An empty or whitespace-only search keeps every row.
        if (string.IsNullOrWhiteSpace(_searchString))
            return true;

        // A row with no EmployeeDetails or no name yields null here, which is not true, so it is
        // hidden whenever a search term is present.
        if (x.EmployeeDetails?.EmployeeName?.Contains(_searchString, StringComparison.OrdinalIgnoreCase) == true)
            return true;

        return false;
    };
    #endregion

    #region Layout
    private const string SearchIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>";
    private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";
    private const string SpinnerMarkup = "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>";
    private const string CellStyle = "font-weight:600;font-size:14px;";

    /// <summary>
    /// Nests page, grid, a full-width item (sm = 12) and a panel. The panel title shows the current
    /// row count, for example "Loan (3)" for three loans, and the panel's actions and body come
    /// from the two builder methods below.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BlazePage>(0);
        builder.AddAttribute(1, "Title", "Loan");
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
                    // Counts the unfiltered list, so the title does not change while searching.
                    item.AddAttribute(10, "Title", $"Loan ({Elements?.Count() ?? 0})");
                    item.AddAttribute(11, "PanelActionsSpacing", 4);
                    item.AddAttribute(12, "PanelActionsTemplate", (RenderFragment)BuildPanelActions);
                    item.AddAttribute(13, "ChildContent", (RenderFragment)BuildPanelContent);
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            page.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the search box and the Add button that sit in the panel header.
    /// </summary>
    private void BuildPanelActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudInput<string>>(0);
        // Immediate makes ValueChanged fire on each keystroke instead of on blur, so the grid
        // filters while typing.
        builder.AddAttribute(1, "Immediate", true);
        builder.AddAttribute(2, "Variant", Variant.Outlined);
        builder.AddAttribute(3, "Placeholder", "Type to search");
        builder.AddAttribute(4, "Margin", Margin.Dense);
        builder.AddAttribute(5, "AdornmentIcon", SearchIcon);
        builder.AddAttribute(6, "Value", _searchString);
        // Because the callback's receiver is this component, assigning the text also re-renders
        // the page and re-applies the quick filter.
        builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
        builder.CloseComponent();

        builder.OpenComponent<BlazeButton>(8);
        builder.AddAttribute(9, "Color", Color.Info);
        builder.AddAttribute(10, "Icon", AddIcon);
        // The click runs CreateAsync, which opens the create dialog.
        builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
        builder.AddAttribute(12, "Text", "Add");
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows a spinner with "Loading Data" only while Elements is null, and returns early so no
    /// grid is built; otherwise it renders the data grid with a default pager.
    /// </summary>
    private void BuildPanelContent(RenderTreeBuilder builder)
    {
        if (Elements == null)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddAttribute(1, "Class", "flex mx-auto opacity-60");
            builder.AddAttribute(2, "Row", true);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(stack =>
            {
                stack.AddMarkupContent(4, SpinnerMarkup);
                stack.OpenComponent<MudText>(5);
                stack.AddAttribute(6, "Class", "my-auto");
                stack.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(8, "Loading Data")));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudDataGrid<Shared.Models.Loan>>(9);
        builder.AddAttribute(10, "Elevation", 0);
        builder.AddAttribute(11, "Items", Elements);
        builder.AddAttribute(12, "Filterable", false);
        // Column-level filtering is off, so this predicate is the only filtering applied to the
        // grid.
        builder.AddAttribute(13, "QuickFilter", _quickFilter);
        builder.AddAttribute(14, "SortMode", SortMode.Multiple);
        builder.AddAttribute(15, "Groupable", false);
        builder.AddAttribute(16, "Hover", true);
        builder.AddAttribute(17, "Columns", (RenderFragment)BuildColumns);
        builder.AddAttribute(18, "PagerContent", (RenderFragment)(pager =>
        {
            pager.OpenComponent<MudDataGridPager<Shared.Models.Loan>>(19);
            pager.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each column is placed in its own region numbered 0 to 7, so the sequence numbers inside
    /// every helper can restart at 0 without clashing.
    /// </summary>
    private void BuildColumns(RenderTreeBuilder builder)
    {
        // The name is shown in upper case; a row with no EmployeeDetails shows an empty cell.
        AddTextColumn(builder, 0, "EmployeeName", item => item.EmployeeDetails?.EmployeeName.ToUpper());
        // The dd-MM-yyyy pattern gives a two-digit day, two-digit month and four-digit year joined
        // by hyphens; a null date leaves the cell empty.
        AddTextColumn(builder, 1, "LoanStartDate", item => item.LoanStartDate?.ToString("dd-MM-yyyy"));
        AddTextColumn(builder, 2, "LoanDueAmount", item => item.LoanDueAmount?.ToString());
        AddTextColumn(builder, 3, "LoanAmount", item => item.LoanAmount?.ToString());
        AddTextColumn(builder, 4, "LoanEndDate", item => item.LoanEndDate?.ToString("dd-MM-yyyy"));
        AddStatusColumn(builder, 5);
        // Renders CreatedAt with a 12-hour clock and an AM/PM designator from the hh and tt
        // specifiers.
        AddTextColumn(builder, 6, "Notes", item => item.CreatedAt.ToString("dd-MM-yyyy hh:mm tt"));
        AddActionsColumn(builder, 7);
    }

    /// <summary>
    /// Builds a non-sortable, non-filterable template column whose cell is a styled paragraph
    /// containing the text chosen by the delegate, followed by a spacer.
    /// </summary>
    private static void AddTextColumn(RenderTreeBuilder builder, int sequence, string title, Func<Shared.Models.Loan, string> text)
    {
        RenderFragment<CellContext<Shared.Models.Loan>> cellTemplate = context => cell =>
        {
            cell.OpenElement(0, "p");
            cell.AddAttribute(1, "style", CellStyle);
            cell.AddContent(2, text(context.Item));
            cell.CloseElement();
            cell.OpenComponent<MudSpacer>(3);
            cell.CloseComponent();
        };

        // The region keeps the column's inner sequence numbers separate from those of sibling
        // columns.
        builder.OpenRegion(sequence);
        builder.OpenComponent<TemplateColumn<Shared.Models.Loan>>(0);
        builder.AddAttribute(1, "Title", title);
        builder.AddAttribute(2, "Sortable", false);
        builder.AddAttribute(3, "Filterable", false);
        builder.AddAttribute(4, "CellTemplate", cellTemplate);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds the Status column, where each row shows a switch that is green when active and red
    /// when inactive.
    /// </summary>
    private void AddStatusColumn(RenderTreeBuilder builder, int sequence)
    {
        RenderFragment<CellContext<Shared.Models.Loan>> cellTemplate = context => cell =>
        {
            cell.OpenComponent<MudSwitch<bool>>(0);
            cell.AddAttribute(1, "Color", Color.Success);
            cell.AddAttribute(2, "UnCheckedColor", Color.Error);
            cell.AddAttribute(3, "Value", context.Item.IsActive);
            // Toggling writes the new flag to the row object first, so the switch keeps its
            // position without a reload, then sends the whole loan as a LoanDto to the update
            // endpoint. The list is not reloaded afterwards.
            cell.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, async value =>
            {
                context.Item.IsActive = value;
                await httpContext.PutItem<LoanDto>(new LoanDto { Id = context.Item.Id, LoanNo = context.Item.LoanNo, LoanStartDate = context.Item.LoanStartDate, LoanEndDate = context.Item.LoanEndDate, NoOfDues = context.Item.NoOfDues, LoanDueAmount = context.Item.LoanDueAmount, LevelId = context.Item.LevelId, EmpDetailId = context.Item.EmpDetailId, LoanAmount = context.Item.LoanAmount, IsActive = value }, "api/Loan/UpdateAsync");
            }));
            cell.CloseComponent();
        };

        builder.OpenRegion(sequence);
        builder.OpenComponent<TemplateColumn<Shared.Models.Loan>>(0);
        builder.AddAttribute(1, "Title", "Status");
        builder.AddAttribute(2, "Sortable", false);
        builder.AddAttribute(3, "Filterable", false);
        builder.AddAttribute(4, "CellTemplate", cellTemplate);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds the Actions column with a centered header label and, per row, a centered row of edit
    /// and delete icon buttons.
    /// </summary>
    private void AddActionsColumn(RenderTreeBuilder builder, int sequence)
    {
        RenderFragment<HeaderContext<Shared.Models.Loan>> headerTemplate = context => header =>
        {
            header.OpenComponent<MudStack>(0);
            header.AddAttribute(1, "Class", "mx-auto");
            header.AddAttribute(2, "ChildContent", (RenderFragment)(stack => stack.AddMarkupContent(3, "Actions")));
            header.CloseComponent();
        };

        RenderFragment<CellContext<Shared.Models.Loan>> cellTemplate = context => cell =>
        {
            cell.OpenComponent<MudStack>(0);
            cell.AddAttribute(1, "ChildContent", (RenderFragment)(outer =>
            {
                outer.OpenComponent<MudStack>(2);
                outer.AddAttribute(3, "Class", "mx-auto");
                outer.AddAttribute(4, "Row", true);
                outer.AddAttribute(5, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<MudIconButton>(6);
                    // Each button's lambda captures the row from the cell context, so the handler
                    // receives the loan of the clicked row.
                    buttons.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                    buttons.AddAttribute(8, "Size", Size.Small);
                    buttons.AddAttribute(9, "Color", Color.Success);
                    buttons.AddAttribute(10, "Variant", Variant.Filled);
                    buttons.AddAttribute(11, "Icon", EditIcon);
                    buttons.AddAttribute(12, "DropShadow", false);
                    buttons.AddAttribute(13, "Class", "my-auto");
                    buttons.CloseComponent();

                    buttons.OpenComponent<MudIconButton>(14);
                    buttons.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                    buttons.AddAttribute(16, "Size", Size.Small);
                    buttons.AddAttribute(17, "Color", Color.Error);
                    buttons.AddAttribute(18, "Variant", Variant.Filled);
                    buttons.AddAttribute(19, "Icon", DeleteIcon);
                    buttons.AddAttribute(20, "DropShadow", false);
                    buttons.AddAttribute(21, "Class", "my-auto");
                    buttons.CloseComponent();
                }));
                outer.CloseComponent();
            }));
            cell.CloseComponent();
        };

        builder.OpenRegion(sequence);
        builder.OpenComponent<TemplateColumn<Shared.Models.Loan>>(0);
        builder.AddAttribute(1, "Title", "Actions");
        builder.AddAttribute(2, "Sortable", false);
        builder.AddAttribute(3, "HeaderTemplate", headerTemplate);
        builder.AddAttribute(4, "CellTemplate", cellTemplate);
        builder.CloseComponent();
        builder.CloseRegion();
    }
    #endregion

    /// <summary>
    /// Settings are loaded before the list, so they are available for the dialogs opened from the
    /// page.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
        await LoadData();
    }

    private void CallLoadData()
    {
        _ = Task.Run(async () => { await LoadData(); });
    }

    /// <summary>
    /// Replaces Elements with the server list; the caller's callback or lifecycle step triggers the
    /// re-render that shows it.
    /// </summary>
    protected async Task LoadData()
    {
        Elements = await httpContext.GetListItems<Shared.Models.Loan>("api/Loan/GetListAsync");
    }

    /// <summary>
    /// Opens the AddOrUpdate dialog with the settings and a LoanDto whose numbers are zero and
    /// whose dates are the current time. Only a non-null result is posted to the add endpoint,
    /// after which the list is reloaded and a success message is shown.
    /// </summary>
    private async Task CreateAsync()
    {
        var parameteres = new DialogParameters() { { "settingsViewModel", settingsViewModel } };
        parameteres.Add("loanDto",new LoanDto { LoanNo = 0,LoanStartDate = DateTime.Now,LoanEndDate = DateTime.Now,NoOfDues = 0,LoanDueAmount = 0,EmpDetailId = 0,LoanAmount = 0});
        var dialogue = await _dialogService.Show<AddOrUpdate>("Create", parameteres).Result;

        // A null result skips the post, reload and message. A result that is not a LoanDto becomes
        // null through the as cast and is posted as null.
        if (dialogue.Data != null)
        {
            await httpContext.PostItem<LoanDto>(dialogue.Data as LoanDto, "api/Loan/AddAsync");
            await LoadData();
            snackbar.Add("Created Successfully",Severity.Success);
        }
        
    }

    /// <summary>
    /// Copies the row's fields into a new LoanDto, so edits made in the dialog do not touch the
    /// grid row until the list is reloaded. A non-null result is sent to the update endpoint before
    /// the reload.
    /// </summary>
    public async Task UpdateAsync(Shared.Models.Loan args)
    {
        var parameteres = new DialogParameters(){{ "settingsViewModel", settingsViewModel }};
        parameteres.Add("loanDto", new LoanDto { Id = args.Id, LoanNo = args.LoanNo,LoanStartDate = args.LoanStartDate,LoanEndDate = args.LoanEndDate,NoOfDues = args.NoOfDues,LoanDueAmount = args.LoanDueAmount,LevelId = args.LevelId,EmpDetailId = args.EmpDetailId,LoanAmount = args.LoanAmount,IsActive = args.IsActive});

        var dialogue = await _dialogService.Show<AddOrUpdate>("Update",parameteres).Result;
        if (dialogue.Data != null)
        {
            await httpContext.PutItem<LoanDto>(dialogue.Data as LoanDto, "api/Loan/UpdateAsync");
            // The success message appears before the reload finishes, unlike in create and delete.
            snackbar.Add("Updated Successfully", Severity.Success);
            await LoadData();
        }
    }

    /// <summary>
    /// Asks for confirmation before deleting the row by its Id, then reloads the list and shows a
    /// message.
    /// </summary>
    private async Task DeleteAsync(Shared.Models.Loan args)
    {
        // No second button text is given, so only Delete! returns true; Cancel or closing the box
        // gives a null or false result and nothing happens.
        bool? res = await _dialogService.ShowMessageBox("Delete Confirmation", "Deleting can not be undone!", "Delete!", null, "Cancel");

        if (res == true)
        {
            // The Id is placed in the path, so an Id of 42 becomes api/Loan/DeleteAsync/42.
            await httpContext.DeleteItem("api/Loan/DeleteAsync/{id}".Replace("{id}", args.Id.ToString()));
            await LoadData();
            snackbar.Add("Record Deleted", Severity.Success);
        }
         
    }

    #region SignalR
    private HubConnection hubConnection;
    /// <summary>
    /// Invokes the hub method named SendMessage with no arguments on the current connection.
    /// </summary>
    private Task SendMessage() => hubConnection.SendAsync("SendMessage");

    /// <summary>
    /// True only in the Connected state; connecting, reconnecting and disconnected states all give
    /// false.
    /// </summary>
    public bool IsConnected =>
        hubConnection.State == HubConnectionState.Connected;
    public void Dispose()
    {
        // DisposeAsync is started and its task discarded, so Dispose returns before the connection
        // has finished closing.
        _ = hubConnection.DisposeAsync();
    }
  
    #endregion

    #region Event section
    /// <summary>
    /// Log of grid event descriptions, newest first.
    /// </summary>
    private readonly List<string> _events = new();
    private void RowClicked(DataGridRowClickEventArgs<Shared.Models.Loan> args)
    {
        // Inserting at index 0 keeps the most recent event at the top; the row is serialized in
        // full as JSON.
        _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
    }

    private void SelectedItemsChanged(HashSet<Shared.Models.Loan> items)
    {
        // Records the whole selected set as one JSON array, also placed at the top of the log.
        _events.Insert(0, $"Event = SelectedItemsChanged, Data = {JsonSerializer.Serialize(items)}");
    }

    #endregion
}
