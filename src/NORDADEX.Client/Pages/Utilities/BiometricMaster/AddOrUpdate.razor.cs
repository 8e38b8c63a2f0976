/*
 * Dialog form for adding or editing a biometric master record. It receives the record as a
 * parameter and edits that same object. On a valid submit it closes the cascaded MudBlazor dialog,
 * returning the record as the Ok result; Cancel closes the dialog without a result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using NORDADEX.Shared.DTO;
using Microsoft.AspNetCore.Components.Web;
using NORDADEX.Client.Services;

namespace NORDADEX.Client.Pages.Utilities.BiometricMaster
{
    [Authorize]
    public partial class AddOrUpdate
    {
        /// <summary>
        /// Supplied by the enclosing MudBlazor dialog, which both Cancel and submit depend on to
        /// close.
        /// </summary>
        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; }

        [Parameter]
        public BiometricMasterDto biometricMasterDto { get; set; } = new BiometricMasterDto();
        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
        [Inject]
        private ISnackbar snackbar { get; set; }
        [Inject]
        HttpClientBase httpClient { get; set; }

        void Cancel() => MudDialog.Cancel();
        bool success;
        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();

            // The caller gets back the same DTO instance the form edited, not a copy.
            MudDialog.Close(DialogResult.Ok(biometricMasterDto));
        }
        bool accountTypeDisable = false;
        protected override async Task OnInitializedAsync()
        {
            var userId = biometricMasterDto.Id;
        }
    }
}
