/*
 * Dialog form for adding or editing one user's details, held in the `userDetailsDto` parameter. On
 * startup it loads roles, companies and branches over HTTP and keeps a full copy of each. It then
 * preselects whichever entries match the IDs already in the DTO. Choosing a company narrows the
 * branches, and choosing a branch narrows the roles, each filtered from the full copies. The
 * autocomplete searches read the narrowed lists, and a valid submit closes the dialog with the
 * same DTO instance as its result.
 */
using System.Net.Http.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.Models;
using MudBlazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using NORDADEX.Shared.DTO;
namespace NORDADEX.Client.Pages.Utilities.UserDetails
{
    using Roles = NORDADEX.Shared.Models.Roles;

    [Authorize]
    public partial class AddOrUpdate
    {


        [CascadingParameter] private MudDialogInstance? MudDialog { get; set; }
        private void Cancel() => MudDialog.Cancel();
        [Inject] private ISnackbar? snackbar { get; set; }
        [Inject] private HttpClientBase? httpClient { get; set; }
        [Parameter] public UserDetailsDto userDetailsDto { get; set; } = new UserDetailsDto();

        [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
        bool success;


        /// <summary>
        /// Full, unfiltered lists kept so that later selections can re-filter from scratch instead
        /// of from an already narrowed list.
        /// </summary>
        private List<DropDownDTO> tempCompanyList = new();
        private List<BranchDetails> tempBranchDetailList = new();
        private List<Roles> tempRoles = new();


        /// <summary>
        /// Lists the searches read, replaced with filtered copies when a parent company or branch
        /// is picked.
        /// </summary>
        private List<DropDownDTO> companyList = new();
        private List<BranchDetails> branchDetailList = new();
        private List<Roles> roles = new();

        private bool accountTypeDisable = false;
        private void OnValidSubmit(EditContext? context)
        {
            success = true;
            StateHasChanged();
            // The caller receives the edited `userDetailsDto` itself through `DialogResult.Ok`.
            MudDialog?.Close(DialogResult.Ok(userDetailsDto));
        }

        protected override async Task OnInitializedAsync()
        {

            roles = await httpClient?.GetListItems<Roles>("api/Roles/GetListAsync")!;

            companyList = await httpClient?.GetListItems<DropDownDTO>("api/Company/GetListAsync")!;

            branchDetailList = await httpClient.GetListItems<BranchDetails>("api/BranchDetails/GetListAsync");

            // These assignments share references, which works because the filters below build new
            // lists with `ToList()` and leave the temp lists untouched.
            tempRoles = roles;
            tempCompanyList = companyList;
            tempBranchDetailList = branchDetailList;


            // An ID of zero or less is treated as unset, so no entry is preselected. A positive ID
            // with no match leaves the selection null, since `FirstOrDefault` returns null.
            if (userDetailsDto.CompanyId > 0)
            {
                userDetailsDto.SelectedCompanyDetails = companyList.FirstOrDefault(x => x.Value == userDetailsDto.CompanyId);
            }
            if (userDetailsDto.BranchId > 0)
            {
                userDetailsDto.SelectedBranchDetails = branchDetailList.FirstOrDefault(x => x.Id == userDetailsDto.BranchId);
            }
            if (userDetailsDto.RoleId > 0)
            {
                userDetailsDto.SelectedRolesDetail = roles.FirstOrDefault(x => x.Id == userDetailsDto.RoleId);
            }

        }


        private async Task CompanyHasChanged(DropDownDTO company)
        {
            userDetailsDto.CompanyId = company.Value;
            userDetailsDto.SelectedCompanyDetails = company;
            // Filters from the full branch list, so switching from company 3 to company 5 shows
            // only branches whose `CompanyId` is 5, not an empty subset of company 3's branches.
            this.branchDetailList = tempBranchDetailList.Where(x => x.CompanyId == company.Value).ToList();
            this.StateHasChanged();
        }
        private async Task<IEnumerable<DropDownDTO>> CompanySearch(string value, CancellationToken token)
        {
            // Non-blank input gives a case-insensitive substring match in loaded order. Blank
            // input returns every company sorted by `Text`.
            if (!string.IsNullOrWhiteSpace(value))
                return companyList.Where(x => x.Text.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return companyList.OrderBy(x => x.Text).ToList();
        }
        private async Task ClearCompanyChanged()
        {
            userDetailsDto.CompanyId = 0;
            // Resets the ID to 0 and shows a placeholder entry with `Value` 0 labelled "-SELECT-"
            // rather than a null selection.
            userDetailsDto.SelectedCompanyDetails = new DropDownDTO() { Value = 0, Text = "-SELECT-" };
            this.StateHasChanged();
        }

        private async Task BranchHasChanged(BranchDetails company)
        {
            userDetailsDto.BranchId = company.Id;
            userDetailsDto.SelectedBranchDetails = company;
            // Roles are narrowed to those whose `BranchId` equals the chosen branch's `Id`, again
            // filtering from the full copy.
            roles = tempRoles.Where(x => x.BranchId == company.Id).ToList();
            this.StateHasChanged();
        }
        private async Task<IEnumerable<BranchDetails>> BranchSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return branchDetailList.Where(x => x.BranchName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return branchDetailList.OrderBy(x => x.BranchName).ToList();
        }
        private async Task ClearBranchChanged()
        {
            userDetailsDto.BranchId = 0;
            userDetailsDto.SelectedBranchDetails = new BranchDetails() { Id = 0, BranchName = "-SELECT-" };
            this.StateHasChanged();
        }

        private async Task RolesHasChanged(Roles roles)
        {
            userDetailsDto.RoleId = roles.Id;
            userDetailsDto.SelectedRolesDetail = roles;
            this.StateHasChanged();
        }
        private async Task<IEnumerable<Roles>> RolesSearch(string value, CancellationToken token)
        {
            // Matches are sorted by `RoleName` in both branches, unlike the company and branch
            // searches.
            if (!string.IsNullOrWhiteSpace(value))
                return roles.Where(x => x.RoleName.Contains(value, StringComparison.InvariantCultureIgnoreCase) || x.RoleName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.RoleName).ToList();
            return roles.OrderBy(x => x.RoleName).ToList();
        }
        private async Task ClearRolesHasChanged()
        {
            userDetailsDto.RoleId = 0;
            // Same placeholder pattern as the company and branch clears: ID 0 with the label
            // "-SELECT-".
            userDetailsDto.SelectedRolesDetail = new Roles() { Id = 0, RoleName = "-SELECT-" };
            this.StateHasChanged();
        }

    }
}
