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
        public bool MultiCustomerSiteVisible { get; set; }
        public bool DayOrMonthVisible { get; set; }
        // Dates filter on when a record was stored (the global setting) rather than on its own date.
        public bool FilterIncludeAuditFieldFilter { get; set; }

        // One list, so the option chosen is one of the options shown.
        private static readonly List<ReportDD> Reports = new()
        {
            new() { Text = "Outward", Value = "Outward", ReportName = "Outward Report", FromDateToDateVisible = true, CustomerSiteVisible = true, MaterialVisible = true },
            new() { Text = "Inward", Value = "Inward", ReportName = "Inward Report", FromDateToDateVisible = true, CustomerSiteVisible = true, MaterialVisible = true },
            new() { Text = "Customer Stock", Value = "CustomerStock", ReportName = "Customer Stock", MultiCustomerSiteVisible = true, MaterialVisible = true },
            new() { Text = "Invoice", Value = "Invoice", ReportName = "Invoice Report", FromDateToDateVisible = true, DayOrMonthVisible = true },
            new() { Text = "Payment", Value = "Payment", ReportName = "Payment Report", FromDateToDateVisible = true },
            new() { Text = "Sales", Value = "Sales", ReportName = "Sales Report", FromDateToDateVisible = true }
        };

        public List<ReportDD> GetReportDD() => Reports;
    }
}
