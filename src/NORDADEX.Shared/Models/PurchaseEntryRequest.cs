namespace NORDADEX.Shared.Models
{
    public class PurchaseEntryRequest
    {
        public long Id { get; set; }
    }
}
