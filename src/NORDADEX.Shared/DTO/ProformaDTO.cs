using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class ProformaDTO
    {
        public long Id { get; set; }
        public string DCode { get; set; }
        public long? CustomerId { get; set; }
        public CustomerDetail CustomerDetail { get; set; }
        public DateTime? ProformaDate { get; set; }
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
        public List<ProformaItemDTO> ProformaItemDTOs { get; set; } = new();
    }
}
