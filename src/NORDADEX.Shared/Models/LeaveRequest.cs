/*
 * An employee's leave application: leave type, applied date, period and duration, an attached file
 * path, remarks and approval details.
 */
namespace NORDADEX.Shared.Models
{
    public class LeaveRequest
    {
        public long Id { get; set; }
        public long EmpDetailId { get; set; }
        public EmpDetails EmpDetails { get; set; }
        public long LeaveTypeId { get; set; }
        public DateTime AppliedDate { get; set; }
        public DateTime LeaveFrom { get; set; }
        public DateTime LeaveTo { get; set; }
        public decimal Duration { get; set; }
        public string FilePath { get; set; }
        public string Remarks { get; set; }
        public long ApprovalEmpDetailId { get; set; }
        public DateTime ApprovalDate { get; set; }
        /// <summary>
        /// Only the status key is nullable; the approver key and the approval date are plain
        /// values, so they read as 0 and DateTime.MinValue when unset.
        /// </summary>
        public long? LeaveStatusId { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
