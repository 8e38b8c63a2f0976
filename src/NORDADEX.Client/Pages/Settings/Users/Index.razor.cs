/*
 * Lists user accounts from api/UserDetails/GetListAsync and handles create, update and delete
 * through the users AddOrUpdate dialog and the UserDetails API, reloading Elements after each
 * change. Each change first waits on a dialog or a confirmation box and sends nothing when that is
 * dismissed. The search filter and the row and selection handlers serve as grid callbacks.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Primitives;
using MudBlazor;
using NORDADEX.Client.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using System.Linq;
using static MudBlazor.CategoryTypes;
using NORDADEX.Client.Services;
using System.Net.Http;
using System.Text.Json;

namespace NORDADEX.Client.Pages.Settings.Users
{
    [Authorize]
    [Route("/Settings/Users/index")]
    public partial class Index
    {
        #region Inject

        [Inject]
        private ISnackbar snackbar { get; set; }
        [Inject]
        private HttpClientBase httpContext { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        private IEnumerable<UserDetails> Elements = new List<UserDetails>();
        #endregion
        #region [Extra Section]
        private async Task CreateAsync()
        {
            var parameters = new DialogParameters();
            parameters.Add("userDetailsDto", new UserDetailsDto());
            // AddOrUpdate resolves to the users dialog in this namespace; it receives a blank
            // UserDetailsDto under the "userDetailsDto" key.
            var dialog = await _dialogService.Show<AddOrUpdate>("Create", parameters).Result;
            if (dialog.Data != null)
            {
                await httpContext.PostItem<UserDetailsDto>(dialog.Data as UserDetailsDto, "api/UserDetails/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }


        public async Task UpdateAsync(UserDetails element)
        {
            // Builds a separate DTO so dialog edits do not alter the listed row. The password
            // fields are copied too, so the dialog starts with whatever values the listed entry
            // holds.
            UserDetailsDto UserDetails = new UserDetailsDto()
            {
                Id = element.Id,
                Name = element.Name,
                Email = element.Email,
                Password = element.Password,
                ConfirmPassword = element.ConfirmPassword,
                OldPassword = element.OldPassword,
                RoleId = element.RoleId,
                IsActive = element.IsActive,
                IsDeleted = element.IsDeleted
            };
            var parameters = new DialogParameters();
            parameters.Add("userDetailsDto", UserDetails);
            var dialog = await _dialogService.Show<AddOrUpdate>("Update", parameters).Result;
            if (dialog.Data != null)
            {
                await httpContext.PutItem<UserDetailsDto>(dialog.Data as UserDetailsDto, "api/UserDetails/UpdateAsync");
                snackbar.Add("Updated Successfully", Severity.Success);
                await LoadData();
            }
        }

        private async Task DeleteAsync(UserDetails element)
        {

            bool? result = await _dialogService.ShowMessageBox("Delete Confirmation", "Deleting can not be undone!", yesText: "Delete!", cancelText: "Cancel");
            // A null result, from a box closed without choosing, counts the same as Cancel.
            if (result == null || result == false) return;

            // The user Id replaces {id}, so user 3 becomes api/UserDetails/DeleteAsync/3.
            await httpContext.DeleteItem("api/UserDetails/DeleteAsync/{id}".Replace("{id}", element.Id.ToString()));
            await LoadData();
            snackbar.Add("Record Deleted", Severity.Success);
        }








        #endregion
        #region [Index Section]
        /// <summary>
        /// A blank search keeps every user; otherwise Name must contain the text ignoring case, so
        /// "ann" matches "Joanna".
        /// </summary>
        private Func<UserDetails, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            if (x.Name.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            if ($"{x.Name} ".Contains(_searchString))
                return true;
            return false;
        };

        private Func<UserDetailsDto, object> _sortBy => x =>
        {
            if (_sortNameByLength)
                return x.Name.Length;
            else
                return x.Name;
        };
        private string _searchString;
        private bool _sortNameByLength;

        protected override async Task OnInitializedAsync()
        {
            await LoadData();
        }

        protected async Task LoadData()
        {
            Elements = await httpContext.GetListItems<UserDetails>("api/UserDetails/GetListAsync");
        }
        private void RowClicked(DataGridRowClickEventArgs<UserDetails> args)
        {
            // Inserting at index 0 puts the newest event first.
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }

        private void SelectedItemsChanged(HashSet<UserDetails> items)
        {
            _events.Insert(0, "Event = SelectedItemsChanged, Data = " + System.Text.Json.JsonSerializer.Serialize(items));
        }
        private List<string> _events = new();



        #endregion
    }
}
