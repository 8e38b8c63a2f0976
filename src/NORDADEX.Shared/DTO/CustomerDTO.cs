namespace NORDADEX.Shared.DTO
{
    // A customer as the customer list shows it.
    public class CustomerDTO
    {
        public long Id { get; set; }
        public string CustomerName { get; set; }
        public string ContactNumber { get; set; }
        public string CustomerPhotoUrl { get; set; }
        public bool IsActive { get; set; }
        public bool IsAllBranch { get; set; }
    }
}
