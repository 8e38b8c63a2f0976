/*
 * Dialog code-behind that holds a tax record parameter; a valid submit closes the dialog returning
 * that record, and Cancel closes it without one.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Utilities.Taxes
{
    [Authorize]
    public partial class AddOrUpdate
    {
        private bool success, accountTypeDisable;

        [Inject]
        HttpClientBase httpClient { get; set; }

        [Parameter]
        public TaxsDto TaxsDto { get; set; } = new();

        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new();

        /// <summary>
        /// Supplied by the enclosing MudBlazor dialog; both Cancel and OnValidSubmit need it.
        /// </summary>
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }
        void Cancel() => MudDialog.Cancel();

        void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            // Passes the bound TaxsDto object itself, so the caller gets the values the form wrote
            // into it.
            MudDialog.Close(DialogResult.Ok(TaxsDto));
        }

        protected override async Task OnInitializedAsync()
        {

        }
    }
}
