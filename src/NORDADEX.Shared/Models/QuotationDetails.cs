namespace NORDADEX.Shared.Models
{
    public class QuotationDetails
    {
        public long Id { get; set; }
    }
}
