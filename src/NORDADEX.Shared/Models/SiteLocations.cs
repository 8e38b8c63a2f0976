namespace NORDADEX.Shared.Models
{
    public class SiteLocations
    {
        public long Id { get; set; }
        public long CustomerId { get; set; }
        public string SiteName { get; set; }
    }
}
