namespace NORDADEX.Shared.DTO
{
    // A vendor's account: what is owed to the vendor.
    public class VendorWiseDTO
    {
        public string VendorName { get; set; }
        public string ContactNumber { get; set; }
        public string ContactPerson { get; set; }
        public string GST { get; set; }
        public decimal NetAmount { get; set; }
    }
}
