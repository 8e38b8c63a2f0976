namespace NORDADEX.Shared.DTO
{
    public class OutwardIndexDTO
    {
        public long CustomerId { get; set; }
        public long SiteLocationId { get; set; }
        public long CenteringInvoiceId { get; set; }
        public bool IsMonthlyBill { get; set; }
        public DateTime FromDate { get; set; }
    }
}
