using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    // A purchase bill as the purchase pages edit it; with PurchaseDetailId and AmountPayable, a payment towards one.
    public class PurhcaseDTO : PaidDocumentDTO
    {
        public long? VendorId { get; set; }
        public Vendor Vendor { get; set; }
        public long PurchaseDetailId { get; set; }
        public List<PurhcaseItemDTO> PurhcaseItemDTOs { get; set; } = new();
    }
}
