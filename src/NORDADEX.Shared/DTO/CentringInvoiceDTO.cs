/*
 * One invoice's header and its item lines. The charge totals, two freely named extra charges, tax,
 * round-off, advance and discount sit beside the opening and closing balances.
 */
namespace NORDADEX.Shared.DTO
{
    // An invoice of a customer's site for a period, computed from its outwards and returns.
    public class CentringInvoiceDTO
    {
        public long Id { get; set; }
        public string DraftCode { get; set; }
        public long CustomerId { get; set; }
        public string CustomerName { get; set; }
        public long CustomerSiteId { get; set; }
        public string SiteLocationName { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public bool IsMonthlyBill { get; set; }
        public bool IsTax { get; set; }
        public decimal OpeningBalance { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TotalFreightCharges { get; set; }
        public decimal TotalLoadingCharges { get; set; }
        public decimal TotalUnloadingCharges { get; set; }
        public decimal TotalRepairingCharges { get; set; }
        public decimal TotalCleaningCharges { get; set; }
        /// <summary>
        /// Each extra charge is a name and amount pair: key 1 goes with value 1, and key 2 with
        /// value 2.
        /// </summary>
        public string AdditionalChargeKey1 { get; set; }
        public decimal AdditionalChargeValue1 { get; set; }
        public string AdditionalChargeKey2 { get; set; }
        public decimal AdditionalChargeValue2 { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal RoundOffValue { get; set; }
        public decimal TotalAdvance { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal ClosingBalance { get; set; }
        /// <summary>
        /// The line list starts empty, so code that adds lines needs no null check.
        /// </summary>
        public List<CentringInvoiceItemDetailDTO> CentringInvoiceItemDetailDTOs { get; set; } = new();
    }
}
