/*
 * A category with a wages type and three flags for punch times, present hours and OT hours. Name
 * and WagesType are both required, and new records start active.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.DTO
{
    public class CategoryMasterDto
    {
        public long Id { get; set; }
        [Required]
        public string Name { get; set; }
        [Required]
        public string WagesType { get; set; }
        public bool IntimeOutTimePunch { get; set; }
        public bool PresentHour { get; set; }
        public bool OTHour { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
