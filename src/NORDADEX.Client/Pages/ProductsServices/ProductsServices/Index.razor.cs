/*
 * Renders an authorized page that lists product and service records in a MudBlazor data grid
 * inside the shared page and panel components. It reads settings and the item list from the API
 * during initialization. The Add, Edit and Delete actions open dialogs and then call the
 * ItemDetails endpoints. Create and update first re-fetch the list to reject duplicate entries,
 * and every change that succeeds finishes by reloading Elements. A search box narrows the rows
 * through _quickFilter, and each row's status switch sends its own update. A SignalR hub
 * connection is built with a handler that reloads the list when a "ReceiveMessage" arrives.
 */
using MudBlazor;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using ISnackbar = MudBlazor.ISnackbar;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using System.Text.Json;

namespace NORDADEX.Client.Pages.ProductsServices.ProductsServices;

/// <summary>
/// The page is built in C# through BuildRenderTree, so its route and authorization are declared
/// with attributes. The router only renders it for an authorized user.
/// </summary>
[Authorize]
[Route("/ProductsServices/ProductsServices/index")]
public class Index : ComponentBase
{
    /// <summary>
    /// Each icon constant is raw SVG inner markup that MudBlazor places inside its own svg element.
    /// </summary>
    private const string SearchIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>";
    private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";
    /// <summary>
    /// AddTextColumn applies this inline style to the paragraph in every text cell.
    /// </summary>
    private const string CellStyle = "font-weight:600;font-size:14px;";

