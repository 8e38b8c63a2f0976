/*
 * Backs a dialog form for a UnitsDto supplied by the caller: a valid submit closes the enclosing
 * MudBlazor dialog and returns that object, while Cancel dismisses it with no result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Caching.Memory;
using MudBlazor;
using System.Security.Claims;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Masters.Units
{
    public partial class AddOrUpdate
    {
        [Inject]
        HttpClientBase httpClient { get; set; }

        [Parameter] public UnitsDto UnitsDto { get; set; } = new UnitsDto();
        [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
        bool success;

        bool accountTypeDisable;
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }
        void Cancel() => MudDialog.Cancel();
        void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            // The result carries the same UnitsDto the form was bound to, so the form's edits
            // reach the caller through DialogResult.Ok.
            MudDialog.Close(DialogResult.Ok(UnitsDto));
        }

        protected override async Task OnInitializedAsync()
        {
        }
    }
}
