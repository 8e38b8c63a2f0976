/*
 * A unit entry whose name is required; new entries start active.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.DTO
{
    public class UnitsDto
    {
        public long Id { get; set; }
        [Required]
        public string UnitName { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
