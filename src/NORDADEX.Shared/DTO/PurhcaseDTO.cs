using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    // A purchase bill as the purchase pages edit it; with PurchaseDetailId and AmountPayable, a payment towards one.
    public class PurhcaseDTO
    {
        public long Id { get; set; }
        public string DCode { get; set; }
        public long? VendorId { get; set; }
        public Vendor Vendor { get; set; }
        public DateTime? InvoiceDate { get; set; }
        public DateTime? DueDate { get; set; }
        public string Reference { get; set; }
        public Notes Notes { get; set; }
        public TermsAndConditions TermsAndConditions { get; set; }
        public Signatures Signatures { get; set; }
        public bool IsRoundOff { get; set; }
        public bool IsDraft { get; set; }
        public bool IsInvoice { get; set; }
        public bool IsPrint { get; set; }
        public decimal TaxableAmount { get; set; }
        public decimal TotalTax { get; set; }
        public decimal RoudOffAmount { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TotalDiscount { get; set; }
        public bool IsFullPaid { get; set; }
        public string PaymentMode { get; set; }
        public BankDetails BankAccounts { get; set; } = new();
        public decimal PaymentAmount { get; set; }
        public string PaymentDescription { get; set; }
        public decimal AmountPayable { get; set; }
        public PaymentMethodDTO PaymentMethodDTO { get; set; } = new();
        public string PaymentNotes { get; set; }
        public long PurchaseDetailId { get; set; }
        public List<PurhcaseItemDTO> PurhcaseItemDTOs { get; set; } = new();
    }
}
