/*
 * One row of the inward list: the entry's draft code and date, the monthly-bill flag, the
 * customer, contact and site as display text, and the closing balance.
 */
namespace NORDADEX.Shared.DTO
{
    public class InwardDTO
    {
        public long Id { get; set; }
        public string DraftCode { get; set; }
        public DateTime Date { get; set; }
        public bool IsMonthlyBill { get; set; }
        public string CustomerName { get; set; }
        public string ContactNumber { get; set; }
        public string SiteName { get; set; }
        public decimal ClosingBalance { get; set; }
    }
}
