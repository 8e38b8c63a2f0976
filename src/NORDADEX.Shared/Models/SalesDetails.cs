namespace NORDADEX.Shared.Models
{
    public class SalesDetails
    {
        public long Id { get; set; }
    }
}
