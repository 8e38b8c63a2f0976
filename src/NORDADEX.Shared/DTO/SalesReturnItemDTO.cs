/*
 * A DocumentItemDTO line tied to its sales return by SalesReturnDetailId.
 */
namespace NORDADEX.Shared.DTO
{
    public class SalesReturnItemDTO : DocumentItemDTO
    {
        public long SalesReturnDetailId { get; set; }
    }
}
