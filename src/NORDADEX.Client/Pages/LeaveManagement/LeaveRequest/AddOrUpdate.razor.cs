/*
 * Backs a dialog form that creates or edits a leave request held in the bound DTO. On
 * initialization it loads employee and leave-type lists from the API, then turns any preset ids in
 * the DTO into the selected objects that the pickers display. The search methods filter those
 * in-memory lists. The change and clear handlers write both an id and a selected object back to
 * the DTO. The date handlers change the DTO only when the text parses, and a valid submit closes
 * the dialog with that same DTO as its result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Globalization;
using System.Net.Http.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.LeaveManagement.LeaveRequest
{
    using LeaveTypes = NORDADEX.Shared.Models.LeaveTypes;
    [Authorize]
    public partial class AddOrUpdate
    {
       
        /// <summary>
        /// Set to true by OnValidSubmit just before the dialog closes.
        /// </summary>
        private bool success;

        [Inject]
        private HttpClientBase httpContext { get; set; }

        [Inject]
        private HttpClientBase httpClient { get; set; }

        /// <summary>
        /// The form edits this object in place, and OnValidSubmit hands this same instance back as
        /// the dialog result; the default empty DTO keeps bindings from seeing null when the caller
        /// passes nothing.
        /// </summary>
        [Parameter]
        public LeaveRequestDto leaveRequestDto { get; set; } = new();

        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new();

        /// <summary>
        /// Cascaded by the MudBlazor dialog host; Cancel and OnValidSubmit call it, so outside a
        /// dialog it stays null and those calls throw NullReferenceException.
        /// </summary>
        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; }

        bool accountTypeDisable = false;

        /// <summary>
        /// Filled by OnInitializedAsync; until those requests finish, each search returns an empty
        /// result.
        /// </summary>
        List<EmpDetails> empDetails = new();
        List<LeaveTypes> leaveTypes = new();
        List<LeaveStatus> leaveStatus = new();
        /// <summary>
        /// Filled from the same endpoint as empDetails but kept as a separate list for the approver
        /// picker.
        /// </summary>
        List<EmpDetails> approvalEmpDetails = new();

        MudTimePicker TimePicket { get; set; } = new MudTimePicker();
        private bool ReadOnly { get; set; }

        private const string CalendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";

        private void Cancel()
        {
            MudDialog.Cancel();
        }

        private void OnValidSubmit(EditContext context)
        {
            this.success = true;
            StateHasChanged();
            // An Ok result carrying the DTO lets the caller tell a submit apart from Cancel, which
            // closes with no data.
            MudDialog.Close(DialogResult.Ok(leaveRequestDto));
        }

        public void AppliedDateChanged(string value)
        {
            // The text must match one of Constants.DateFormats under the invariant culture; text
            // that fails to parse, such as a half-typed date, leaves the stored AppliedDate as it
            // was.
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture,
                                                                              DateTimeStyles.None,
                                                                              out DateTime date))
            {
                leaveRequestDto.AppliedDate = date;
            }
        }

        public void LeaveFromDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture,
                                                                              DateTimeStyles.None,
                                                                              out DateTime date))
            {
                    leaveRequestDto.LeaveFrom = date;                
            }           
        }

        public void LeaveToDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture,
                                                                              DateTimeStyles.None,
                                                                              out DateTime date))
            {
                leaveRequestDto.LeaveTo = date;               
            }
        }

        public void ApprovalDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture,
                                                                              DateTimeStyles.None,
                                                                              out DateTime date))
            {
                leaveRequestDto.ApprovalDate = date;
            }
        }
      
        private async Task EmployeeHasChanged(EmpDetails empDetails)
        {
            // A null selection maps to id 0, which OnInitializedAsync treats as no selection
            // through its "> 0" checks.
            leaveRequestDto.EmpDetailId = empDetails?.Id ?? 0;
            leaveRequestDto.SelectedEmployeeDetail = empDetails;
            StateHasChanged();
        }


        private async Task<IEnumerable<EmpDetails>> EmployeeSearch(string value, CancellationToken token)
        {
            // Blank text returns every employee sorted by name; other text keeps list order and
            // matches substrings without regard to case, so "an" matches any name containing "AN"
            // or "an".
            if (string.IsNullOrWhiteSpace(value))
                return empDetails.OrderBy(x => x.EmployeeName).ToList();
            else
            {
                return empDetails.Where(x => x.EmployeeName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();

            }
        }
        private async Task ClearEmployeeChanged()
        {
            leaveRequestDto.EmpDetailId = 0;
            // A placeholder with id 0 and a "-SELECT-" label gives the picker a prompt to show
            // instead of null, while the id still reads as empty.
            leaveRequestDto.SelectedEmployeeDetail = new EmpDetails { Id = 0, EmployeeName = "-SELECT-" };

            StateHasChanged();

        }

        private async Task LeaveTypesHasChanged(LeaveTypes leaveTypes)
        {
            // Same id and object pairing as EmployeeHasChanged, with null mapping to 0.
            leaveRequestDto.LeaveTypeId = leaveTypes?.Id ?? 0;
            leaveRequestDto.SelectedLeaveTypesDetail = leaveTypes;
            StateHasChanged();
        }


        private async Task<IEnumerable<LeaveTypes>> LeaveTypesSearch(string value, CancellationToken token)
        {
            if (string.IsNullOrWhiteSpace(value))
                return leaveTypes.OrderBy(x => x.LeaveType).ToList();
            else
            {
                return leaveTypes.Where(x => x.LeaveType.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();

            }
        }
        private async Task ClearLeaveTypesChanged()
        {
            leaveRequestDto.LeaveTypeId = 0;
            // Placeholder leave type with id 0, so validation and the init checks see no choice.
            leaveRequestDto.SelectedLeaveTypesDetail = new LeaveTypes { Id = 0, LeaveType = "-SELECT-" };

            StateHasChanged();

        }

        private async Task ApprovalEmployeeHasChanged(EmpDetails approvalEmpDetails)
        {
            // Keeps ApprovalEmpDetailId and the displayed approver in step, with null mapping to
            // 0.
            leaveRequestDto.ApprovalEmpDetailId = approvalEmpDetails?.Id ?? 0;
            leaveRequestDto.SelectedApprovalEmployeeDetail = approvalEmpDetails;
            StateHasChanged();
        }



        private async Task<IEnumerable<EmpDetails>> ApprovalEmployeeSearch(string value, CancellationToken token)
        {
            if (string.IsNullOrWhiteSpace(value))
                return approvalEmpDetails.OrderBy(x => x.EmployeeName).ToList();
            else
            {
                return approvalEmpDetails.Where(x => x.EmployeeName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();

            }
        }
        private async Task ClearApprovalEmployeeChanged()
        {
            leaveRequestDto.ApprovalEmpDetailId = 0;
            leaveRequestDto.SelectedApprovalEmployeeDetail = new EmpDetails { Id = 0, EmployeeName = "-SELECT-" };

            StateHasChanged();

        }

        protected override async Task OnInitializedAsync()
        {
            // Each of the three requests is awaited in turn, so the lists are filled before the
            // preset ids are matched below.
            empDetails = await httpContext.GetListItems<EmpDetails>("api/EmpDetails/GetListAsync");
            leaveTypes = await httpContext.GetListItems<LeaveTypes>("api/LeaveTypes/GetListAsync");
            approvalEmpDetails = await httpContext.GetListItems<EmpDetails>("api/EmpDetails/GetListAsync");

            // An id of 0 means nothing was preset; for an edit, the id is matched to a loaded
            // object, and if no match is found FirstOrDefault leaves the selection null.
            if (leaveRequestDto.EmpDetailId > 0)
            {
                leaveRequestDto.SelectedEmployeeDetail = empDetails.FirstOrDefault(x => x.Id == leaveRequestDto.EmpDetailId);
            }

            if (leaveRequestDto.LeaveTypeId > 0)
            {
                leaveRequestDto.SelectedLeaveTypesDetail = leaveTypes.FirstOrDefault(x => x.Id == leaveRequestDto.LeaveTypeId);
            }

            if (leaveRequestDto.ApprovalEmpDetailId > 0)
            {
                leaveRequestDto.SelectedApprovalEmployeeDetail = approvalEmpDetails.FirstOrDefault(x => x.Id == leaveRequestDto.ApprovalEmpDetailId);
            }
        }

        

    }
}
