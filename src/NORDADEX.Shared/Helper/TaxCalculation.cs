namespace NORDADEX.Shared.Helper
{
    public static class TaxCalculation
    {
        // A line of Qty units at BaseAmount each, the GST (%) included in that price or on top of it:
        // the unit price without tax, the taxable total, the tax on it and its two halves (CGST, SGST).
        public static TaxAmountOutput TaxCalculate(TaxAmountInput input)
        {
            var unit = input.IsInclude ? input.BaseAmount * 100 / (100 + input.GST) : input.BaseAmount;
            var total = Math.Round(unit * input.Qty, 2);
            var tax = Math.Round(total * input.GST / 100, 2);
            return new TaxAmountOutput
            {
                BaseAmount = Math.Round(unit, 2),
                TotalAmount = total,
                TaxAmount = tax,
                CGST = Math.Round(tax / 2, 2),
                SGST = tax - Math.Round(tax / 2, 2)
            };
        }
    }
}
