namespace NORDADEX.Shared.DTO
{
    // A customer's site whose monthly outwards have no monthly bill yet, and the month to bill.
    public class PendingDateRangeDTO
    {
        public long? CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string ContactNumber { get; set; }
        public long? SiteLocationId { get; set; }
        public string SiteName { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int PreviousCount { get; set; }
        public bool? IsFixedCalculation { get; set; }
        public int OutwardCount { get; set; }
        public int InwardCount { get; set; }
    }
}
