namespace NORDADEX.Client.Pages.Masters.LicenseMaster
{
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.SignalR.Client;
    using MudBlazor;
    using NORDADEX.Client.Services;
    using NORDADEX.Shared.DTO;
    using NORDADEX.Shared.Models;

    /// <summary>
    /// A partial class defining the Index page for License Master in the Blazor application. This class inherits from the ComponentBase class and includes properties and methods for managing License Master data.
    /// </summary>
    [Authorize]
    [Route("/Masters/LicenseMaster/index")]
    public partial class Index : ComponentBase
    {
        /// <summary>
        /// Gets or sets the NavigationHelper for handling Navigation.
        /// </summary>
        [Inject]
        private NavigationManager NavigationHelper { get; set; } = null!;

        /// <summary>
        /// Gets or sets the Snackbar service for displaying notifications.
        /// </summary>
        [Inject]
        private ISnackbar snackbar { get; set; } = null!;

        /// <summary>
        /// Gets or sets the HttpClientBase for making HTTP requests.
        /// </summary>
        [Inject]
        private HttpClientBase httpContext { get; set; } = null!;

        /// <summary>
        /// Gets or sets the dialog service for displaying Confirmation Box for deleting.
        /// </summary>
        [Inject]
        private IDialogService _dialogService { get; set; } = null!;

        /// <summary>
        /// Represents a list of breadcrumb items used for navigation or tracking the current location within a hierarchical structure.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new ()
        {
            new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
            new BreadcrumbItem("Masters", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
            new BreadcrumbItem("LicenseMaster", href: "#", icon: Icons.Material.Filled.CardMembership),
        };

        public SettingsViewModel settingsViewModel { get; set; } = new();

        /// <summary>
        /// Gets or sets the collection of LicenseMaster items displayed in the datagrid.
        /// </summary>
        private IEnumerable<NORDADEX.Shared.Models.LicenseMaster> Elements = new List<NORDADEX.Shared.Models.LicenseMaster>();

        /// <summary>
        /// Search String filter.
        /// </summary>
        private string? _searchString;

        /// <summary>
        /// Sorting of string.
        /// </summary>
        private bool _sortNameByLength;

        /// <summary>
        /// Sorting of string.
        /// </summary>
        private Func<LicenseMasterDto, object> _sortBy =>
                                    x =>
                                    {
                                        if (_sortNameByLength)
                                        {
                                            return x.EncryptA.Length;
                                        }
                                        else
                                        {
                                            return x.EncryptA;
                                        }
                                    };

        private Func<NORDADEX.Shared.Models.LicenseMaster, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
            {
                return true;
            }

            if (x.EncryptA.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        };

        /// <summary>
        /// When The Page Loads.
        /// </summary>
        /// <returns>Task.</returns>
        protected override async Task OnInitializedAsync()
        {
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();
        }

        /// <summary>
        /// Reloads the data on a background task.
        /// </summary>
        private void CallLoadData()
        {
            Task.Run(async () =>
            {
                await LoadData();
            });
        }

        /// <summary>
        /// Retrieves data from the server asynchronously and assigns it to the Elements property.
        /// </summary>
        protected async Task LoadData()
        {
            Elements = await httpContext.GetListItems<NORDADEX.Shared.Models.LicenseMaster>("api/LicenseMaster/GetListAsync");
        }

        #region SignalR

        /// <summary>
        /// For SignalR connection installation.
        /// </summary>
        private HubConnection? hubConnection;

        /// <summary>
        /// Send Message to Signal R Async.
        /// </summary>
        /// <returns>Task.</returns>
        private Task SendMessage() =>
            hubConnection!.SendAsync("SendMessage");

        public bool IsConnected =>
            hubConnection!.State == HubConnectionState.Connected;

        public void Dispose()
        {
            hubConnection!.DisposeAsync();
        }
        #endregion

        #region CRUD Operation

        /// <summary>
        /// Create The Record.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task CreateAsync()
        {
            var parameters = new DialogParameters();

            parameters.Add("settingsViewModel", settingsViewModel);
            parameters.Add("licenseMasterDto", new LicenseMasterDto() { EncryptA = string.Empty, EncryptB = DateTime.Now });
            var dialog = _dialogService?.Show<AddOrUpdate>("Create", parameters);
            var result = await dialog?.Result!;

            if (result.Data is not null)
            {
                await httpContext.PostItem((result.Data as LicenseMasterDto)!, "api/LicenseMaster/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }

        /// <summary>
        /// For the Updation.
        /// </summary>
        /// <param name="e">Item.</param>
        /// <returns>Task.</returns>
        public async Task UpdateAsync(NORDADEX.Shared.Models.LicenseMaster e)
        {
            var parameters = new DialogParameters();
            parameters.Add("settingsViewModel", settingsViewModel);
            parameters.Add("licenseMasterDto", new LicenseMasterDto() { Id = e.Id, EncryptA = e.EncryptA, EncryptB = e.EncryptB, IsActive = e.IsActive });
            var dialog = _dialogService?.Show<AddOrUpdate>("Update", parameters);
            var result = await dialog?.Result!;

            if (result.Data is not null)
            {
                await httpContext.PutItem((result.Data as LicenseMasterDto)!, "api/LicenseMaster/UpdateAsync");
                snackbar.Add("Updated Successfully", Severity.Success);
                await LoadData();
            }
        }

        /// <summary>
        /// Deletion Async.
        /// </summary>
        /// <param name="e">Item.</param>
        /// <returns>Task.</returns>
        private async Task DeleteAsync(NORDADEX.Shared.Models.LicenseMaster e)
        {
            bool? result = await _dialogService!.ShowMessageBox("Delete Confirmation", "Deleting can not be undone!", yesText: "Delete!", noText: "Cancel");
            if (result.GetValueOrDefault())
            {
                await httpContext.DeleteItem("api/LicenseMaster/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));
                await LoadData();
                snackbar.Add("Record Deleted", Severity.Success);
            }
        }

        #endregion

        #region Events

        private List<string> _events = new();

        /// <summary>
        /// Handles the row click event of the datagrid and saves the event log.
        /// </summary>
        /// <param name="args">Data Grid Row Click Event Args</param>
        private void RowClicked(DataGridRowClickEventArgs<NORDADEX.Shared.Models.LicenseMaster> args)
        {
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }

        private void SelectedItemsChanged(HashSet<NORDADEX.Shared.Models.LicenseMaster> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
        }

        #endregion
    }
}
