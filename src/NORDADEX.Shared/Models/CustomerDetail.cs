/*
 * A customer's name, contact, GST number and address; the invoice, stock entry, journal entry and
 * vendor models all reference it.
 */
namespace NORDADEX.Shared.Models
{
    public class CustomerDetail
    {
        public long Id { get; set; }
        public string CustomerName { get; set; }
        public string ContactNumber { get; set; }
        public string ContactPerson { get; set; }
        public string Gst { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string State { get; set; }
    }
}
