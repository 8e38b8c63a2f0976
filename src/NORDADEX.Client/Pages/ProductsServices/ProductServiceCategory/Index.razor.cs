/*
 * Renders a page for managing ItemCategory records and builds its component tree in code instead
 * of from markup. The grid shows Elements, which are loaded from the API and narrowed by
 * _quickFilter as the user types. Each row has a status switch and edit and delete buttons.
 * Create, update and delete each open a dialog or a confirmation box, send the result to the
 * ItemCategory endpoints through the injected HttpClientBase, and then reload the list. A SignalR
 * connection built in OnInitializedAsync reloads the list whenever "ReceiveMessage" arrives, and
 * DisposeAsync closes that connection.
 */
using System.Linq.Expressions;
using System.Net.Http.Json;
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

namespace NORDADEX.Client.Pages.ProductsServices.ProductServiceCategory;

[Authorize]
[Route("/productsservices/productcategory/index")]
public class Index : ComponentBase, IAsyncDisposable
{
	/// <summary>
	/// Inline SVG markup used as icon values for the breadcrumb, the search box and the buttons;
	/// MudBlazor icon parameters take raw SVG content, as its own Icons constants do.
	/// </summary>
	private const string MastersIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>";
	private const string SearchIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
	private const string AddIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>";
	private static readonly string EditIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14.06 9.02l.92.92L5.92 19H5v-.92l9.06-9.06M17.66 3c-.25 0-.51.1-.7.29l-1.83 1.83 3.75 3.75 1.83-1.83c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.2-.2-.45-.29-.71-.29zm-3.6 3.19L3 17.25V21h3.75L17.81 9.94l-3.75-3.75z\"/>";
	private const string DeleteIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16 9v10H8V9h8m-1.5-6h-5l-1 1H5v2h14V4h-3.5l-1-1zM18 7H6v12c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7z\"/>";
	/// <summary>
	/// Raw HTML inserted with AddMarkupContent, so its classes and role attribute reach the DOM as
	/// written rather than as escaped text.
	/// </summary>
	private const string LoadingSpinner = "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>";

	[Inject]
	NavigationManager NavigationHelper { get; set; }
	[Inject]
	ISnackbar snackbar { get; set; }

	[Inject] HttpClientBase httpContext { get; set; }
	[Inject] IDialogService _dialogService { get; set; }
	/// <summary>
	/// Starts as an empty instance and is replaced in OnInitializedAsync by the API result, then
	/// handed to the AddOrUpdate dialog on create and update.
	/// </summary>
	public SettingsViewModel settingsViewModel { get; set; } = new();
	/// <summary>
	/// Every crumb links to "#"; the list is copied to a new array on each render.
	/// </summary>
	List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>()
		  {
			new BreadcrumbItem("Home",  href: "#", false, icon:Icons.Material.Filled.Home),
			new BreadcrumbItem("Masters", href: "#", false, icon: MastersIcon),
			 new BreadcrumbItem("Products/Service", href: "#", false, icon: Icons.Material.Filled.Category),
		  };
	/// <summary>
	/// Starts as an empty list, so the first render shows an empty grid rather than the spinner;
	/// the spinner appears only when a load sets this to null.
	/// </summary>
	private IEnumerable<ItemCategory> Elements = new List<ItemCategory>();
	private string _searchString;
	private bool _sortNameByLength;
	/// <summary>
	/// Collects text lines from RowClicked and SelectedItemsChanged, newest first.
	/// </summary>
	private List<string> _events = new();
	private HubConnection hubConnection;

