/*
 * Holds an invoice's customer, site and date range, its charge, tax, advance and discount totals,
 * the closing balance, a status code and its timestamps.
 */
namespace NORDADEX.Shared.Models
{
    // An invoice (a day bill of an outward, or a monthly bill of a customer's site) as the invoice lists show it.
    public class CenteringInvoiceDetails
    {
        public long Id { get; set; }
        public string DraftCode { get; set; }
        /// <summary>
        /// These are the customer and site keys; the CustomerDetail and SiteLocations references
        /// sit beside them.
        /// </summary>
        public long CustomerId { get; set; }
        public long SiteLocationId { get; set; }
        public CustomerDetail CustomerDetail { get; set; }
        public SiteLocations SiteLocations { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        /// <summary>
        /// Nullable, so the calculation mode can be left unset as well as set to true or false.
        /// </summary>
        public bool? IsFixedCalculation { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TotalFreightCharges { get; set; }
        public decimal TotalLoadingCharges { get; set; }
        public decimal TotalUnloadingCharges { get; set; }
        public decimal TotalRepairingCharges { get; set; }
        public decimal TotalCleaningCharges { get; set; }
        public decimal TotalSecurityDeposit { get; set; }
        public decimal TotalAdditionalChargeValue1 { get; set; }
        public decimal TotalAdditionalChargeValue2 { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal TotalAdvance { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal ClosingBalance { get; set; }
        // 1 pending, 2 paid.
        public int Status { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// Nullable, unlike CreatedAt, so a record can carry no update time.
        /// </summary>
        public DateTime? UpdatedAt { get; set; }
    }
}
