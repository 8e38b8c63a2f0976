/*
 * A DocumentItemDTO line tied to its quotation by QuotationDetailId.
 */
namespace NORDADEX.Shared.DTO
{
    public class QuotationItemDTO : DocumentItemDTO
    {
        public long QuotationDetailId { get; set; }
    }
}
