/*
 * One holiday on a date, optionally tied to a leave type. The name must be non-empty to validate,
 * and new holidays start active.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.DTO
{
    public class HolidayMasterDto
    {
        public long Id { get; set; }
        public DateTime Date { get; set; }
        [Required]
        public string Holiday { get; set; }
        public long? LeaveTypeId { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
