namespace NORDADEX.Shared.DTO
{
    // One material line of an outward, inward or stock entry; OutSourceId is empty for the company's own stock.
    public class InOutwardItemDTO
    {
        public long OutwardItemDetailId { get; set; }
        public long MaterialId { get; set; }
        public string MaterialName { get; set; }
        public decimal Qty { get; set; }
        public string Stock { get; set; }
        public decimal OriginalQty { get; set; }
        public decimal OriginalRate { get; set; }
        public decimal ManualRate { get; set; }
        public decimal Feet { get; set; }
        public bool IsEdit { get; set; }
        public bool IsDelete { get; set; }
        public bool IsExclude { get; set; }
        public long? OutSourceId { get; set; }
        public string OutSourceCompanyName { get; set; }
        public decimal OutSourceManualRate { get; set; }
        public string AdditionInformationJson { get; set; }
    }
}
