/*
 * Abstract bases that concrete document types extend: a header, a paid header that adds payment
 * fields, an item line and a list row. None of these classes computes anything. Taxable amount,
 * tax, round-off, totals and discounts hold whatever the code that fills them sets.
 * PaidDocumentDTO creates BankAccounts and PaymentMethodDTO up front so forms can bind to them
 * without null checks.
 */
using NORDADEX.Shared.Enum;
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    // What a sale, sales return, purchase, purchase return, quotation and proforma have in common.
    public abstract class DocumentDTO
    {
        public long Id { get; set; }
        public string DCode { get; set; }
        public DateTime? DueDate { get; set; }
        public string Reference { get; set; }
        public Notes Notes { get; set; }
        public TermsAndConditions TermsAndConditions { get; set; }
        public Signatures Signatures { get; set; }
        public bool IsRoundOff { get; set; }
        /// <summary>
        /// IsDraft, IsInvoice and IsPrint are independent flags, and this class does not stop them
        /// being combined.
        /// </summary>
        public bool IsDraft { get; set; }
        public bool IsInvoice { get; set; }
        public bool IsPrint { get; set; }
        public decimal TaxableAmount { get; set; }
        public decimal TotalTax { get; set; }
        /// <summary>
        /// JSON binds by property name, so renaming this property changes the name on the wire for
        /// every document type.
        /// </summary>
        public decimal RoudOffAmount { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TotalDiscount { get; set; }
    }

    // A sale, sales return, purchase or purchase return: a document that is billed and paid.
    public abstract class PaidDocumentDTO : DocumentDTO
    {
        public DateTime? InvoiceDate { get; set; }
        public bool IsFullPaid { get; set; }
        public string PaymentMode { get; set; }
        public BankDetails BankAccounts { get; set; } = new();
        public decimal PaymentAmount { get; set; }
        public string PaymentDescription { get; set; }
        /// <summary>
        /// PaymentAmount and AmountPayable are separate values, and this class does not derive one
        /// from the other.
        /// </summary>
        public decimal AmountPayable { get; set; }
        public PaymentMethodDTO PaymentMethodDTO { get; set; } = new();
        public string PaymentNotes { get; set; }
    }

    // One item line of such a document.
    public abstract class DocumentItemDTO
    {
        public long Id { get; set; }
        public long TaxId { get; set; }
        public long ItemId { get; set; }
        public string ItemName { get; set; }
        public decimal Quantity { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountWithTax { get; set; }
        public decimal DiscountTotalAmount { get; set; }
        public decimal Total { get; set; }
        public decimal NetAmount { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal BaseAmount { get; set; }
        public bool IsInclude { get; set; }
        public decimal GST { get; set; }
    }

    // One row of such a document's list.
    public abstract class DocumentListDTO
    {
        public long Id { get; set; }
        public string InvoiceNo { get; set; }
        public DateTime? SalesDate { get; set; }
        public string ContactNumber { get; set; }
        public DateTime? DueDate { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal AmountPaid { get; set; }
        public decimal AmountPayable { get; set; }
        /// <summary>
        /// The row's payment status, held as an enum.
        /// </summary>
        public PaymentStatusEnum PaymentStatus { get; set; }
        public bool IsInvoice { get; set; }
    }
}
