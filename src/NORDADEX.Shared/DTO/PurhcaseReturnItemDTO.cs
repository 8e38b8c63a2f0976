/*
 * A DocumentItemDTO line tied to its purchase return by PurchaseReturnDetailId.
 */
namespace NORDADEX.Shared.DTO
{
    public class PurhcaseReturnItemDTO : DocumentItemDTO
    {
        public long PurchaseReturnDetailId { get; set; }
    }
}
