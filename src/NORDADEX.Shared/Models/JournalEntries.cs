/*
 * Holds a voucher's type, code, date, amount, in/out text and payer, tied to a customer and a site
 * and optionally to an invoice.
 */
namespace NORDADEX.Shared.Models
{
    // A stored advance or discount voucher with its customer, site and invoice.
    public class JournalEntries
    {
        public long Id { get; set; }
        public string Type { get; set; }
        public string Code { get; set; }
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
        public string InOut { get; set; }
        public string PayerName { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public long CustomerId { get; set; }
        public long SiteLocationId { get; set; }
        /// <summary>
        /// Nullable, so a voucher need not be linked to an invoice; CustomerId and SiteLocationId
        /// are plain longs and always hold a value.
        /// </summary>
        public long? CenteringInvoiceDetailId { get; set; }
        public CustomerDetail CustomerDetail { get; set; }
        public SiteLocations SiteLocations { get; set; }
        public CenteringInvoiceDetails CenteringInvoiceDetails { get; set; }
    }
}
