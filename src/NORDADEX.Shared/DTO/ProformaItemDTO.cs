/*
 * A DocumentItemDTO line tied to its proforma by ProformaDetailId.
 */
namespace NORDADEX.Shared.DTO
{
    public class ProformaItemDTO : DocumentItemDTO
    {
        public long ProformaDetailId { get; set; }
    }
}
