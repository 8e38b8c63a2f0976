/*
 * A branch linked to its company both by CompanyId and by the selected drop-down entry. BranchName
 * is required, and new records start active.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.DTO
{
    public class BranchDetailsDto
    {
        public long id { get; set; }
        public long CompanyId { get; set; }
        [Required]
        public string BranchName { get; set; }
        public bool IsActive { get; set; } = true;
        public DropDownDTO SelectedCompanyDetails { get; set; }
    }
}
