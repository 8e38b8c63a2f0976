/*
 * One customer advance for a customer site. It requires a Code and a positive Amount, InOut starts
 * as "In", and the active and deleted flags are kept separately.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.DTO
{
    public class CustomerAdvanceDto
    {
        public long id { get; set; }
        public string Type { get; set; }
        public DateTime AdvanceDate { get; set; }
        public long CustomerId { get; set; }
        public long CustomerSiteId { get; set; }
        public long CenteringInvoiceDetailId { get; set; }
        /// <summary>
        /// Rejects zero and negative amounts. The upper bound is the largest decimal. An Amount of
        /// 0 fails with "Amount is required", while 0.01 passes.
        /// </summary>
        [Range(typeof(decimal), "0.01", "79228162514264337593543950335", ErrorMessage = "Amount is required")]
        public decimal Amount { get; set; }
        [Required]
        public string Code { get; set; }
        public string InOut { get; set; } = "In";
        public string PayerName { get; set; }
        public string Description { get; set; }
        public bool IsMonthlyBill { get; set; }
        public bool IsActive { get; set; } = true;
        public bool IsDeleted { get; set; }
    }
}
