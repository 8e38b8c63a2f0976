/*
 * Lists leave types fetched from the API, with a case-insensitive quick filter on the name. Create
 * and update open the AddOrUpdate dialog, then fetch the list again and reject a name that another
 * record already uses, ignoring case, before posting or putting. Delete asks for confirmation
 * first, and every successful change reloads the list. Grid row clicks and selection changes are
 * logged into _events, newest first.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using MudBlazor;
using System.Security.Claims;
using System.Text.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Enums;
using NORDADEX.Shared.Models;
using static MudBlazor.Colors;

namespace NORDADEX.Client.Pages.LeaveManagement.LeaveTypes
{
    /// <summary>
    /// Index
    /// </summary>
    [Authorize]

    [Route("/leave/LeaveTypes/index")]
    public partial class Index : ComponentBase
    {
        #region Injects
        [Inject] private NavigationManager NavigationHelper { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        #endregion
        #region Initializations
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
            new BreadcrumbItem("Masters",  href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
            new BreadcrumbItem("LeaveTypes", href: "#", icon: "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M11,14H9c0-4.97,4.03-9,9-9v2C14.13,7,11,10.13,11,14z M18,11V9c-2.76,0-5,2.24-5,5h2C15,12.34,16.34,11,18,11z M7,4 c0-1.11-0.89-2-2-2S3,2.89,3,4s0.89,2,2,2S7,5.11,7,4z M11.45,4.5h-2C9.21,5.92,7.99,7,6.5,7h-3C2.67,7,2,7.67,2,8.5V11h6V8.74 C9.86,8.15,11.25,6.51,11.45,4.5z M19,17c1.11,0,2-0.89,2-2s-0.89-2-2-2s-2,0.89-2,2S17.89,17,19,17z M20.5,18h-3 c-1.49,0-2.71-1.08-2.95-2.5h-2c0.2,2.01,1.59,3.65,3.45,4.24V22h6v-2.5C22,18.67,21.33,18,20.5,18z\"/>"),
        };
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
        #endregion
        #region Variables
        private IEnumerable<NORDADEX.Shared.Models.LeaveTypes> Elements = new List<NORDADEX.Shared.Models.LeaveTypes>();
        private List<string> _events = new();

        #endregion
        #region Search Methods
        /// <summary>
        /// When _sortNameByLength is set, names are sorted by their length; otherwise they are
        /// sorted alphabetically. It returns object so that either the int or the string can serve
        /// as the key.
        /// </summary>
        private Func<NORDADEX.Shared.DTO.LeaveTypesDto, object> _sortBy => x =>
        {
            if (_sortNameByLength)
                return x.LeaveType.Length;
            else
                return x.LeaveType;
        };


        private string _searchString;
        private bool _sortNameByLength;
        #endregion

        /// <summary>
        /// A blank search shows every row; otherwise a row stays when its LeaveType contains the
        /// search text, ignoring case.
        /// </summary>
        private Func<NORDADEX.Shared.Models.LeaveTypes, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;



            if (x.LeaveType.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;



            return false;
        };
        #region Load Methods
        /// <summary>
        /// Settings are loaded before the list because both dialogs receive them as a parameter.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();
        }

        #endregion
        #region Crud Methods
        private async Task CreateAsync()
        {
            // The dialog starts from an empty name; it returns no data when closed without a
            // result, and then nothing is saved.
            var parameters = new DialogParameters { ["settingsViewModel"] = settingsViewModel, ["leaveTypesDto"] = new NORDADEX.Shared.DTO.LeaveTypesDto { LeaveType = "" } };
            var dialog = await this._dialogService.Show<AddOrUpdate>("Create", parameters).Result;

            if (dialog.Data != null)
            {
                var model = dialog.Data as NORDADEX.Shared.DTO.LeaveTypesDto;
                // Fetches the list again so the duplicate check runs against the current server
                // data, not the grid's copy.
                Elements = await httpContext.GetListItems<NORDADEX.Shared.Models.LeaveTypes>("api/LeaveTypes/GetListAsync");
                // Names are compared in lower case, so Sick and SICK count as the same name and
                // nothing is posted.
                if (Elements.Any(x => x.LeaveType.ToLower() == model?.LeaveType.ToLower()))
                {
                    snackbar.Add("Name  Already Exist", Severity.Error);
                    return;
                }
                else
                {
                    await httpContext.PostItem<NORDADEX.Shared.DTO.LeaveTypesDto>(dialog.Data as NORDADEX.Shared.DTO.LeaveTypesDto, "api/LeaveTypes/AddAsync");
                    await LoadData();
                    snackbar.Add("Created Successfully", Severity.Success);

                }
            }
        } 
        private void CallLoadData()
        {
            // Starts LoadData on the thread pool and returns before the reload finishes.
            Task.Run(async () =>
            {
                await LoadData();
            });

        }
        public async Task UpdateAsync(NORDADEX.Shared.Models.LeaveTypes e)
        {
            // Copies Id, LeaveType and IsActive into a new DTO, so edits made in the dialog do not
            // touch the grid row unless the update goes through.
            var parameters = new DialogParameters { ["settingsViewModel"] = settingsViewModel, ["leaveTypesDto"] = new NORDADEX.Shared.DTO.LeaveTypesDto { Id = e.Id, LeaveType = e.LeaveType,IsActive=e.IsActive } };  

            var dialog = await this._dialogService.Show<AddOrUpdate>("Update", parameters).Result;

            if (dialog.Data != null)
            {

                var model = dialog.Data as NORDADEX.Shared.DTO.LeaveTypesDto;
                Elements = await httpContext.GetListItems<NORDADEX.Shared.Models.LeaveTypes>("api/LeaveTypes/GetListAsync");
                // Excludes the record's own Id, so a record may keep its name or change only its
                // case, while a name held by a different record is refused.
                if (Elements.Any(x => x.LeaveType.ToLower() == model?.LeaveType.ToLower() && x.Id != model?.Id))
                {
                    snackbar.Add("Name Already Exist", Severity.Error);
                    return;
                }
                else
                {


                    await httpContext.PutItem<NORDADEX.Shared.DTO.LeaveTypesDto>(dialog.Data as NORDADEX.Shared.DTO.LeaveTypesDto, "api/LeaveTypes/UpdateAsync");

                    snackbar.Add("Updated Successfully", Severity.Success);
                    await LoadData();
                }


            }



        }


        private async Task DeleteAsync(NORDADEX.Shared.Models.LeaveTypes e)
        {
            // ShowMessageBox yields true only when Delete is pressed; Cancel gives false and
            // closing the box gives null, and both skip the delete.
            var result = await _dialogService.ShowMessageBox(
                  "Delete Confirmation",
                  "Deleting can not be undone!",
                   "Delete!", cancelText: "Cancel");
            if (result==true)
            {
                // The record id is put into the route template in place of {id}.
                await httpContext.DeleteItem("api/LeaveTypes/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));
                await LoadData();
                snackbar.Add("Record Deleted", Severity.Success);
            }

        }


        /// <summary>
        /// Loaddata
        /// </summary>
        protected async Task LoadData()
        {
            // Replaces Elements with a fresh copy of the list; the filter and sort are applied to
            // this collection.
            Elements = await httpContext.GetListItems<NORDADEX.Shared.Models.LeaveTypes>("api/LeaveTypes/GetListAsync");
        }
        #endregion
        #region  For Singnalr

        private async Task SendMessage()
        {
            // Invokes the hub method SendMessage with no arguments.
            await hubConnection.SendAsync("SendMessage");

        }
        public bool IsConnected => hubConnection.State == HubConnectionState.Connected;
        public void Dispose()
        {
            _ = hubConnection.DisposeAsync();
        }
   


        private HubConnection hubConnection;

         
        private void RowClicked(DataGridRowClickEventArgs<NORDADEX.Shared.Models.LeaveTypes> args)
        {
            // Inserting at index 0 keeps the newest event first; the row item is serialized to
            // JSON for the log line.
            _events.Insert(0,
                $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
        }

         

        private void SelectedItemsChanged(HashSet<NORDADEX.Shared.Models.LeaveTypes> items)
        {
            // Logs the full set of selected rows as JSON, newest entry first.
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {JsonSerializer.Serialize(items)}");
        }
        #endregion
    }
}
