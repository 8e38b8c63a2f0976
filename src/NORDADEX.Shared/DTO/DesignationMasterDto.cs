/*
 * A designation name record. Name is required, and new records start active.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.DTO
{
    public class DesignationMasterDto
    {
        public long Id { get; set; }
        [Required]
        public string Name { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
