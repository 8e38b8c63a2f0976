/*
 * A sale to a customer, on top of PaidDocumentDTO, with its SalesDetailId. Its item lines are in a
 * list that starts empty.
 */
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class SalesDTO : PaidDocumentDTO
    {
        public long? CustomerId { get; set; }
        public CustomerDetail CustomerDetail { get; set; }
        public long SalesDetailId { get; set; }
        public List<SalesItemDTO> SalesItemDTOs { get; set; } = new();
    }
}
