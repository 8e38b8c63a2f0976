namespace NORDADEX.Shared.DTO
{
    // A report the report pages offer, and which of its filters they show.
    public class ReportDD
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public string ReportName { get; set; }
        public string ReportPath { get; set; }
        public bool MaterialVisible { get; set; }
        public bool FromDateToDateVisible { get; set; }
        public bool CustomerSiteVisible { get; set; }
    }
}
