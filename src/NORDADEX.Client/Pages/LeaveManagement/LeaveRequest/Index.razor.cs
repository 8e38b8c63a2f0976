/*
 * Shows leave requests in a MudBlazor data grid, building the whole page in code with
 * RenderTreeBuilder instead of Razor markup. On initialization it fetches settings and then the
 * list. The search box narrows the grid on the client through _quickFilter. Add and Edit open the
 * AddOrUpdate dialog with a LeaveRequestDto, send the returned DTO with POST or PUT, and reload
 * the list. Delete asks for confirmation first, and the Status switch sends a PUT as soon as it is
 * flipped.
 */
#pragma warning disable CA1416
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using MudBlazor;
using System.Text.Json;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.LeaveManagement.LeaveRequest
{
    using Shared = NORDADEX.Shared;
	/// <summary>
	/// Only authenticated users can reach this route; the attribute is read from the page class.
	/// </summary>
	[Authorize]
	[Route("/leave/LeaveRequest/index")]
	public class Index : ComponentBase
	{
		#region Properties 
		[Inject]
		private NavigationManager NavigationHelper { get; set; }
		[Inject]
		private ISnackbar snackbar { get; set; }
		[Inject]
		private HttpClientBase httpContext { get; set; }
		[Inject]
		private IDialogService _dialogService { get; set; }
		/// <summary>
		/// The last two icons are inline SVG markup passed as strings rather than MudBlazor icon
		/// constants.
		/// </summary>
		private List<BreadcrumbItem> _breadcrumbItems = new()
		{
			 new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
			 new BreadcrumbItem("Masters", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
			new BreadcrumbItem("LeaveRequest", href: "#", icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M23 21.74l-1.46-1.46L7.21 5.95 3.25 1.99 1.99 3.25l2.7 2.7h-.64c-1.11 0-1.99.89-1.99 2l-.01 11c0 1.11.89 2 2 2h15.64L21.74 23 23 21.74zM22 7.95c.05-1.11-.84-2-1.95-1.95h-4V3.95c0-1.11-.89-2-2-1.95h-4c-1.11-.05-2 .84-2 1.95v.32l13.95 14V7.95zM14.05 6H10V3.95h4.05V6z\"/>")
		};
		/// <summary>
		/// Replaced with the server's settings in OnInitializedAsync and handed to the dialog on
		/// every create and update.
		/// </summary>
		public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
		private string _searchString;
		/// <summary>
		/// Starts as an empty list, so the first render shows an empty grid. The loading indicator
		/// appears only if a fetch leaves this null.
		/// </summary>
		private IEnumerable<Shared.Models.LeaveRequest> Elements = new List<Shared.Models.LeaveRequest>();
		/// <summary>
		/// Read by _sortBy to choose between sorting by remarks length and by remarks text.
		/// </summary>
		bool _sortNameByLength;
		/// <summary>
		/// New entries are inserted at index 0, so the list runs newest first.
		/// </summary>
		private List<string> _events = new();
		#endregion

		#region Layout
		/// <summary>
		/// Nests BlazePage, MudGrid, MudItem and BlazePanel, each passed as a ChildContent
		/// fragment. Sequence numbers are fixed literals so Blazor's diff can match frames between
		/// renders. They restart inside each lambda because every RenderFragment builds its own
		/// frame sequence.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<BlazePage>(0);
			builder.AddAttribute(1, "Title", "LeaveRequest");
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
						// Count() walks the sequence on each render. With 7 items the title reads
						// "LeaveRequest (7)", and a null list gives "(0)".
						panelBuilder.AddAttribute(10, "Title", $"LeaveRequest ({Elements?.Count() ?? 0})");
						panelBuilder.AddAttribute(11, "PanelActionsSpacing", 4);
						panelBuilder.AddAttribute(12, "PanelActionsTemplate", (RenderFragment)RenderPanelActions);
						panelBuilder.AddAttribute(13, "ChildContent", (RenderFragment)RenderPanelContent);
						panelBuilder.CloseComponent();
					}));
					itemBuilder.CloseComponent();
				}));
				gridBuilder.CloseComponent();
			}));
			builder.CloseComponent();
		}

		private void RenderPanelActions(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudInput<string>>(0);
			// Immediate makes the input raise ValueChanged on each keystroke instead of on blur.
			builder.AddAttribute(1, "Immediate", true);
			builder.AddAttribute(2, "Variant", Variant.Outlined);
			builder.AddAttribute(3, "Placeholder", "Type to search");
			builder.AddAttribute(4, "Margin", Margin.Dense);
			builder.AddAttribute(5, "AdornmentIcon", Icons.Material.Rounded.Search);
			builder.AddAttribute(6, "Value", _searchString);
			// The callback is bound to this component, so after _searchString changes the page
			// re-renders and the grid re-applies QuickFilter with the new text.
			builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
			builder.CloseComponent();
			builder.OpenComponent<BlazeButton>(8);
			builder.AddAttribute(9, "Color", Color.Info);
			builder.AddAttribute(10, "Icon", Icons.Material.Rounded.Add);
			builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
			builder.AddAttribute(12, "Text", "Add");
			builder.CloseComponent();
		}

		/// <summary>
		/// The loading branch uses sequence numbers 0 to 3 and the grid branch uses 4 to 13. The
		/// two alternatives never share a number, so switching between them replaces frames instead
		/// of mismatching them.
		/// </summary>
		private void RenderPanelContent(RenderTreeBuilder builder)
		{
			if (Elements == null)
			{
				builder.OpenComponent<MudStack>(0);
				builder.AddAttribute(1, "Class", "flex mx-auto opacity-60");
				builder.AddAttribute(2, "Row", true);
				builder.AddAttribute(3, "ChildContent", (RenderFragment)(loadingBuilder =>
				{
					loadingBuilder.AddMarkupContent(0, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
					loadingBuilder.OpenComponent<MudText>(1);
					loadingBuilder.AddAttribute(2, "Class", "my-auto");
					loadingBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, "Loading Data")));
					loadingBuilder.CloseComponent();
				}));
				builder.CloseComponent();
				// Returns early so the grid is not built while the data is missing.
				return;
			}

			builder.OpenComponent<MudDataGrid<Shared.Models.LeaveRequest>>(4);
			builder.AddAttribute(5, "Elevation", 0);
			builder.AddAttribute(6, "Items", Elements);
			builder.AddAttribute(7, "Filterable", false);
			// The getter builds a new delegate each time, and that delegate reads _searchString
			// when the grid applies it.
			builder.AddAttribute(8, "QuickFilter", _quickFilter);
			builder.AddAttribute(9, "SortMode", SortMode.Multiple);
			builder.AddAttribute(10, "Groupable", false);
			builder.AddAttribute(11, "Hover", true);
			builder.AddAttribute(12, "Columns", (RenderFragment)RenderColumns);
			builder.AddAttribute(13, "PagerContent", (RenderFragment)(pagerBuilder =>
			{
				pagerBuilder.OpenComponent<MudDataGridPager<Shared.Models.LeaveRequest>>(0);
				pagerBuilder.CloseComponent();
			}));
			builder.CloseComponent();
		}

		private void RenderColumns(RenderTreeBuilder builder)
		{
			builder.OpenComponent<TemplateColumn<Shared.Models.LeaveRequest>>(0);
			builder.AddAttribute(1, "Title", "EmployeeName");
			builder.AddAttribute(2, "Sortable", false);
			builder.AddAttribute(3, "Filterable", false);
			// Names that are null render as an empty cell; the null-conditional operators stop
			// ToUpper from running on null.
			builder.AddAttribute(4, "CellTemplate", TextCell(x => x.EmpDetails?.EmployeeName?.ToUpper()));
			builder.CloseComponent();

			builder.OpenComponent<TemplateColumn<Shared.Models.LeaveRequest>>(5);
			builder.AddAttribute(6, "Title", "LeaveFrom");
			builder.AddAttribute(7, "Sortable", false);
			builder.AddAttribute(8, "Filterable", false);
			builder.AddAttribute(9, "CellTemplate", TextCell(x => x.LeaveFrom));
			builder.CloseComponent();

			builder.OpenComponent<TemplateColumn<Shared.Models.LeaveRequest>>(10);
			builder.AddAttribute(11, "Title", "LeaveTo");
			builder.AddAttribute(12, "Sortable", false);
			builder.AddAttribute(13, "Filterable", false);
			builder.AddAttribute(14, "CellTemplate", TextCell(x => x.LeaveTo));
			builder.CloseComponent();

			builder.OpenComponent<TemplateColumn<Shared.Models.LeaveRequest>>(15);
			builder.AddAttribute(16, "Title", "Status");
			builder.AddAttribute(17, "Sortable", false);
			builder.AddAttribute(18, "Filterable", false);
			// The template is called once per row, and the context carries that row's item.
			builder.AddAttribute(19, "CellTemplate", (RenderFragment<CellContext<Shared.Models.LeaveRequest>>)(context => switchBuilder =>
			{
				switchBuilder.OpenComponent<MudSwitch<bool>>(0);
				switchBuilder.AddAttribute(1, "Color", Color.Success);
				switchBuilder.AddAttribute(2, "UncheckedColor", Color.Error);
				switchBuilder.AddAttribute(3, "Value", context.Item.IsActive);
				switchBuilder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, async value =>
				{
					// The row object is changed before the request so the switch shows the new
					// value at once. No reload follows, so the grid keeps this local value.
					context.Item.IsActive = value;
					// Every field of the row is copied into the DTO, so the update sends the
					// existing values together with the new IsActive flag.
					await httpContext.PutItem(new Shared.DTO.LeaveRequestDto() { Id = context.Item.Id, AppliedDate = context.Item.AppliedDate, LeaveFrom = context.Item.LeaveFrom, LeaveTo = context.Item.LeaveTo, Duration = context.Item.Duration, FilePath = context.Item.FilePath, Remarks = context.Item.Remarks, EmpDetailId = context.Item.EmpDetailId, LeaveTypeId = context.Item.LeaveTypeId, ApprovalEmpDetailId = context.Item.ApprovalEmpDetailId, ApprovalDate = context.Item.ApprovalDate, LeaveStatusId = context.Item.LeaveStatusId, IsActive = value }, "api/LeaveRequest/UpdateAsync");
				}));
				switchBuilder.CloseComponent();
			}));
			builder.CloseComponent();

			builder.OpenComponent<TemplateColumn<Shared.Models.LeaveRequest>>(20);
			builder.AddAttribute(21, "Title", "Notes");
			builder.AddAttribute(22, "Sortable", false);
			builder.AddAttribute(23, "Filterable", false);
			// The column titled Notes shows each row's CreatedAt value.
			builder.AddAttribute(24, "CellTemplate", TextCell(x => x.CreatedAt));
			builder.CloseComponent();

			builder.OpenComponent<TemplateColumn<Shared.Models.LeaveRequest>>(25);
			builder.AddAttribute(26, "Title", "Actions");
			builder.AddAttribute(27, "Sortable", false);
			builder.AddAttribute(28, "HeaderTemplate", (RenderFragment<HeaderContext<Shared.Models.LeaveRequest>>)(context => headerBuilder =>
			{
				headerBuilder.OpenComponent<MudStack>(0);
				headerBuilder.AddAttribute(1, "Class", "mx-auto");
				headerBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddMarkupContent(0, "Actions")));
				headerBuilder.CloseComponent();
			}));
			builder.AddAttribute(29, "CellTemplate", (RenderFragment<CellContext<Shared.Models.LeaveRequest>>)(context => actionsBuilder =>
			{
				actionsBuilder.OpenComponent<MudStack>(0);
				actionsBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(rowBuilder =>
				{
					rowBuilder.OpenComponent<MudStack>(2);
					rowBuilder.AddAttribute(3, "Class", "mx-auto");
					rowBuilder.AddAttribute(4, "Row", true);
					rowBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(buttonBuilder =>
					{
						buttonBuilder.OpenComponent<MudIconButton>(6);
						// The lambda captures context.Item, so each row's edit button opens that
						// row's record.
						buttonBuilder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
						buttonBuilder.AddAttribute(8, "Size", Size.Small);
						buttonBuilder.AddAttribute(9, "Color", Color.Success);
						buttonBuilder.AddAttribute(10, "Variant", Variant.Filled);
						buttonBuilder.AddAttribute(11, "Icon", Icons.Material.Filled.Edit);
						buttonBuilder.AddAttribute(12, "DropShadow", false);
						buttonBuilder.AddAttribute(13, "Class", "my-auto");
						buttonBuilder.CloseComponent();
						buttonBuilder.OpenComponent<MudIconButton>(14);
						// Likewise captures the row, so delete targets only that record.
						buttonBuilder.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
						buttonBuilder.AddAttribute(16, "Size", Size.Small);
						buttonBuilder.AddAttribute(17, "Color", Color.Error);
						buttonBuilder.AddAttribute(18, "Variant", Variant.Filled);
						buttonBuilder.AddAttribute(19, "Icon", Icons.Material.Filled.Delete);
						buttonBuilder.AddAttribute(20, "DropShadow", false);
						buttonBuilder.AddAttribute(21, "Class", "my-auto");
						buttonBuilder.CloseComponent();
					}));
					rowBuilder.CloseComponent();
				}));
				actionsBuilder.CloseComponent();
			}));
			builder.CloseComponent();
		}

		/// <summary>
		/// Turns a selector into a cell template: the selected value goes into a bold paragraph
		/// followed by a MudSpacer. AddContent takes an object, so dates and numbers show their
		/// string form and null shows nothing.
		/// </summary>
		private static RenderFragment<CellContext<Shared.Models.LeaveRequest>> TextCell(Func<Shared.Models.LeaveRequest, object> value) => context => cellBuilder =>
		{
			cellBuilder.OpenElement(0, "p");
			cellBuilder.AddAttribute(1, "style", "font-weight:600;font-size:14px;");
			cellBuilder.AddContent(2, value(context.Item));
			cellBuilder.CloseElement();
			cellBuilder.OpenComponent<MudSpacer>(3);
			cellBuilder.CloseComponent();
		};
		#endregion

		#region CRUD
		/// <summary>
		/// Builds a blank DTO with every date set to now and every id set to 0, then lets the
		/// dialog fill it in.
		/// </summary>
		private async Task CreateAsync()
		{
			DialogParameters parameters = new DialogParameters();
			parameters.Add("settingsViewModel", settingsViewModel);
			parameters.Add("leaveRequestDto", new Shared.DTO.LeaveRequestDto()
			{
				AppliedDate = DateTime.Now,
				LeaveFrom = DateTime.Now,
				LeaveTo = DateTime.Now,
				Duration = 0,
				FilePath = "",
				Remarks = "",
				EmpDetailId = 0,
				LeaveTypeId = 0,
				ApprovalEmpDetailId = 0,
				ApprovalDate = DateTime.Now,
				LeaveStatusId = 0,
			});
			var dialog = _dialogService.Show<AddOrUpdate>("Create", parameters);
			DialogResult result;
			var d = result = await dialog.Result;
			// When the dialog returns no data, for example when it is closed without a result,
			// nothing is sent and the list is not reloaded.
			if (d.Data != null)
			{
				// If Data is not a LeaveRequestDto, the as cast passes null to PostItem.
				await httpContext.PostItem(d.Data as LeaveRequestDto, "api/LeaveRequest/AddAsync");
				// The list is reloaded after the post, so the grid shows whatever the server
				// stored.
				await LoadData();
				snackbar.Add("Created Successfully", Severity.Success);
			}
		}

		/// <summary>
		/// Sends the dialog a new DTO copied from the row, so edits made in the dialog leave the
		/// grid row unchanged until the reload. IsActive is copied here, unlike in CreateAsync.
		/// </summary>
		public async Task UpdateAsync(Shared.Models.LeaveRequest e)
		{
			DialogParameters parameters = new DialogParameters();
			parameters.Add("settingsViewModel", settingsViewModel);
			parameters.Add("leaveRequestDto", new Shared.DTO.LeaveRequestDto()
			{
				Id = e.Id,
				AppliedDate = e.AppliedDate,
				LeaveFrom = e.LeaveFrom,
				LeaveTo = e.LeaveTo,
				Duration = e.Duration,
				FilePath = e.FilePath,
				Remarks = e.Remarks,
				EmpDetailId = e.EmpDetailId,
				LeaveTypeId = e.LeaveTypeId,
				ApprovalEmpDetailId = e.ApprovalEmpDetailId,

				ApprovalDate = e.ApprovalDate,
				LeaveStatusId = e.LeaveStatusId,
				IsActive = e.IsActive
			});

			var dialog = _dialogService.Show<AddOrUpdate>("Update", parameters);
			var result = await dialog.Result;
			if (result.Data != null)
			{
				// Unlike CreateAsync, the success message is shown before the list reloads.
				await httpContext.PutItem(result.Data as LeaveRequestDto, "api/LeaveRequest/UpdateAsync");
				snackbar.Add("Updated Successfully", Severity.Success);
				await LoadData();
			}
		}

		private async Task DeleteAsync(Shared.Models.LeaveRequest e)
		{
			// With yesText and cancelText, the box returns true for Delete and null for Cancel or
			// dismissal.
			bool? result = await _dialogService.ShowMessageBox(
			"Delete Confirmation",
			"Deleting can not be undone!",
			yesText: "Delete!", cancelText: "Cancel");
			// Comparing with true treats both false and null as no.
			if (result == true)
			{
				// The id is put into the route by text replacement. An Id of 42 gives
				// "api/LeaveRequest/DeleteAsync/42".
				await httpContext.DeleteItem("api/LeaveRequest/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));
				await LoadData();
				snackbar.Add("Record Deleted", Severity.Success);
			}
		}
		#endregion
		/// <summary>
		/// Returns the remarks length as the sort key when _sortNameByLength is set, otherwise the
		/// remarks text. A null Remarks makes the length branch throw.
		/// </summary>
		private Func<Shared.DTO.LeaveRequestDto, object> _sortBy => x =>
		{
			if (_sortNameByLength)
				return x.Remarks.Length;
			else
				return x.Remarks;
		};

		/// <summary>
		/// An empty or whitespace search passes every row. Otherwise a row passes if the search
		/// text appears, ignoring case, in the employee name or the remarks. Searching "ann"
		/// matches "Joanna". The `== true` comparisons make null names or remarks count as no
		/// match.
		/// </summary>
		private Func<Shared.Models.LeaveRequest, bool> _quickFilter => x =>
		{
			if (string.IsNullOrWhiteSpace(_searchString))
				return true;

			if (x.EmpDetails?.EmployeeName?.Contains(_searchString, StringComparison.OrdinalIgnoreCase) == true)
				return true;

			if (x.Remarks?.Contains(_searchString, StringComparison.OrdinalIgnoreCase) == true)
				return true;

			return false;
		};
		#region SettingsServices
		/// <summary>
		/// Settings are loaded before the list, so they are in place before any create or update
		/// can open the dialog.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");

			await LoadData();
		}
		#endregion
		#region Signal R
		/// <summary>
		/// Runs LoadData on a thread-pool task and throws the task away. Exceptions from it are not
		/// observed, and nothing here asks the page to re-render once Elements changes.
		/// </summary>
		void CallLoadData()
		{
			_ = Task.Run(async () =>
			{
				await LoadData();
			});
		}
		/// <summary>
		/// Replaces Elements with a new list. When this is awaited inside an event handler or
		/// OnInitializedAsync, the page re-renders after that method finishes.
		/// </summary>
		protected async Task LoadData()
		{
			Elements = await httpContext.GetListItems<Shared.Models.LeaveRequest>("api/LeaveRequest/GetListAsync");
		}
		HubConnection hubConnection;

		/// <summary>
		/// Calls the hub method "SendMessage" with no arguments.
		/// </summary>
		private Task SendMessage() => hubConnection.SendAsync("SendMessage");

		public bool IsConnected => hubConnection.State == HubConnectionState.Connected;

		/// <summary>
		/// Starts disposing the hub connection without waiting for it to finish.
		/// </summary>
		public void Dispose()
		{
			_ = hubConnection.DisposeAsync();
		}
		#endregion
		private void RowClicked(DataGridRowClickEventArgs<Shared.Models.LeaveRequest> args)
		{
			// Each row click is logged with its index and the row serialized as JSON.
			_events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
		}

		private void SelectedItemsChanged(HashSet<Shared.Models.LeaveRequest> items)
		{
			// The whole selected set is serialized, so the entry lists every currently selected
			// row, not just the one that changed.
			_events.Insert(0, $"Event = SelectedItemsChanged, Data = {JsonSerializer.Serialize(items)}");
		}
	}
}
