namespace NORDADEX.Shared.DTO
{
    // One line of a vendor's ledger: a purchase, a purchase return or a payment, with the running balance.
    public class VendorLedgerDTO
    {
        public DateTime InvoiceDate { get; set; }
        public string InvoiceNo { get; set; }
        public string Type { get; set; }
        public decimal DebitAmount { get; set; }
        public decimal CreditAmount { get; set; }
        public decimal Balance { get; set; }
    }
}
