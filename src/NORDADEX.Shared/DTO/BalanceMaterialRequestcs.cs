namespace NORDADEX.Shared.DTO
{
    public class BalanceMaterialRequestcs
    {
        public long CustomerId { get; set; }
        public long SiteLocationId { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public bool BalanceMaterial { get; set; }
        public long OutwardId { get; set; }
        public long MaterialId { get; set; }
    }
}
