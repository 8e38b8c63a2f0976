/*
 * Form model for a user: validation requires Email and Password, requires ConfirmPassword to equal
 * Password, and rejects a RoleId below 1.
 */
using System.ComponentModel.DataAnnotations;
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class UserDetailsDto
    {
        public long Id { get; set; }
        public string Name { get; set; }
        [Required]
        public string Email { get; set; }
        [Required]
        public string Password { get; set; }
        [Compare(nameof(Password))]
        public string ConfirmPassword { get; set; }
        public string OldPassword { get; set; }
        /// <summary>
        /// The range starts at 1, so the default RoleId of 0 fails with the message shown.
        /// </summary>
        [Range(1, long.MaxValue, ErrorMessage = "Select a role")]
        public long RoleId { get; set; }
        public bool IsActive { get; set; } = true;
        public bool IsDeleted { get; set; }
        public long CompanyId { get; set; }
        public long BranchId { get; set; }
        public DropDownDTO SelectedCompanyDetails { get; set; }
        public BranchDetails SelectedBranchDetails { get; set; }
        public Roles SelectedRolesDetail { get; set; }
    }
}
