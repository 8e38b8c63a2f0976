namespace NORDADEX.Shared.Helper
{
    public static class RoundOffCalculation
    {
        // What is taken off the value to bring it to the nearest whole rupee (negative when it goes up); 0 when not rounding.
        public static RoundOffOutput RoundOffCalculate(RoundOffInput input) => new RoundOffOutput
        {
            RoundOffAmount = input.IsRoundOff ? input.Value - Math.Round(input.Value, MidpointRounding.AwayFromZero) : 0
        };
    }
}
