/*
 * One row of the payment list: amount, in/out status, mode, draft code, date and the customer or
 * vendor name. For an expense it also carries the expense's draft code and its nullable date,
 * along with notes and the creation time.
 */
namespace NORDADEX.Shared.DTO
{
    public class PaymentsListDTO
    {
        public long Id { get; set; }
        public decimal Amount { get; set; }
        public string PayInOutStatus { get; set; }
        public string PaymentMode { get; set; }
        public string DraftCode { get; set; }
        public DateTime PaymentDate { get; set; }
        public string CustomerName { get; set; }
        public string VendorName { get; set; }
        public string ExDraftCode { get; set; }
        public DateTime? ExpenseDate { get; set; }
        public string Notes { get; set; }
        public DateTime? CreatedAt { get; set; }
    }
}
