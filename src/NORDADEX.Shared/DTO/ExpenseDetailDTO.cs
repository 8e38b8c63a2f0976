/*
 * Carries one expense as its form edits it: category, total, date, an optional customer or vendor,
 * notes, and the payment side with the amounts paid and payable. PaymentMethodDTO and
 * PaymentsInOutDTOs start as new objects, so callers can fill them without a null check. The
 * nullable ids and date let category, customer and date stay unset.
 */
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class ExpenseDetailDTO
    {
        public long ExpenseDetailId { get; set; }
        public string DraftCode { get; set; }
        public long? CategoryId { get; set; }
        public ExpenseCategory Category { get; set; }
        public decimal TotalAmount { get; set; }
        public DateTime? ExpenseDate { get; set; }
        public long? CustomerId { get; set; }
        public CustomerDetail CustomerDetail { get; set; }
        public bool CustomerDisable { get; set; }
        public Vendor Vendor { get; set; }
        public string Notes { get; set; }
        public bool IsPaidTransaction { get; set; }
        public PaymentMethodDTO PaymentMethodDTO { get; set; } = new();
        public decimal AmountPaid { get; set; }
        public decimal AmountPayable { get; set; }
        public List<PaymentInOutDTO> PaymentsInOutDTOs { get; set; } = new();
        public string RedirectURL { get; set; }
    }
}
