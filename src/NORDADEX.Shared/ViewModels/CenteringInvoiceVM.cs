/*
 * Holds the customer and site choice, a date range, a material type and bill flags, plus four
 * totals, each with a read-only display string.
 */
using NORDADEX.Shared.DTO;

namespace NORDADEX.Shared.ViewModels
{
    // The filter of the outward lists; with no range picked every date matches.
    public class CenteringInvoiceVM
    {
        public long CustomerId { get; set; }
        public long CustomerSiteId { get; set; }
        public DropDownDTO SelectedCustomerDetails { get; set; }
        public DropDownDTO SelectedCustomerSites { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; } = DateTime.MaxValue;
        public string TypeOfMaterial { get; set; }
        public bool IsMonthlyBill { get; set; }
        public bool IsTax { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal TotalPayment { get; set; }
        public decimal TotalBalance { get; set; }
        /// <summary>
        /// Each display string puts a rupee sign before the amount with two decimals, so 1234.5
        /// shows as ₹ 1234.50 with no thousands separator.
        /// </summary>
        public string DisplayTotalAmount => $"₹ {TotalAmount:0.00}";
        public string DisplayTaxAmount => $"₹ {TaxAmount:0.00}";
        public string DisplayTotalPayment => $"₹ {TotalPayment:0.00}";
        public string DisplayTotalBalance => $"₹ {TotalBalance:0.00}";
    }
}
