/*
 * A sales return to a customer, on top of PaidDocumentDTO, with its SalesReturnDetailId. Its item
 * lines are in a list that starts empty.
 */
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class SalesReturnDTO : PaidDocumentDTO
    {
        public long? CustomerId { get; set; }
        public CustomerDetail CustomerDetail { get; set; }
        public long SalesReturnDetailId { get; set; }
        public List<SalesReturnItemDTO> SalesReturnItemDTOs { get; set; } = new();
    }
}
