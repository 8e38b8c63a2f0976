/*
 * A signature entry whose text is required; new entries start active.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.DTO
{
    public class SignaturesDto
    {
        public long Id { get; set; }
        [Required]
        public string Signature { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
