/*
 * A leave type name, required to validate. New leave types start active.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.DTO
{
    public class LeaveTypesDto
    {
        public long Id { get; set; }
        [Required]
        public string LeaveType { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
