namespace NORDADEX.Shared.Models
{
    public class Taxs
    {
        public long Id { get; set; }
        public string TaxName { get; set; }
        public decimal GST { get; set; }
    }
}
