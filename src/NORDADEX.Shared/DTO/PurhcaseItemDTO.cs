namespace NORDADEX.Shared.DTO
{
    public class PurhcaseItemDTO
    {
        public long Id { get; set; }
        public long TaxId { get; set; }
        public long ItemId { get; set; }
        public long PurchaseDetailId { get; set; }
        public string ItemName { get; set; }
        public decimal Quantity { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountWithTax { get; set; }
        public decimal DiscountTotalAmount { get; set; }
        public decimal Total { get; set; }
        public decimal NetAmount { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal BaseAmount { get; set; }
        public bool IsInclude { get; set; }
        public decimal GST { get; set; }
    }
}
