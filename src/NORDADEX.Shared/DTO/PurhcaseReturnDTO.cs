using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    // A purchase return as its pages edit it; with PurchaseReturnDetailId and AmountPayable, a payment towards one.
    public class PurhcaseReturnDTO : PaidDocumentDTO
    {
        public long? VendorId { get; set; }
        public Vendor Vendor { get; set; }
        public long PurchaseReturnDetailId { get; set; }
        public List<PurhcaseReturnItemDTO> PurhcaseReturnItemDTOs { get; set; } = new();
    }
}
