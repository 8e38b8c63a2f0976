namespace NORDADEX.Shared.Models
{
    // A stock entry as listed, with its customer and site.
    public class CInOutwardDetails
    {
        public long Id { get; set; }
        public string Type { get; set; }
        public long Code { get; set; }
        public string DraftCode { get; set; }
        public DateTime Date { get; set; }
        public CustomerDetail CustomerDetail { get; set; }
        public SiteLocations SiteLocations { get; set; }
    }
}
