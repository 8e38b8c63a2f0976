/*
 * A vendor's contact, company, GST and address details with opening balance, debit, credit and
 * balance amounts, an optional linked customer, TDS and TCS percentages, and state flags.
 */
namespace NORDADEX.Shared.Models
{
    public class Vendor
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public string EmailId { get; set; }
        public string Company { get; set; }
        public string GSTIN { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string PinCode { get; set; }
        public string SelectState { get; set; }
        public string City { get; set; }
        public decimal OpeningBalance { get; set; }
        public decimal DebitAmt { get; set; }
        public decimal CreditAmt { get; set; }
        public decimal Balance { get; set; }
        /// <summary>
        /// Nullable, so a vendor need not be linked to a customer; the CustomerDetail reference
        /// sits beside it.
        /// </summary>
        public long? CustomerId { get; set; }
        public CustomerDetail CustomerDetail { get; set; }
        public decimal TDSPercentage { get; set; }
        public decimal TCSPercentage { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
