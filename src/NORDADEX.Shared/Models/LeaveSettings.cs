/*
 * A leave rule for a leave type, category and level over a start-to-end period, with an optional
 * month, an optional total number of leaves and an optional per-month number.
 */
namespace NORDADEX.Shared.Models
{
    public class LeaveSettings
    {
        public long Id { get; set; }
        public long LeaveTypeId { get; set; }
        public long CategoryId { get; set; }
        public long LevelId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int? Month { get; set; }
        public decimal? NoOfLeaves { get; set; }
        public decimal? PerMonthOfLeaves { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
