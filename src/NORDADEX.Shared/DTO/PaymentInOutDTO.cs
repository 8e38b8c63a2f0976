/*
 * One payment in or out as its form edits it. PayINOUT holds the direction and is required to
 * validate. The party is a customer or a vendor, each given as an id and an object. It also has
 * the amount, date, mode, draft code and notes. PaymentMethodDTO starts as a new object, so its
 * fields can be set without a null check.
 */
using System.ComponentModel.DataAnnotations;
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class PaymentInOutDTO
    {
        public long PaymentsId { get; set; }
        [Required]
        public string PayINOUT { get; set; }
        public bool IsExpensesBill { get; set; }
        public string CustomerOrVendor { get; set; }
        public bool CustomerOrVendorDisable { get; set; }
        public bool CustomerDisable { get; set; }
        public long? CustomerId { get; set; }
        public CustomerDetail CustomerDetail { get; set; }
        public long? VendorId { get; set; }
        public Vendor Vendor { get; set; }
        public decimal Amount { get; set; }
        public DateTime? PaymentDate { get; set; }
        public string PaymentMode { get; set; }
        public PaymentMethodDTO PaymentMethodDTO { get; set; } = new();
        public string DraftCode { get; set; }
        public string Notes { get; set; }
        public string DisplayNote { get; set; }
    }
}
