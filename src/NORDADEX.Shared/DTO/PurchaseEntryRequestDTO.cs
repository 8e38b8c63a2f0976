using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    // A request to take materials into a godown (IsGodown) or from a supplier (IsRental), and who approved it.
    public class PurchaseEntryRequestDTO
    {
        public long Id { get; set; }
        public DateTime PurchaseDate { get; set; }
        public long OutSourceDetailsId { get; set; }
        public OutSourceDetails SelectedOutSourceDetail { get; set; }
        public string OutSourceCompanyName { get; set; }
        public long VendorId { get; set; }
        public Vendor SelectedVendorDetail { get; set; }
        public string Notes { get; set; }
        public bool IsGodown { get; set; }
        public bool IsRental { get; set; }
        public bool IsActive { get; set; } = true;
        public UserDetails ApproverDetails { get; set; }
        public DateTime? ApprovedDate { get; set; }
        public List<PurchaseEntryItemDetailsDTO> Items { get; set; } = new();
    }
}
