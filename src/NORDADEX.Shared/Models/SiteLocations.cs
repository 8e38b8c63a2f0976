namespace NORDADEX.Shared.Models
{
    public class SiteLocations
    {
        public long Id { get; set; }
        public long CustomerId { get; set; }
        public string SiteName { get; set; }
        public string Info1 { get; set; }
        public string Info2 { get; set; }
        public string Info3 { get; set; }
        public bool IsActive { get; set; }
        public bool IsAllBranch { get; set; }
    }
}
