/*
 * Code-behind for a dialog that edits a LevelMasterDto: submitting closes the dialog and hands the
 * DTO back to whoever opened it, while cancelling closes it with no result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Linq.Expressions;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
namespace NORDADEX.Client.Pages.Masters.LevelMaster;

[Authorize]
public partial class AddOrUpdate
{
    [Inject]
    private HttpClientBase httpContext { get; set; }
    [Inject]
    private HttpClientBase httpClient { get; set; }
    /// <summary>
    /// Supplied by the enclosing MudBlazor dialog, so this component must be shown as a dialog for
    /// Cancel and OnValidSubmit to work.
    /// </summary>
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
    [Parameter]
    public LevelMasterDto levelMasterDto { get; set; } = new LevelMasterDto();
    [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new();
    bool success;
    bool accountTypeDisable;
    private void Cancel() => MudDialog.Cancel();
    private void OnValidSubmit(EditContext context)
    {
        success = true;
        StateHasChanged();
        // The result carries the parameter object itself, not a copy.
        MudDialog.Close(DialogResult.Ok(levelMasterDto));
    }
    protected override async Task OnInitializedAsync()
    {
    }
}
