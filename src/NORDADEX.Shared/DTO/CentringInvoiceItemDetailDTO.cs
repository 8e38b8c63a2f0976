namespace NORDADEX.Shared.DTO
{
    // One billed line of an invoice: a quantity taken on one day and returned (or still out) on another.
    public class CentringInvoiceItemDetailDTO
    {
        public string MaterialName { get; set; }
        public DateTime SupplyDate { get; set; }
        public string SupplyCode { get; set; }
        public decimal SQty { get; set; }
        public DateTime SupplyReturnDate { get; set; }
        public string SupplyReturnCode { get; set; }
        public decimal IQty { get; set; }
        public decimal Qty { get; set; }
        public int TotalDays { get; set; }
        public decimal PerDayRate { get; set; }
        public decimal TaxableAmount { get; set; }
        public decimal GST { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal Total { get; set; }
    }
}
