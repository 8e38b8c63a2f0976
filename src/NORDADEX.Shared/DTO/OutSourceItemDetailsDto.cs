namespace NORDADEX.Shared.DTO
{
    // An out-source's per-day rate for one material.
    public class OutSourceItemDetailsDto
    {
        public long OutSourceDetailsId { get; set; }
        public long MaterialId { get; set; }
        public string MaterialName { get; set; }
        public decimal PerDayRate { get; set; }
    }
}
