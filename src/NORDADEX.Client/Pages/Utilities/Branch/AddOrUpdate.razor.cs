/*
 * Backs a dialog that edits a branch record, chiefly its company. On initialization it loads the
 * company list and, when CompanyId is already set, picks the matching entry as the selection.
 * CompanySearch filters that in-memory list for the picker, while CompanyHasChanged and
 * ClearCompanyChanged keep CompanyId and SelectedCompanyDetails in step. A valid submit closes the
 * dialog with branchDetailsDto as the result, and Cancel closes it without one.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using MudBlazor;
using Newtonsoft.Json;
using OneOf.Types;
using System.Data;
using System.Security.AccessControl;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Utilities.Branch
{
    [Authorize]
    public partial class AddOrUpdate
    {
        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] private HttpClientBase httpClient { get; set; }

        [Parameter] public BranchDetailsDto branchDetailsDto { get; set; } = new BranchDetailsDto();
        [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
        private bool success = false;
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }
        private bool accountTypeDisable =false;
        private IEnumerable<DropDownDTO> CompanyList = new List<DropDownDTO>(); 
        private void Cancel() => MudDialog.Cancel();

        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            // Marks success and re-renders before closing. The Ok result carries the same
            // branchDetailsDto instance that the form edited.
            MudDialog.Close(DialogResult.Ok(branchDetailsDto));
        }

        private async Task CompanyHasChanged(DropDownDTO company) 
        {
            // A null selection maps to CompanyId 0, the same value that ClearCompanyChanged uses
            // for no company.
            branchDetailsDto.CompanyId = company?.Value ?? 0;
            branchDetailsDto.SelectedCompanyDetails = company;
            StateHasChanged();
        }
        private async Task<IEnumerable<DropDownDTO>> CompanySearch(string value, CancellationToken token)
        {

            // Non-blank text returns case-insensitive substring matches on Text in list order.
            // Blank or whitespace text returns the whole list sorted by Text.
            if (!string.IsNullOrWhiteSpace(value))
                return CompanyList.Where(x => x.Text.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();

            return CompanyList.OrderBy(x => x.Text).ToList();
        }
        private async Task ClearCompanyChanged()
        {
            branchDetailsDto.CompanyId = 0;
            // Clearing stores a placeholder entry with Value 0 rather than null, so
            // SelectedCompanyDetails still holds an object after a clear.
            branchDetailsDto.SelectedCompanyDetails = new DropDownDTO { Value = 0, Text = "-SELECT-" };
            StateHasChanged();

        }

        protected override async Task OnInitializedAsync()
        {
            CompanyList = await httpContext.GetListItems<DropDownDTO>("api/Company/GetListAsync");
            if (branchDetailsDto.CompanyId > 0)
                branchDetailsDto.SelectedCompanyDetails = CompanyList.FirstOrDefault(x => x.Value == branchDetailsDto.CompanyId);

        }
    }
}
