/*
 * Backs a role edit dialog. On start it loads the company and branch lists, then resolves the
 * role's BranchId into a branch object for the branch picker. While the dialog is open, picking,
 * searching and clearing branches keep rolesDto.BranchId and rolesDto.SelectedBranchDetails in
 * step. A valid submit closes the dialog and returns rolesDto, and Cancel dismisses it without a
 * result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Utilities.Roles;

[Authorize]
public partial class AddOrUpdate
{
    [Inject]
    private HttpClientBase httpClient { get; set; }

    [Parameter]
    public RolesDto rolesDto { get; set; } = new();

    [Parameter]
    public SettingsViewModel settingsViewModel { get; set; } = new();

    List<BranchDetails> branchDetailList = new();

    List<DropDownDTO> companyList = new();

    List<BranchDetails> tempBranchDetailList = new();

    List<DropDownDTO> tempCompanyList = new();

    [CascadingParameter] MudDialogInstance MudDialog { get; set; }

    private bool success;

    private bool accountTypeDisable;

    private void Cancel()
    {
        MudDialog.Cancel();
    }

    private void OnValidSubmit(EditContext context)
    {
        success = true;
        StateHasChanged();
        // The edited rolesDto goes back to whoever opened the dialog as the Ok result data.
        MudDialog.Close(DialogResult.Ok<RolesDto>(rolesDto));
    }

    protected override async Task OnInitializedAsync()
    {
        companyList = await httpClient.GetListItems<DropDownDTO>("api/Company/GetListAsync");
        branchDetailList = await httpClient.GetListItems<BranchDetails>("api/BranchDetails/GetListAsync");

        tempCompanyList = companyList;
        tempBranchDetailList = branchDetailList;

        // A BranchId of 0 means no branch, so only positive ids are looked up; if the id is not in
        // the loaded list, FirstOrDefault leaves the selection null.
        if (rolesDto.BranchId > 0)
        {
            rolesDto.SelectedBranchDetails = branchDetailList.FirstOrDefault(x=>x.Id == rolesDto.BranchId);
        }
    }

    private async Task BranchDetailsHasChanged(BranchDetails roles)
    {
        // A null selection maps to BranchId 0, so the id and the selected object never point at
        // different branches.
        rolesDto.BranchId = roles?.Id ?? 0;
        rolesDto.SelectedBranchDetails = roles;
        StateHasChanged();
    }

    private async Task<IEnumerable<BranchDetails>> BranchDetailsSearch(string value, CancellationToken token)
    {
        // Blank or whitespace input returns every branch sorted by name; otherwise a
        // case-insensitive substring match filters them, e.g. "nor" keeps "North Branch".
        if (!string.IsNullOrWhiteSpace(value))
            return branchDetailList.Where(x =>
            {
                return x.BranchName.Contains(value, StringComparison.InvariantCultureIgnoreCase) ||
                  x.BranchName.Contains(value, StringComparison.InvariantCultureIgnoreCase);
            }).OrderBy(x=>x.BranchName).ToList();
        return branchDetailList.OrderBy(x => x.BranchName).ToList();
    }

    private async Task ClearBranchDetailsHasChanged()
    {
        rolesDto.BranchId = 0;
        // Clearing stores a placeholder branch whose Id is 0, matching the BranchId of 0, and
        // whose name shows "-SELECT-" in the picker.
        rolesDto.SelectedBranchDetails = new BranchDetails { Id = 0, BranchName = "-SELECT-" };
        StateHasChanged();
    }
}
