namespace NORDADEX.Shared.Models
{
    public class CustomerDetail
    {
        public long Id { get; set; }
        public string CustomerName { get; set; }
    }
}
