/*
 * Result of RoundOffCalculate; for 10.40 the amount is 0.40, and for 10.60 it is -0.40.
 */
namespace NORDADEX.Shared.Helper
{
    public class RoundOffOutput
    {
        public decimal RoundOffAmount { get; set; }
    }
}
