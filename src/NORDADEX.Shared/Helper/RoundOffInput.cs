/*
 * Input to RoundOffCalculate: the value, and whether to round it at all.
 */
namespace NORDADEX.Shared.Helper
{
    public class RoundOffInput
    {
        public bool IsRoundOff { get; set; }
        public decimal Value { get; set; }
    }
}
