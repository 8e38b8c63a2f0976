/*
 * One leave application: the employee and the leave type, each as an id and as the selected
 * object, the applied date, the leave period, a file path, remarks, and the approver with the
 * approval date. Duration must lie between 0.5 and 365 to validate, so half a day is the smallest
 * request.
 */
using System.ComponentModel.DataAnnotations;
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class LeaveRequestDto
    {
        public long Id { get; set; }
        public long EmpDetailId { get; set; }
        public EmpDetails SelectedEmployeeDetail { get; set; }
        public long LeaveTypeId { get; set; }
        public LeaveTypes SelectedLeaveTypesDetail { get; set; }
        public DateTime AppliedDate { get; set; }
        public DateTime LeaveFrom { get; set; }
        public DateTime LeaveTo { get; set; }
        [Range(0.5, 365)]
        public decimal Duration { get; set; }
        public string FilePath { get; set; }
        public string Remarks { get; set; }
        public long ApprovalEmpDetailId { get; set; }
        public EmpDetails SelectedApprovalEmployeeDetail { get; set; }
        public DateTime ApprovalDate { get; set; }
        public long? LeaveStatusId { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
