namespace NORDADEX.Shared.DTO
{
    // A customer's account: what the customer owes.
    public class CustomerWiseDTO
    {
        public string CustomerName { get; set; }
        public string ContactNumber { get; set; }
        public string ContactPerson { get; set; }
        public string GST { get; set; }
        public decimal NetAmount { get; set; }
    }
}
