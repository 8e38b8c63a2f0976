/*
 * A batch code record. BatchCode is required, and new records start active.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.DTO
{
    public class BatchMasterDto
    {
        public long Id { get; set; }
        [Required]
        public string BatchCode { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
