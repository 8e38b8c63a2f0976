namespace NORDADEX.Shared.Models
{
    public class SalesReturnDetails
    {
        public long Id { get; set; }
    }
}
