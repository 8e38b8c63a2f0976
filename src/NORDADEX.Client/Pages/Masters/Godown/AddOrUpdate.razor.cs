using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Masters.Godown
{
    [Authorize]
    partial class AddOrUpdate
    {
        /// <summary>
        /// Defaults to a new instance, so the form has an object to bind even when the caller
        /// passes none.
        /// </summary>
        [Parameter]
        public OutSourceDetailsDto OutSourceDetailsDto { get; set; } = new OutSourceDetailsDto();
        
        /// <summary>
        /// Supplied by the enclosing MudBlazor dialog; Cancel and OnValidSubmit both depend on it.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
        void Cancel() => MudDialog.Cancel();

        bool success;

        /// <summary>
        /// The dialog closes with an Ok result carrying the bound DTO, so the opener receives the
        /// edited values.
        /// </summary>
        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(OutSourceDetailsDto));
        }

        protected override async Task OnInitializedAsync()
        {
            
        }
     
        [Inject]
        HttpClientBase httpClient { get; set; }
    }
}
