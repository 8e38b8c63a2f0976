/*
 * Input to TaxCalculate; for example, BaseAmount 118 with GST 18 and IsInclude true gives a unit
 * price of 100.
 */
namespace NORDADEX.Shared.Helper
{
    public class TaxAmountInput
    {
        public bool IsInclude { get; set; }
        public decimal BaseAmount { get; set; }
        public decimal GST { get; set; }
        public decimal Qty { get; set; }
    }
}
