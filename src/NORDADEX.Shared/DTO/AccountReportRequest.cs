namespace NORDADEX.Shared.DTO
{
    // The customer or vendor (none: all) of the account pages, and which party a statement is for.
    public class AccountReportRequest
    {
        public long? CustomerId { get; set; }
        public long? VendorId { get; set; }
        public string ReportType { get; set; }
    }
}
