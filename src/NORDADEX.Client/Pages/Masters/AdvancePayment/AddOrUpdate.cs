/*
 * Code-behind for the advance payment dialog. On initialization it loads the employee and level
 * lists and, when the DTO already carries ids, resolves the matching objects so the pickers show
 * the current choice. Each picker pairs a search function (a case-insensitive name match, or the
 * whole list sorted by name when the text is empty), a change handler and a clear handler. These
 * keep the DTO's id and selected object in step. A valid submit closes the dialog with the DTO as
 * its result.
 */
using AntDesign;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;

using MudBlazor;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Masters.AdvancePayment
{
    using LevelMaster = NORDADEX.Shared.Models.LevelMaster;
    [Authorize]
    public partial class AddOrUpdate
    {
        private MudTimePicker TimePicket { get; set; } = new MudTimePicker();
        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; }
        [Parameter]
        public AdvancePaymentDto advancePaymentDto { get; set; } = new AdvancePaymentDto();
        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
        private bool ReadOnly { get; set; }
        private List<LevelMaster> levelMaster = new List<LevelMaster>();
        private List<EmpDetails> empDetails = new List<EmpDetails>();
        private bool success;
        private bool accountTypeDisable;
        [Inject]
        private HttpClientBase httpContext { get; set; }

        [Inject]
        private HttpClientBase httpClient { get; set; }

        private void Cancel()
        {
            MudDialog.Cancel();
        }

        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(advancePaymentDto));
        }
        public void DateChanged(string value)
        {
            // Tries each pattern in Constants.DateFormats with the invariant culture; unmatched
            // text leaves PaymentDate unchanged.
            if (DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime dta))
            {
                advancePaymentDto.PaymentDate = dta;
            }
        }
        private async Task LevelHasChanged(LevelMaster levelMaster)
        {
            // A null selection sets LevelId to 0 and stores null as the selected level.
            advancePaymentDto.LevelId = levelMaster?.Id ?? 0;
            advancePaymentDto.SelectedLevelDetail = levelMaster;
            StateHasChanged();

        }
        private async Task<IEnumerable<LevelMaster>> LevelSearch(string value, CancellationToken token)
        {
            // Typed text filters in list order; only the empty-text case sorts by name.
            if (!string.IsNullOrWhiteSpace(value))
                return levelMaster.Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();

            return levelMaster
                   .OrderBy(x => x.Name)
                   .ToList();
        }
        private async Task ClearLevelChanged()
        {
            advancePaymentDto.LevelId = 0;
            // Rather than null, the clear sets a placeholder with Id 0 named -SELECT-, matching
            // the LevelId of 0 set just above.
            advancePaymentDto.SelectedLevelDetail = new LevelMaster
            {
                Id = 0,
                Name = "-SELECT-"
            };
            StateHasChanged();
        }
        private async Task EmployeeHasChanged(EmpDetails empDetails)
        {
            // A null selection sets EmpDetailId to 0 and stores null as the selected employee.
            advancePaymentDto.EmpDetailId = empDetails?.Id ?? 0;
            advancePaymentDto.SelectedEmployeeDetail = empDetails;
            StateHasChanged();

        }
        private async Task<IEnumerable<EmpDetails>> EmployeeSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return empDetails.Where(x => x.EmployeeName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();

            return empDetails
                   .OrderBy(x => x.EmployeeName)
                   .ToList();
        }
        private async Task ClearEmployeeChanged()
        {
            advancePaymentDto.EmpDetailId = 0;
            // Uses the same placeholder pattern as the level clear: Id 0 with the name -SELECT-.
            advancePaymentDto.SelectedEmployeeDetail = new EmpDetails
            {
                Id = 0,
                EmployeeName = "-SELECT-"
            };
            StateHasChanged();
        }
        protected override async Task OnInitializedAsync()
        {
            // The endpoint is built from the type name, giving api/EmpDetails/GetListAsync here
            // and api/LevelMaster/GetListAsync below through the alias.
            this.empDetails = await this.httpContext.GetListItems<EmpDetails>($"api/{nameof(EmpDetails)}/GetListAsync");
            this.levelMaster = await this.httpContext.GetListItems<LevelMaster>($"api/{nameof(LevelMaster)}/GetListAsync");
            // Runs only for an existing id; if no loaded level has that id, FirstOrDefault leaves
            // the selection null.
            if (advancePaymentDto.LevelId > 0)
            {
                advancePaymentDto.SelectedLevelDetail = levelMaster.FirstOrDefault(x => x.Id == advancePaymentDto.LevelId);
            }
            if (advancePaymentDto.EmpDetailId > 0)
            {
                advancePaymentDto.SelectedEmployeeDetail = empDetails.FirstOrDefault(x => x.Id == advancePaymentDto.EmpDetailId);
            }
        }
       
    }
}
