/*
 * A DocumentItemDTO line tied to its purchase by PurchaseDetailId.
 */
namespace NORDADEX.Shared.DTO
{
    public class PurhcaseItemDTO : DocumentItemDTO
    {
        public long PurchaseDetailId { get; set; }
    }
}
