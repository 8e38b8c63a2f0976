/*
 * A DocumentItemDTO line tied to its sale by SalesDetailId.
 */
namespace NORDADEX.Shared.DTO
{
    public class SalesItemDTO : DocumentItemDTO
    {
        public long SalesDetailId { get; set; }
    }
}
