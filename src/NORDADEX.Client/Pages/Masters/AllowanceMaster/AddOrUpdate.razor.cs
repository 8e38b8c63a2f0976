/*
 * Edits an allowance record inside a dialog. A valid submit sets the success flag, re-renders, and
 * closes the cascaded dialog with the bound DTO as its result, while Cancel closes it with no
 * result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using System.Threading.Tasks;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Masters.AllowanceMaster
{
    [Authorize]
    public partial class AddOrUpdate : ComponentBase
    {
        private bool success = false;
        private bool accountTypeDisable = false;
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }
        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] private HttpClientBase httpClient { get; set; }
        /// <summary>
        /// Defaults to a new empty DTO, so the form has something to bind to when the caller passes
        /// none.
        /// </summary>
        [Parameter] public AllowanceMasterDto allowanceMasterDto { get; set; } = new();
        [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new();


        void Cancel() => MudDialog.Cancel();//취소



        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            // The same DTO instance the form edited is returned, so the caller receives the user's
            // changes through the dialog result.
            MudDialog.Close(DialogResult.Ok(allowanceMasterDto));//데이타 Close 호출
        }


        protected override async Task OnInitializedAsync()
        {
            _ = allowanceMasterDto.Id;
        }
    }


}
