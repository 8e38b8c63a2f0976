namespace NORDADEX.Shared.Models
{
    public class PurchaseReturnDetails
    {
        public long Id { get; set; }
    }
}