	/// <summary>
	/// The sequence numbers are fixed literals and unique across the nested fragments, which lets
	/// the renderer diff frames between renders; reusing a number in a new branch would break that
	/// matching.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<BlazePage>(0);
		builder.AddAttribute(1, "Title", "Category");
		builder.AddAttribute(2, "Breadcrumbs", _breadcrumbItems.ToArray());
		builder.AddAttribute(3, "ChildContent", (RenderFragment)(grid =>
		{
			grid.OpenComponent<MudGrid>(4);
			grid.AddAttribute(5, "ChildContent", (RenderFragment)(item =>
			{
				item.OpenComponent<MudItem>(6);
				item.AddAttribute(7, "sm", 12);
				item.AddAttribute(8, "ChildContent", (RenderFragment)(panel =>
				{
					panel.OpenComponent<BlazePanel>(9);
					// Counts every loaded category, not the filtered rows: with 12 loaded and a
					// search matching 3, the title still reads "(12)".
					panel.AddAttribute(10, "Title", $"Product/Service Category ({Elements?.Count() ?? 0})");
					panel.AddAttribute(11, "PanelActionsSpacing", 4);
					panel.AddAttribute(12, "PanelActionsTemplate", (RenderFragment)BuildPanelActions);
					panel.AddAttribute(27, "ChildContent", (RenderFragment)BuildPanelContent);
					panel.CloseComponent();
				}));
				item.CloseComponent();
			}));
			grid.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Immediate makes ValueChanged fire on each keystroke; because the callback is created with
	/// this, setting _searchString re-renders the component and the grid applies the new filter.
	/// </summary>
	private void BuildPanelActions(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudInput<string>>(13);
		builder.AddAttribute(14, "Immediate", true);
		builder.AddAttribute(15, "Variant", Variant.Outlined);
		builder.AddAttribute(16, "Placeholder", "Type to search");
		builder.AddAttribute(17, "Margin", Margin.Dense);
		builder.AddAttribute(18, "AdornmentIcon", SearchIcon);
		builder.AddAttribute(19, "Value", _searchString);
		builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _searchString = value; }));
		builder.CloseComponent();
		builder.OpenComponent<BlazeButton>(22);
		builder.AddAttribute(23, "Color", Color.Info);
		builder.AddAttribute(24, "Icon", AddIcon);
		builder.AddAttribute(25, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
		builder.AddAttribute(26, "Text", "Add");
		builder.CloseComponent();
	}

	/// <summary>
	/// While Elements is null, it shows the spinner with "Loading Data" and returns early, so the
	/// grid never receives null Items.
	/// </summary>
	private void BuildPanelContent(RenderTreeBuilder builder)
	{
		if (Elements == null)
		{
			builder.OpenComponent<MudStack>(28);
			builder.AddAttribute(29, "Class", "flex mx-auto opacity-60");
			builder.AddAttribute(30, "Row", true);
			builder.AddAttribute(31, "ChildContent", (RenderFragment)(loading =>
			{
				loading.AddMarkupContent(32, LoadingSpinner);
				loading.OpenComponent<MudText>(33);
				loading.AddAttribute(34, "Class", "my-auto");
				loading.AddAttribute(35, "ChildContent", (RenderFragment)(text => text.AddContent(36, "Loading Data")));
				loading.CloseComponent();
			}));
			builder.CloseComponent();
			return;
		}

		builder.OpenComponent<MudDataGrid<ItemCategory>>(37);
		builder.AddAttribute(38, "Elevation", 0);
		builder.AddAttribute(39, "Items", Elements);
		builder.AddAttribute(40, "Filterable", false);
		// _quickFilter is a property that returns a fresh lambda reading _searchString, so each
		// render passes the current search.
		builder.AddAttribute(41, "QuickFilter", _quickFilter);
		builder.AddAttribute(42, "SortMode", SortMode.Multiple);
		builder.AddAttribute(43, "Hideable", false);
		builder.AddAttribute(44, "Dense", true);
		builder.AddAttribute(45, "Columns", (RenderFragment)BuildColumns);
		builder.AddAttribute(101, "PagerContent", (RenderFragment)(pager =>
		{
			pager.OpenComponent<MudDataGridPager<ItemCategory>>(102);
			pager.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Builds four columns: two sortable text columns, the status switch and the actions cell.
	/// </summary>
	private void BuildColumns(RenderTreeBuilder builder)
	{
		builder.OpenComponent<PropertyColumn<ItemCategory, string>>(46);
		builder.AddAttribute(47, "Property", (Expression<Func<ItemCategory, string>>)(x => x.CategoryName));
		builder.AddAttribute(48, "Title", "Category");
		builder.AddAttribute(49, "Sortable", (bool?)true);
		builder.AddAttribute(50, "Filterable", (bool?)true);
		builder.CloseComponent();

		builder.OpenComponent<PropertyColumn<ItemCategory, string>>(52);
		builder.AddAttribute(53, "Property", (Expression<Func<ItemCategory, string>>)(x => x.Description));
		builder.AddAttribute(54, "Title", "Description");
		builder.AddAttribute(55, "Sortable", (bool?)true);
		builder.AddAttribute(56, "Filterable", (bool?)true);
		builder.CloseComponent();

		builder.OpenComponent<TemplateColumn<ItemCategory>>(58);
		builder.AddAttribute(59, "Title", "Status");
		builder.AddAttribute(60, "Sortable", (bool?)false);
		builder.AddAttribute(61, "Filterable", (bool?)false);
		// The switch sets IsActive on the grid's own item before the PUT, and the list is not
		// reloaded afterwards, so the grid keeps the local value whatever the request returns.
		builder.AddAttribute(62, "CellTemplate", (RenderFragment<CellContext<ItemCategory>>)(context => cell =>
		{
			cell.OpenComponent<MudSwitch<bool>>(63);
			cell.AddAttribute(64, "Color", Color.Success);
			cell.AddAttribute(65, "UncheckedColor", Color.Error);
			cell.AddAttribute(66, "Value", context.Item.IsActive);
			cell.AddAttribute(67, "ValueChanged", EventCallback.Factory.Create<bool>(this, async value =>
			{
				context.Item.IsActive = value;
				await httpContext.PutItem<ItemCategoryDto>(new ItemCategoryDto()
				{
					Id = context.Item.Id,
					CategoryName = context.Item.CategoryName,
					Description = context.Item.Description,
					IsActive = value,
				}, "api/ItemCategory/UpdateAsync");
			}));
			cell.CloseComponent();
		}));
		builder.CloseComponent();

		builder.OpenComponent<TemplateColumn<ItemCategory>>(69);
		builder.AddAttribute(70, "Title", "Actions");
		builder.AddAttribute(71, "Sortable", (bool?)false);
		// Replaces the default header with a centered "Actions" label.
		builder.AddAttribute(72, "HeaderTemplate", (RenderFragment<HeaderContext<ItemCategory>>)(context => header =>
		{
			header.OpenComponent<MudStack>(73);
			header.AddAttribute(74, "Class", "mx-auto");
			header.AddAttribute(75, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(76, "Actions")));
			header.CloseComponent();
		}));
		builder.AddAttribute(77, "CellTemplate", (RenderFragment<CellContext<ItemCategory>>)(context => cell =>
		{
			cell.OpenComponent<MudStack>(78);
			cell.AddAttribute(79, "ChildContent", (RenderFragment)(outer =>
			{
				outer.OpenComponent<MudStack>(80);
				outer.AddAttribute(81, "Class", "mx-auto");
				outer.AddAttribute(82, "Row", true);
				outer.AddAttribute(83, "ChildContent", (RenderFragment)(buttons =>
				{
					buttons.OpenComponent<MudIconButton>(84);
					buttons.AddAttribute(85, "Size", Size.Small);
					buttons.AddAttribute(86, "Variant", Variant.Filled);
					buttons.AddAttribute(87, "Color", Color.Success);
					buttons.AddAttribute(88, "DropShadow", false);
					buttons.AddAttribute(89, "Icon", EditIcon);
					// Each lambda captures context.Item, so every button acts on its own row.
					buttons.AddAttribute(90, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
					buttons.AddAttribute(91, "Class", "my-auto");
					buttons.CloseComponent();
					buttons.OpenComponent<MudIconButton>(93);
					buttons.AddAttribute(94, "Size", Size.Small);
					buttons.AddAttribute(95, "Variant", Variant.Filled);
					buttons.AddAttribute(96, "Color", Color.Error);
					buttons.AddAttribute(97, "DropShadow", false);
					buttons.AddAttribute(98, "Icon", DeleteIcon);
					buttons.AddAttribute(99, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
					buttons.AddAttribute(100, "Class", "my-auto");
					buttons.CloseComponent();
				}));
				outer.CloseComponent();
			}));
			cell.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Opens AddOrUpdate with an empty DTO and the settings. When the dialog returns no data,
	/// nothing is posted. Otherwise it posts the result, reloads the list and then shows the
	/// snackbar.
	/// </summary>
	private async Task CreateAsync()
	{
		var param = new DialogParameters();
		param.Add("settingsViewModel", settingsViewModel);

		param.Add("ItemCategoryDto", new ItemCategoryDto());
		var result = await _dialogService.Show<AddOrUpdate>("Create", param).Result;
		if (result.Data != null)
		{
			await httpContext.PostItem<ItemCategoryDto>(result.Data as ItemCategoryDto, "api/ItemCategory/AddAsync");
			await LoadData();
			snackbar.Add("Created Successfully", MudBlazor.Severity.Success);

		}
	}
	/// <summary>
	/// The dialog gets a copy of the row's fields, so edits made in the dialog do not touch the
	/// grid row until the reload replaces Elements. Here the snackbar shows before the reload.
	/// </summary>
	public async Task UpdateAsync(ItemCategory item)
	{
		var param = new DialogParameters();
		param.Add("settingsViewModel", settingsViewModel);


		param.Add("ItemCategoryDto", new ItemCategoryDto()
		{
			Id = item.Id,
			CategoryName = item.CategoryName,
			Description = item.Description,
			IsActive = item.IsActive,
		});
		var result = await _dialogService.Show<AddOrUpdate>("Update", param).Result;
		if (result.Data != null)
		{
			await httpContext.PutItem<ItemCategoryDto>(result.Data as ItemCategoryDto, "api/ItemCategory/UpdateAsync");
			snackbar.Add("Updated Successfully", MudBlazor.Severity.Success);

			await LoadData();
		}
	}

	/// <summary>
	/// ShowMessageBox yields a nullable bool; only true leads to the DELETE, so Cancel or closing
	/// the box does nothing. The row's Id is substituted into the route template.
	/// </summary>
	private async Task DeleteAsync(ItemCategory item)
	{
		var result = await _dialogService.ShowMessageBox("Delete Confirmation", "Deleting can not be undone!", yesText: "Delete!", cancelText: "Cancel");

		if (result != null && result == true)
		{
			await httpContext.DeleteItem("api/ItemCategory/DeleteAsync/{id}".Replace("{id}", item.Id.ToString()));
			await LoadData();
			snackbar.Add("Record Deleted", MudBlazor.Severity.Success);

		}

	}
	/// <summary>
	/// Gives a sort key: the name length when _sortNameByLength is set, otherwise the name itself;
	/// for "Tools" that is 5 or "Tools".
	/// </summary>
	private Func<ItemCategoryDto, object> _sortBy => x =>
	{
		if (_sortNameByLength) return x.CategoryName.Length;
		return x.CategoryName;
	};
	/// <summary>
	/// A null, empty or whitespace search matches every row. Otherwise it matches when CategoryName
	/// contains the text, ignoring case: "sErv" matches "Services".
	/// </summary>
	private Func<ItemCategory, bool> _quickFilter => x =>
	{
		if (string.IsNullOrWhiteSpace(_searchString))
			return true;

		if (x.CategoryName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
			return true;

		return false;
	};
	/// <summary>
	/// Settings load first. The handler is registered before StartAsync so early messages are not
	/// missed. StartAsync is not awaited, so the first list load does not wait for the hub
	/// connection.
	/// </summary>
	protected override async Task OnInitializedAsync()
	{
		settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
		hubConnection = new HubConnectionBuilder()
			 .WithUrl(NavigationHelper.ToAbsoluteUri("/chathub"))
			 .Build();

		// Starts a background reload and re-renders at once with the current data; CallLoadData
		// renders again after the new list arrives.
		hubConnection.On("ReceiveMessage", () =>
		{
			CallLoadData();
			StateHasChanged();
		});
		_ = hubConnection.StartAsync();
		await LoadData();
	}
	/// <summary>
	/// Runs the load on the thread pool; InvokeAsync brings StateHasChanged back onto the
	/// renderer's dispatcher, where rendering must happen.
	/// </summary>
	void CallLoadData()
	{
		_ = Task.Run(async () =>
		  {
			  await LoadData();
			  await InvokeAsync(StateHasChanged);
		  });
	}

	/// <summary>
	/// Replaces Elements wholesale with the list the API returns, which also resets the grid's
	/// items.
	/// </summary>
	protected async Task LoadData()
	{
		Elements = await httpContext.GetListItems<ItemCategory>("api/ItemCategory/GetListAsync");
	}
	/// <summary>
	/// Sends "SendMessage" to the hub with no arguments.
	/// </summary>
	Task SendMessage() => hubConnection.SendAsync("SendMessage");

	/// <summary>
	/// The null check covers disposal before OnInitializedAsync has assigned the connection.
	/// </summary>
	public async ValueTask DisposeAsync()
	{
		if (hubConnection is not null)
		{
			await hubConnection.DisposeAsync();
		}
	}

	/// <summary>
	/// Prepends the row index and the row item serialized as JSON to _events.
	/// </summary>
	void RowClicked(DataGridRowClickEventArgs<ItemCategory> args)
	{
		_events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
	}
	void SelectedItemsChanged(HashSet<ItemCategory> items)
	{
		_events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
	}
}
