namespace NORDADEX.Shared.DTO
{
    // One line of a credit-note customer's statement: an invoice, or a voucher (JournalEntryId) whose amount may be edited.
    public class CreditNoteDTO
    {
        public long CustomerId { get; set; }
        public DateTime DateTime { get; set; }
        public string Description { get; set; }
        public decimal DebitAmount { get; set; }
        public decimal CreditAmount { get; set; }
        public decimal Balance { get; set; }
        public long OutwardId { get; set; }
        public long CenteringInvoiceId { get; set; }
        public long JournalEntryId { get; set; }
        public bool AllowDebitAmountReadonly { get; set; }
        public bool AllowCreditAmountReadonly { get; set; }
    }
}
