/*
 * Backs a role permission dialog: the caller passes in a RolePermission for the form to edit,
 * Cancel dismisses the dialog, and a valid submit closes it with that object as the result.
 */
using MudBlazor;
using NORDADEX.Client.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using static MudBlazor.CategoryTypes;
using Microsoft.AspNetCore.Authorization;


namespace NORDADEX.Client.Pages.Utilities.Roles
{
    public partial class AddOrUpdateRolePermission
    {
        [Parameter] public RolePermission rolePermissionDto { get; set; } = new();

        private bool success;

        /// <summary>
        /// Cascaded by the MudBlazor dialog host; Cancel and OnValidSubmit dereference it, so this
        /// component only works when it is opened as a dialog.
        /// </summary>
        [CascadingParameter] private MudDialogInstance? MudDialog { get; set; }

        [Inject]
        private HttpClientBase httpClient { get; set; }
        /// <summary>
        /// Dialog Position
        /// </summary>
        public Position Position { get; set; } = Position.Left;

        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new();
        private void Cancel()
        {
            MudDialog.Cancel();
        }

        /// <summary>
        /// Dialog Title
        /// </summary>
        [Parameter]
        public string? Title { get; set; }
        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            // Ok carries the edited rolePermissionDto back to the caller, which reads it from the
            // dialog result.
            MudDialog.Close(DialogResult.Ok(rolePermissionDto));

        }
        protected override async Task OnInitializedAsync()  
        {
            var options = new DialogOptions() { MaxWidth = MaxWidth.ExtraLarge, FullWidth = true }; 
        }

      

    }
}
