/*
 * Code-behind for an authorized MudBlazor dialog that edits a NotesDto passed in as a parameter. A
 * valid submit closes the cascaded dialog instance with an Ok result carrying that object, and
 * Cancel dismisses the dialog without one.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using System.ComponentModel.Design;
using System.Net.Http.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Utilities.Notes
{
    [Authorize]
    public partial class AddOrUpdate
    {
        [Inject]
        HttpClientBase httpContext { get; set; }

        [Inject]
        HttpClientBase httpClient { get; set; }

        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; }

        /// <summary>
        /// Defaults to a new instance, so the form has a non-null object to bind to when the opener
        /// passes none.
        /// </summary>
        [Parameter]
        public NotesDto notesDto { get; set; } = new NotesDto();


        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        private bool success = false;

        void Cancel()
        {
            MudDialog.Cancel();
        }

        void OnValidSubmit(EditContext context)
        {
            this.success = true;
            StateHasChanged();

            // The edited notesDto is the dialog's result data, so the opener reads the changes
            // from the result it awaits.
            this.MudDialog.Close(DialogResult.Ok(notesDto));

        }

        protected override async Task OnInitializedAsync()
        {
            var id = notesDto.Id;

        }

        private bool accountTypeDisable = false;




    }
}
