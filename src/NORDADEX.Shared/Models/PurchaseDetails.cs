namespace NORDADEX.Shared.Models
{
    public class PurchaseDetails
    {
        public long Id { get; set; }
    }
}
