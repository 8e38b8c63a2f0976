/*
 * A role within a branch. The name is required to validate, and the role has an admin flag.
 * IsActive starts true and IsDeleted starts false.
 */
using System.ComponentModel.DataAnnotations;
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class RolesDto
    {
        public long Id { get; set; }
        [Required]
        public string RoleName { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsActive { get; set; } = true;
        public bool IsDeleted { get; set; }
        public long BranchId { get; set; }
        public BranchDetails SelectedBranchDetails { get; set; }
    }
}
