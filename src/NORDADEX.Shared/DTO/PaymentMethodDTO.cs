/*
 * A payment's date, mode and description. BankDetails is created with the object, so it starts
 * non-null.
 */
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class PaymentMethodDTO
    {
        public DateTime? PaymentDate { get; set; }
        public string PaymentMode { get; set; }
        public BankDetails BankDetails { get; set; } = new();
        public string Description { get; set; }
    }
}
