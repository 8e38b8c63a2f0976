namespace NORDADEX.Shared.DTO
{
    public class ReportDTO
    {
        public long CustomerId { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public ReportDD ReportDD { get; set; }
    }
}
