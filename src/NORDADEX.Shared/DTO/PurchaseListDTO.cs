using NORDADEX.Shared.Enum;

namespace NORDADEX.Shared.DTO
{
    public class PurchaseListDTO
    {
        public long Id { get; set; }
        public string InvoiceNo { get; set; }
        public DateTime? SalesDate { get; set; }
        public string VendorName { get; set; }
        public string ContactNumber { get; set; }
        public DateTime? DueDate { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal AmountPaid { get; set; }
        public decimal AmountPayable { get; set; }
        public PaymentStatusEnum PaymentStatus { get; set; }
        public bool IsInvoice { get; set; }
    }
}
