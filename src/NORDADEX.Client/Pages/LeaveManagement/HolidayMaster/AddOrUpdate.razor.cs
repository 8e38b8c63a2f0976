/*
 * Code-behind for a holiday dialog that edits the HolidayMasterDto it receives as a parameter. A
 * typed date string updates the DTO's Date only when it matches one of the shared formats. A valid
 * submit closes the cascading dialog with that same DTO as its result, and Cancel closes it
 * without one.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using static MudBlazor.Colors;
using Microsoft.AspNetCore.Authorization;

namespace NORDADEX.Client.Pages.LeaveManagement.HolidayMaster
{
    [Authorize]
    public partial class AddOrUpdate
    {

        public TimeSpan? TimeS { get; set; }
        [Inject] private HttpClientBase httpContext { get; set; }

        [Inject] private HttpClientBase httpClient { get; set; }

        private MudTimePicker TimePicket { get; set; } = new();


        bool success;

        [Parameter]
        public HolidayMasterDto holidayMasterDto { get; set; } = new HolidayMasterDto();

        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();


        private void OpenTimer()
        {
            TimePicket.OpenAsync();
        }

        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }
        private bool ReadOnly { get; set; }



        private void Cancel() => MudDialog.Cancel();

        private bool accountTypeDisable;

        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            // The result carries the very DTO the dialog was given, so the caller reads the edited
            // values from it.
            MudDialog.Close(DialogResult.Ok(holidayMasterDto));

        }
        public void DateChanged(string value)
        {
            DateTime d = new DateTime();
            // Tries each pattern in Constants.DateFormats with the invariant culture; text that
            // matches none of them leaves Date as it was.
            if (DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d))
            {
                holidayMasterDto.Date = d;
            }
        }

        protected override async Task OnInitializedAsync()
        {
            long id = holidayMasterDto.Id;
        }
    }
}
