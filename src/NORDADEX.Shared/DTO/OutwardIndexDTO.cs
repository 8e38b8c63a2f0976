/*
 * One row of the outward list: customer, site, draft code, dates, bill-range and note text, and
 * the tax, signature and delivery flags, with TotalAmount, TotalAdvance and ClosingBalance. It
 * also holds the ids of the linked centering invoice and outward, the supply-return code, a count
 * of inwards and an Inward amount that is null when unset. OutwardIndexResponse returns a list of
 * these rows.
 */
namespace NORDADEX.Shared.DTO
{
    public class OutwardIndexDTO
    {
        public long CustomerId { get; set; }
        public long SiteLocationId { get; set; }
        public long CenteringInvoiceId { get; set; }
        public bool IsMonthlyBill { get; set; }
        public DateTime FromDate { get; set; }
        public long OutwardId { get; set; }
        public string DraftCode { get; set; }
        public string CustomerName { get; set; }
        public string ContactNumber { get; set; }
        public string SiteName { get; set; }
        public string TypeOfMaterial { get; set; }
        public DateTime DueDate { get; set; }
        public string DisplayBillRange { get; set; }
        public string DisplayNote { get; set; }
        public bool IsTaxBill { get; set; }
        public bool IsSignature { get; set; }
        public bool Delivery { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TotalAdvance { get; set; }
        public decimal ClosingBalance { get; set; }
        public string SupplyReturnCode { get; set; }
        public decimal? Inward { get; set; }
        public int InwardCount { get; set; }
    }
}
