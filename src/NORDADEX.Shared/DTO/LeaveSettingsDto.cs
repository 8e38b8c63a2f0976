/*
 * One leave rule for a leave type, category and level: the number of leaves and the leaves per
 * month that apply between StartDate and EndDate. Validation checks the selected leave type
 * object, not LeaveTypeId, so the object must be set or the form fails with "Select a leave type".
 */
using System.ComponentModel.DataAnnotations;
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class LeaveSettingsDto
    {
        public long Id { get; set; }
        public long LeaveTypeId { get; set; }
        [Required(ErrorMessage = "Select a leave type")]
        public LeaveTypes SelectedLeaveDetail { get; set; }
        public long CategoryId { get; set; }
        public CategoryMaster SelectedCategoryDetail { get; set; }
        public long LevelId { get; set; }
        public LevelMaster SelectedLevelDetail { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int? Month { get; set; }
        public decimal? NoOfLeaves { get; set; }
        public decimal? PerMonthOfLeaves { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
