/*
 * A named tax with GST, SGST, CGST and IGST decimal values; validation requires only the name, and
 * new entries start active.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.DTO
{
    public class TaxsDto
    {
        public long Id { get; set; }
        [Required]
        public string TaxName { get; set; }
        public decimal GST { get; set; }
        public decimal SGST { get; set; }
        public decimal CGST { get; set; }
        public decimal IGST { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
