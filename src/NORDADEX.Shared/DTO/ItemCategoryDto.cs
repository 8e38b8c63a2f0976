/*
 * A named item category with an optional description. The name is required, and new categories
 * start active.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.DTO
{
    public class ItemCategoryDto
    {
        public long Id { get; set; }
        [Required]
        public string CategoryName { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
