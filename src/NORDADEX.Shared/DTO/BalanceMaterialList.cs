namespace NORDADEX.Shared.DTO
{
    // A material's quantity still out (or in stock), by out-source.
    public class BalanceMaterialList
    {
        public long MaterialId { get; set; }
        public string MaterialName { get; set; }
        public decimal Qty { get; set; }
        public decimal PerDayRate { get; set; }
        public long? OutSourceId { get; set; }
        public string OutSourceCompanyName { get; set; }
    }
}
