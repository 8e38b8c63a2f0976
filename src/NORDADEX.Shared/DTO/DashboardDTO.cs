/*
 * The dashboard's counts, today's totals and amounts, plus four lists: invoice alerts, two
 * customer balance lists and material balances by site. All four lists start empty, so an empty
 * dashboard serializes as empty lists, not null.
 */
namespace NORDADEX.Shared.DTO
{
    public class DashboardDTO
    {
        public int CustomerCount { get; set; }
        public int VendorCount { get; set; }
        public int SalesCount { get; set; }
        public int PurchaseCount { get; set; }
        public decimal SalesPendingAmount { get; set; }
        public decimal ExpensesAmount { get; set; }
        public decimal TodayPaymentRecipt { get; set; }
        public int TodayOutwards { get; set; }
        public int TodayInwards { get; set; }
        public int TodayInvoices { get; set; }
        public int TodayMonthlyInvoices { get; set; }
        public decimal TodayCustomerAdvance { get; set; }
        public decimal TodayCustomerDiscount { get; set; }
        public decimal TotalCreditNoteBalance { get; set; }
        public decimal TotalCashAcBalance { get; set; }
        public List<DashboardInvoiceDTO> InvoiceDTOs { get; set; } = new();
        public List<CustomerBalanceDTO> CreditNoteBalance { get; set; } = new();
        public List<CustomerBalanceDTO> CashAcBalance { get; set; } = new();
        public List<BalanceMaterialDTO> BalanceMaterialDTOs { get; set; } = new();
    }

    /// <summary>
    /// One alert row keyed by outward, invoice, customer and site ids. It has a due date, message
    /// texts and three flags saying which action buttons to show.
    /// </summary>
    public class DashboardInvoiceDTO
    {
        public long OutwardId { get; set; }
        public long CenteringInvoiceId { get; set; }
        public long CustomerId { get; set; }
        public long SiteLocationId { get; set; }
        public DateTime DueDate { get; set; }
        public bool Success { get; set; }
        public string CustomerInfo { get; set; }
        public string AlertMsg { get; set; }
        public bool OutwardButton { get; set; }
        public bool InwardButton { get; set; }
        public bool AdvanceButton { get; set; }
    }

    /// <summary>
    /// Used for both CreditNoteBalance and CashAcBalance.
    /// </summary>
    public class CustomerBalanceDTO
    {
        public string CustomerName { get; set; }
        public string CustomerNumber { get; set; }
        public decimal Balance { get; set; }
    }

    /// <summary>
    /// A material's remaining balance at one customer site.
    /// </summary>
    public class BalanceMaterialDTO
    {
        public long CustomerId { get; set; }
        public string CustomerName { get; set; }
        public long SiteLocationId { get; set; }
        public string SiteName { get; set; }
        public string MaterialName { get; set; }
        public decimal Balance { get; set; }
    }
}
