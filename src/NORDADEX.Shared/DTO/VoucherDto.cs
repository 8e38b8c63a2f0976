/*
 * Carries one voucher's fields. The discount dialog fills the link ids, date, amount and fixed
 * Dr/CDC/Discount values from an invoice detail, then returns it after the user edits.
 */
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class VoucherDTO
    {
        public DateTime VoucherDate { get; set; }
        public long CenteringInvoiceDetailId { get; set; }
        public long CustomerId { get; set; }
        public long SiteLocationId { get; set; }
        public string Type { get; set; } = "";
        public string DrCr { get; set; } = null!;
        public string Code { get; set; } = null!;
        public string Narration { get; set; } = null!;
        public decimal Amount { get; set; }
        public bool IsMonthlyBill { get; set; }
        public long Id { get; set; }
    }
}
