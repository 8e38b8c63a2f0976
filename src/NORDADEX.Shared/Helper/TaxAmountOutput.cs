/*
 * Result of TaxCalculate; SGST is the tax minus the rounded CGST, so a tax of 0.05 splits as 0.02
 * and 0.03, and the halves always add up to TaxAmount.
 */
namespace NORDADEX.Shared.Helper
{
    public class TaxAmountOutput
    {
        public decimal BaseAmount { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TaxAmount { get; set; }
    }
}
