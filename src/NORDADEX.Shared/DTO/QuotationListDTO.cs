/*
 * One row of the quotation list: number, customer and contact, and the quotation and due dates,
 * both of which may be null.
 */
namespace NORDADEX.Shared.DTO
{
    public class QuotationListDTO
    {
        public long Id { get; set; }
        public string QuotationNo { get; set; }
        public DateTime? QuotationDate { get; set; }
        public string CustomerName { get; set; }
        public string ContactNumber { get; set; }
        public DateTime? DueDate { get; set; }
    }
}
