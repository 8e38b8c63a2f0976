/*
 * One row of the proforma list: number, customer and contact, and the proforma and due dates, both
 * of which may be null.
 */
namespace NORDADEX.Shared.DTO
{
    public class ProformaListDTO
    {
        public long Id { get; set; }
        public string ProformaNo { get; set; }
        public DateTime? ProformaDate { get; set; }
        public string CustomerName { get; set; }
        public string ContactNumber { get; set; }
        public DateTime? DueDate { get; set; }
    }
}
