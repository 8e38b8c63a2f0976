using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.DTO
{
    public class LicenseMasterDto
    {
        public long Id { get; set; }
        [Required]
        public string EncryptA { get; set; }
        public DateTime? EncryptB { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