    [Inject] NavigationManager NavigationHelper { get; set; }
    [Inject] ISnackbar snackbar { get; set; }
    /// <summary>
    /// Every API call on this page goes through this wrapper, using relative routes under
    /// api/ItemDetails and api/Settings.
    /// </summary>
    [Inject] private HttpClientBase httpContext { get; set; }
    [Inject]
    private IDialogService _dialogService { get; set; }
    /// <summary>
    /// BuildRenderTree converts this list to a new array on each render and passes it to BlazePage.
    /// </summary>
    private List<BreadcrumbItem> _breadcrumbItems = new()
    {
        new BreadcrumbItem("Home", "#", icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
        new BreadcrumbItem("Master", "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
        new BreadcrumbItem("Products/Services", "#", icon: "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>"),
    };

    /// <summary>
    /// Starts as an empty instance so that a dialog opened before initialization finishes still
    /// gets a non-null object. OnInitializedAsync replaces it with the server's settings.
    /// </summary>
    public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
    /// <summary>
    /// Starts as an empty list, so the grid and a count of 0 appear at once. The loading spinner
    /// shows only while Elements is null, which happens only if a load assigns null.
    /// </summary>
    private IEnumerable<ItemDetails> Elements = new List<ItemDetails>();

    /// <summary>
    /// The search input writes this field and _quickFilter reads it. Null or whitespace means no
    /// filtering.
    /// </summary>
    private string _searchString;
    /// <summary>
    /// Log of grid events with the newest first, filled by RowClicked and SelectedItemsChanged.
    /// </summary>
    private List<string> _events = new List<string>();
    /// <summary>
    /// Chooses the key _sortBy returns: the name's length when true, the name itself when false.
    /// </summary>
    private bool _sortNameByLength;
    /// <summary>
    /// Assigned only in OnInitializedAsync. IsConnected, SendMessage and Dispose dereference it, so
    /// they need initialization to have run first.
    /// </summary>
    private HubConnection hubConnection;

    /// <summary>
    /// Nests BlazePage, MudGrid, MudItem and BlazePanel. Sequence numbers are fixed literals at
    /// each call site, which lets the renderer diff successive trees.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BlazePage>(0);
        builder.AddAttribute(1, "Title", "Products/Services");
        builder.AddAttribute(2, "Breadcrumbs", _breadcrumbItems.ToArray());
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<MudGrid>(4);
            gridBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<MudItem>(6);
                itemBuilder.AddAttribute(7, "sm", 12);
                itemBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(panelBuilder =>
                {
                    panelBuilder.OpenComponent<BlazePanel>(9);
                    // Count() walks Elements on every render. Three items give the title
                    // "Products/Services (3)", and a null list gives 0.
                    panelBuilder.AddAttribute(10, "Title", $"Products/Services ({Elements?.Count() ?? 0})");
                    panelBuilder.AddAttribute(11, "PanelActionsSpacing", 4);
                    panelBuilder.AddAttribute(12, "PanelActionsTemplate", (RenderFragment)BuildPanelActions);
                    panelBuilder.AddAttribute(27, "ChildContent", (RenderFragment)BuildPanelContent);
                    panelBuilder.CloseComponent();
                }));
                itemBuilder.CloseComponent();
            }));
            gridBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the panel header: a search input bound to _searchString, then the Add button.
    /// </summary>
    private void BuildPanelActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudInput<string>>(13);
        // Immediate raises ValueChanged on every keystroke instead of on blur. Because the
        // callback targets this component, the component re-renders after each change and the grid
        // re-applies the filter.
        builder.AddAttribute(14, "Immediate", true);
        builder.AddAttribute(15, "Variant", Variant.Outlined);
        builder.AddAttribute(16, "Placeholder", "Type to search");
        builder.AddAttribute(17, "Margin", Margin.Dense);
        builder.AddAttribute(18, "AdornmentIcon", SearchIcon);
        builder.AddAttribute(19, "Value", _searchString);
        builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { _searchString = value; }));
        builder.CloseComponent();

        builder.OpenComponent<BlazeButton>(22);
        builder.AddAttribute(23, "Color", Color.Info);
        builder.AddAttribute(24, "Icon", AddIcon);
        builder.AddAttribute(25, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
        builder.AddAttribute(26, "Text", "Add");
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows a spinner with "Loading Data" while Elements is null, and otherwise shows the grid.
    /// </summary>
    private void BuildPanelContent(RenderTreeBuilder builder)
    {
        if (Elements == null)
        {
            builder.OpenComponent<MudStack>(28);
            builder.AddAttribute(29, "Class", "flex mx-auto opacity-60");
            builder.AddAttribute(30, "Row", true);
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.AddMarkupContent(32, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                stackBuilder.OpenComponent<MudText>(33);
                stackBuilder.AddAttribute(34, "Class", "my-auto");
                stackBuilder.AddAttribute(35, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(36, "Loading Data")));
                stackBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            // Returning here keeps the grid from being built over a null item source.
            return;
        }

        builder.OpenComponent<MudDataGrid<ItemDetails>>(37);
        builder.AddAttribute(38, "Elevation", 0);
        builder.AddAttribute(39, "Items", Elements);
        builder.AddAttribute(40, "Filterable", false);
        // _quickFilter is a property that builds a new lambda on each read. The lambda captures
        // this, so it always reads the current _searchString.
        builder.AddAttribute(41, "QuickFilter", _quickFilter);
        builder.AddAttribute(42, "SortMode", SortMode.Multiple);
        builder.AddAttribute(43, "Groupable", false);
        builder.AddAttribute(44, "Hover", true);
        builder.AddAttribute(45, "Columns", (RenderFragment)BuildColumns);
        // Sequence 155 follows the range 46 to 154 that BuildColumns uses inside the Columns
        // fragment.
        builder.AddAttribute(155, "PagerContent", (RenderFragment)(pagerBuilder =>
        {
            pagerBuilder.OpenComponent<MudDataGridPager<ItemDetails>>(156);
            pagerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each AddTextColumn call uses numbers from its start through start+9. The starts are 11 apart
    /// (46, 57, 68, 79, 90, then 112), so the blocks never overlap. The status and actions columns
    /// use the gaps at 101 and 123.
    /// </summary>
    private void BuildColumns(RenderTreeBuilder builder)
    {
        AddTextColumn(builder, 46, "Product / Service", item => item.ItemName);
        AddTextColumn(builder, 57, "Category Name", item => item.ItemCategory?.CategoryName);
        AddTextColumn(builder, 68, "Units", item => item.Units?.UnitName);
        // Only the code "P" shows as Product. Any other value, including null, shows as Service.
        AddTextColumn(builder, 79, "Products/Services", item => item.ProductOrService == "P" ? "Product" : "Service");
        AddTextColumn(builder, 90, "Taxes", item => item.Taxs?.TaxName);

        builder.OpenComponent<TemplateColumn<ItemDetails>>(101);
        builder.AddAttribute(102, "Title", "Status");
        builder.AddAttribute(103, "Sortable", (bool?)false);
        builder.AddAttribute(104, "Filterable", (bool?)false);
        builder.AddAttribute(105, "CellTemplate", (RenderFragment<CellContext<ItemDetails>>)(context => switchBuilder =>
        {
            switchBuilder.OpenComponent<MudSwitch<bool>>(106);
            switchBuilder.AddAttribute(107, "Color", Color.Success);
            switchBuilder.AddAttribute(108, "UncheckedColor", Color.Error);
            switchBuilder.AddAttribute(109, "Value", context.Item.IsActive);
            // The row's IsActive is set first, so the switch shows the new state before the PUT
            // completes. The DTO copies every editable field from the row with IsActive set to the
            // new value. The list is not reloaded afterwards, so the grid keeps showing the
            // locally changed item.
            switchBuilder.AddAttribute(110, "ValueChanged", EventCallback.Factory.Create<bool>(this, async (bool value) =>
            {
                context.Item.IsActive = value;
                await httpContext.PutItem<ItemDetailsDto>(new ItemDetailsDto { Id = context.Item.Id, ProductOrService = context.Item.ProductOrService, ItemName = context.Item.ItemName, SellingPrice = context.Item.SellingPrice, IsSellingPriceWithTax = context.Item.IsSellingPriceWithTax, HSNSAC = context.Item.HSNSAC, PurchasePrice = context.Item.PurchasePrice, IsPurchasePriceWithTax = context.Item.IsPurchasePriceWithTax, BarCode = context.Item.BarCode, Description = context.Item.Description, OpeningQuantity = context.Item.OpeningQuantity, OpeningPurchasePriceWT = context.Item.OpeningPurchasePriceWT, OpeningStockValueWT = context.Item.OpeningStockValueWT, TaxId = context.Item.TaxId, UnitId = context.Item.UnitId, CategoryId = context.Item.CategoryId, IsActive = value, IsDeleted = context.Item.IsDeleted }, "api/ItemDetails/UpdateAsync");
            }));
            switchBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        AddTextColumn(builder, 112, "Notes", item => item.CreatedAt);

        builder.OpenComponent<TemplateColumn<ItemDetails>>(123);
        builder.AddAttribute(124, "Title", "Actions");
        builder.AddAttribute(125, "Sortable", (bool?)false);
        builder.AddAttribute(126, "HeaderTemplate", (RenderFragment<HeaderContext<ItemDetails>>)(header => headerBuilder =>
        {
            headerBuilder.OpenComponent<MudStack>(127);
            headerBuilder.AddAttribute(128, "Class", "mx-auto");
            headerBuilder.AddAttribute(129, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(130, "Actions")));
            headerBuilder.CloseComponent();
        }));
        // Each cell centers an Edit button and a Delete button in a row.
        builder.AddAttribute(131, "CellTemplate", (RenderFragment<CellContext<ItemDetails>>)(context => cellBuilder =>
        {
            cellBuilder.OpenComponent<MudStack>(132);
            cellBuilder.AddAttribute(133, "ChildContent", (RenderFragment)(outerBuilder =>
            {
                outerBuilder.OpenComponent<MudStack>(134);
                outerBuilder.AddAttribute(135, "Class", "mx-auto");
                outerBuilder.AddAttribute(136, "Row", true);
                outerBuilder.AddAttribute(137, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.OpenComponent<MudIconButton>(138);
                    // The lambda captures context.Item, so each row's buttons act on that row's
                    // own record.
                    buttonBuilder.AddAttribute(139, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                    buttonBuilder.AddAttribute(140, "Size", Size.Small);
                    buttonBuilder.AddAttribute(141, "Color", Color.Success);
                    buttonBuilder.AddAttribute(142, "Variant", Variant.Filled);
                    buttonBuilder.AddAttribute(143, "Icon", EditIcon);
                    buttonBuilder.AddAttribute(144, "DropShadow", false);
                    buttonBuilder.AddAttribute(145, "Class", "my-auto");
                    buttonBuilder.CloseComponent();

                    buttonBuilder.OpenComponent<MudIconButton>(147);
                    buttonBuilder.AddAttribute(148, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                    buttonBuilder.AddAttribute(149, "Size", Size.Small);
                    buttonBuilder.AddAttribute(150, "Color", Color.Error);
                    buttonBuilder.AddAttribute(151, "Variant", Variant.Filled);
                    buttonBuilder.AddAttribute(152, "Icon", DeleteIcon);
                    buttonBuilder.AddAttribute(153, "DropShadow", false);
                    buttonBuilder.AddAttribute(154, "Class", "my-auto");
                    buttonBuilder.CloseComponent();
                }));
                outerBuilder.CloseComponent();
            }));
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds one read-only text column with sorting and filtering off. Each cell renders the
    /// selector's result in a styled paragraph followed by a MudSpacer. A null result renders as
    /// empty text.
    /// </summary>
    private static void AddTextColumn(RenderTreeBuilder builder, int sequence, string title, Func<ItemDetails, object> value)
    {
        builder.OpenComponent<TemplateColumn<ItemDetails>>(sequence);
        builder.AddAttribute(sequence + 1, "Title", title);
        builder.AddAttribute(sequence + 2, "Sortable", (bool?)false);
        builder.AddAttribute(sequence + 3, "Filterable", (bool?)false);
        builder.AddAttribute(sequence + 4, "CellTemplate", (RenderFragment<CellContext<ItemDetails>>)(context => cellBuilder =>
        {
            cellBuilder.OpenElement(sequence + 5, "p");
            cellBuilder.AddAttribute(sequence + 6, "style", CellStyle);
            cellBuilder.AddContent(sequence + 7, value(context.Item));
            cellBuilder.CloseElement();
            cellBuilder.OpenComponent<MudSpacer>(sequence + 9);
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Treats two records as the same when name, tax, unit and category all match after
    /// lowercasing. Example: "Pen" with tax "GST 5" matches "pen" with "gst 5" when unit and
    /// category also match. If both sides lack a tax, unit or category, both compare as null, which
    /// counts as equal. A null model gives false. A null ItemName on either side throws.
    /// </summary>
    private static bool IsSameItem(ItemDetails x, ItemDetailsDto model) =>
        x.ItemName.ToLower() == model?.ItemName.ToLower()
        && x.Taxs?.TaxName.ToLower() == model?.SelectedTaxDetail?.TaxName.ToLower()
        && x.Units?.UnitName.ToLower() == model?.SelectedUnitDetail?.UnitName.ToLower()
        && x.ItemCategory?.CategoryName.ToLower() == model?.SelectedCategoryDetail?.CategoryName.ToLower();

    /// <summary>
    /// Opens the AddOrUpdate dialog with the settings and a blank DTO. Null Data means the dialog
    /// returned nothing, and then nothing happens.
    /// </summary>
    private async Task CreateAsync()
    {
        var parameters = new DialogParameters();
        parameters.Add("settingsViewModel", settingsViewModel);
        parameters.Add("itemDetailsDto", new ItemDetailsDto());
        var dialog = await _dialogService.Show<AddOrUpdate>("Create", parameters).Result;
        if (dialog.Data != null)
        {
            var model = dialog.Data as ItemDetailsDto;
            // The list is re-fetched before the duplicate check, so the check runs against the
            // server's current records, and the grid shows them too.
            Elements = await httpContext.GetListItems<ItemDetails>("api/ItemDetails/GetListAsync");
            if (Elements.Any(x => IsSameItem(x, model)))
            {
                snackbar.Add("Product/Service name Already Exist", Severity.Error);
            }
            else
            {
                // The snackbar comes only after the POST and the reload have both completed.
                await httpContext.PostItem<ItemDetailsDto>(model, "api/ItemDetails/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }
    }

    /// <summary>
    /// Copies the row into a new DTO, so edits in the dialog never touch the grid row. Cancelling
    /// leaves the row unchanged.
    /// </summary>
    public async Task UpdateAsync(ItemDetails e)
    {
        var parameters = new DialogParameters();
        parameters.Add("settingsViewModel", settingsViewModel);
        parameters.Add("itemDetailsDto", new ItemDetailsDto
        {
            Id = e.Id,
            ProductOrService = e.ProductOrService,
            ItemName = e.ItemName,
            SellingPrice = e.SellingPrice,
            IsSellingPriceWithTax = e.IsSellingPriceWithTax,
            HSNSAC = e.HSNSAC,
            PurchasePrice = e.PurchasePrice,
            IsPurchasePriceWithTax = e.IsPurchasePriceWithTax,
            BarCode = e.BarCode,
            Description = e.Description,
            OpeningQuantity = e.OpeningQuantity,
            OpeningPurchasePriceWT = e.OpeningPurchasePriceWT,
            OpeningStockValueWT = e.OpeningStockValueWT,
            TaxId = e.TaxId,
            UnitId = e.UnitId,
            CategoryId = e.CategoryId,
            IsActive = e.IsActive,
            IsDeleted = e.IsDeleted
        });
        var dialog = await _dialogService.Show<AddOrUpdate>("Update", parameters).Result;
        if (dialog.Data != null)
        {
            var model = dialog.Data as ItemDetailsDto;
            Elements = await httpContext.GetListItems<ItemDetails>("api/ItemDetails/GetListAsync");
            // Excluding the record's own Id lets an unchanged record be saved without tripping the
            // duplicate check.
            if (Elements.Any(x => IsSameItem(x, model) && x.Id != model?.Id))
            {
                snackbar.Add("Product/Service name Already Exist", Severity.Error);
            }
            else
            {
                await httpContext.PutItem<ItemDetailsDto>(model, "api/ItemDetails/UpdateAsync");
                snackbar.Add("Updated Successfully", Severity.Success);
                await LoadData();
            }
        }
    }

    /// <summary>
    /// ShowMessageBox returns null when the box is dismissed. The ?? false treats that the same as
    /// Cancel, so only an explicit "Delete!" deletes the record.
    /// </summary>
    private async Task DeleteAsync(ItemDetails e)
    {
        bool? confirmed = await _dialogService.ShowMessageBox("Delete Confirmation", "Deleting can not be undone!", yesText: "Delete!", cancelText: "Cancel");
        if (confirmed ?? false)
        {
            await httpContext.DeleteItem($"api/ItemDetails/DeleteAsync/{e.Id}");
            await LoadData();
            snackbar.Add("Record Deleted", Severity.Success);
        }
    }

    /// <summary>
    /// Returns the sort key for an item: its ItemName length (an int) when _sortNameByLength is
    /// true, otherwise the name string. For example, "Pen" gives 3 or "Pen".
    /// </summary>
    private Func<ItemDetailsDto, object> _sortBy => x =>
    {
        if (_sortNameByLength)
            return x.ItemName.Length;
        else
            return x.ItemName;
    };

    /// <summary>
    /// The checks run in order and the first match keeps the row. A blank search keeps every row.
    /// Name and product/service code are matched without regard to case.
    /// </summary>
    private Func<ItemDetails, bool> _quickFilter => x =>
    {
        if (string.IsNullOrWhiteSpace(_searchString))
            return true;

        if (x.ItemName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
            return true;

        // ProductOrService holds the code that the Products/Services column maps, so searching "p"
        // keeps every record whose code is "P".
        if (x.ProductOrService.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
            return true;
        // This ordinal, case-sensitive check over the combined string adds matches on the selling
        // price or across fields. With name "Pen", code "P" and price 12.5, both "12.5" and "Pen
        // P" match.
        if ($"{x.ItemName} {x.ProductOrService} {x.SellingPrice}".Contains(_searchString))
            return true;

        return false;
    };

    /// <summary>
    /// Settings load before anything else, so dialogs opened later receive the server's values. The
    /// hub connection is built next, and the list loads last.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {

        settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");

        // ToAbsoluteUri resolves "/chathub" against the app's base address.
        hubConnection = new HubConnectionBuilder()
           .WithUrl(NavigationHelper.ToAbsoluteUri("/chathub"))
           .Build();

        // The handler starts a background reload and asks for a render right away, without waiting
        // for that reload to finish.
        hubConnection.On("ReceiveMessage", () =>
        {
            CallLoadData();
            StateHasChanged();
        });

        await LoadData();

    }

    /// <summary>
    /// Discarding the task lets the hub handler return without waiting for the fetch.
    /// </summary>
    private void CallLoadData()
    {
        _ = Task.Run(async () =>
        {
            await LoadData();
        });
    }
    /// <summary>
    /// Replaces Elements with the server list and does not request a render itself. Calls that come
    /// from event callbacks re-render when their callback completes.
    /// </summary>
    protected async Task LoadData()
    {
        Elements = await httpContext.GetListItems<ItemDetails>("api/ItemDetails/GetListAsync");
    }

    /// <summary>
    /// Invokes the hub method "SendMessage" with no arguments.
    /// </summary>
    private Task SendMessage() =>
        hubConnection.SendAsync("SendMessage");

    /// <summary>
    /// True only while the hub connection's state is Connected.
    /// </summary>
    public bool IsConnected => hubConnection.State == HubConnectionState.Connected;

    /// <summary>
    /// Starts disposing the hub connection. The returned task is not awaited.
    /// </summary>
    public void Dispose()
    {
        hubConnection.DisposeAsync();
    }

    /// <summary>
    /// Adds the row index and the item serialized as JSON to the front of _events.
    /// </summary>
    private void RowClicked(DataGridRowClickEventArgs<ItemDetails> args)
    {
        _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
    }

    /// <summary>
    /// Adds the whole selected set, serialized as one JSON array, to the front of _events.
    /// </summary>
    private void SelectedItemsChanged(HashSet<ItemDetails> items)
    {
        _events.Insert(0, "Event = SelectedItemsChanged, Data = " + JsonSerializer.Serialize(items));
    }
}
