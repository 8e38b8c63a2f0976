/*
 * Lists quotations for signed-in users and lets them be deleted, edited, created or printed. On
 * init it loads settings and then the quotation list from the API through the injected
 * HttpClientBase, with isVisible raised around the loads. The grid narrows rows with _quickFilter
 * by customer name. Delete asks for confirmation and then reloads the list. Create and edit
 * navigate to the add-or-update page. A report is fetched as a file and handed to a JS function as
 * base64.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using MudBlazor;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Quotation.Quotation
{
	[Authorize]
	[Route("/quotation/quotation/index")]
	public partial class Index : ComponentBase
	{
		private bool open,openv2,openv3;
		private Anchor anchor,anchorv2,anchorv3;
		private string width,height;

		private async Task DeleteAsync(QuotationListDTO e)
		{
			var result = await _dialogService.ShowMessageBox
			(
				"Delete Confirmation",
				"Deleting can not be undone!",
				yesText: "Delete!",
				cancelText: "Cancel"
			);
			// GetValueOrDefault turns a null dialog result into false, so only the Delete button
			// goes on to remove the record.
			if (result.GetValueOrDefault())
			{
				// The id is put into the route template by string replacement, and the list is
				// reloaded afterwards so the grid drops the deleted row.
				await httpContext.DeleteItem("api/Quotation/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));
				await LoadData();
				snackbar.Add($"Record Deleted", Severity.Success);
			}
		}
		public async Task UpdateCustomerSiteAsync(CustomerDetail e)
		{
		}
		private string? _searchString;
		private bool _sortNameByLength;
		private HubConnection hubConnection;

		/// <summary>
		/// An empty or whitespace search keeps every row. Otherwise the match is a case-insensitive
		/// substring of CustomerName, so "nor" matches "Nordic Ltd".
		/// </summary>
		private Func<QuotationListDTO, bool> _quickFilter => x =>
		{
			if (string.IsNullOrWhiteSpace(_searchString))
				return true;

			if (x.CustomerName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
				return true;
			return false;
		};
		private void OpenDrawerv3(Anchor anchor)
		{
			openv3 = true;
			anchorv3 = anchor;
			// Only Anchor.End sets a size; any other anchor keeps whatever width and height were
			// set before.
			if (anchor == Anchor.End)
			{
				width = "50%";
				height = "100%";
			}
		}
		protected override async Task OnInitializedAsync()
		{
			isVisible = true;
			settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
			await LoadData();
			isVisible = false;
			// Redraws the page so the cleared isVisible flag and the loaded Elements are shown.
			StateHasChanged();
		}
		public bool isVisible;

		private void CallLoadData()
		{
			// LoadData runs without being awaited, so this method returns before Elements is
			// replaced.
			_ = Task.Run(async () =>
			{
				await LoadData();
            });
		}
		protected async Task LoadData()
		{
			Elements = await httpContext.GetListItems<QuotationListDTO>("api/Quotation/GetListAsync"); 
		}
		private List<string> _events = new();
		private List<BreadcrumbItem> _breadcrumbItems = new() {
        new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
        new BreadcrumbItem("Transaction", href: "#", icon: Icons.Material.Filled.Inventory2),
        new BreadcrumbItem("Quotation", href: "#", icon: Icons.Material.Filled.Inventory2),
    };
        private void RowClicked(DataGridRowClickEventArgs<CustomerDetail> args)
		{
			// Inserting at index 0 keeps the newest event at the top of the log.
			_events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
		}

		private void SelectedItemsChanged(HashSet<CustomerDetail> items)
		{
			_events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
		}
        private async Task CreateQuotationAsync()
        {
            NavigationHelper.NavigateTo($"/quotation/quotation/addorupdate", forceLoad: false);
        }

		public async Task UpdateQuotationAsync(QuotationListDTO ee)
		{
            NavigationHelper.NavigateTo($"/quotation/quotation/addorupdate/{ee.Id.ToString()}", forceLoad: false);
        }

		[Inject] private IJSRuntime JS { get; set; }
		public async Task ReportAsync(QuotationListDTO e)
		{
            isVisible = true;
			HttpFileDTO hFile = await httpContext.GetItem<HttpFileDTO>("api/Quotation/ReportAsync/{id}".Replace("{id}", e.Id.ToString()));
			isVisible = false;
			StateHasChanged();
            // The file bytes are sent as base64 because the JS call takes string arguments; the
            // loader is hidden before the call.
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", hFile.FileName, Convert.ToBase64String(hFile.FileData));
		}

		[Inject]
		private NavigationManager NavigationHelper { get; set; } = default!;
		[Inject]
		private ISnackbar snackbar { get; set; } = default!;

		[Inject]
		private HttpClientBase httpContext { get; set; } = default!;

		[Inject]
		private IDialogService _dialogService { get; set; } = default!;
		private QuotationDTO MaterialDto { get; set; }

		public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

		/// <summary>
		/// Starts empty so the grid can render before the first load finishes.
		/// </summary>
		private IEnumerable<QuotationListDTO> Elements = new List<QuotationListDTO>();

	}
}
