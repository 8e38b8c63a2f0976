/*
 * A proforma for a customer, on top of the DocumentDTO fields. Its item lines are in a list that
 * starts empty.
 */
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class ProformaDTO : DocumentDTO
    {
        public long? CustomerId { get; set; }
        public CustomerDetail CustomerDetail { get; set; }
        public DateTime? ProformaDate { get; set; }
        public List<ProformaItemDTO> ProformaItemDTOs { get; set; } = new();
    }
}
