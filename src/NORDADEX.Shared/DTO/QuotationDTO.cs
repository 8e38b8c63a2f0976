/*
 * A quotation for a customer, on top of the DocumentDTO fields. Its item lines are in a list that
 * starts empty.
 */
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class QuotationDTO : DocumentDTO
    {
        public long? CustomerId { get; set; }
        public CustomerDetail CustomerDetail { get; set; }
        public DateTime? QuotationDate { get; set; }
        public List<QuotationItemDTO> QuotationItemDTOs { get; set; } = new();
    }
}
