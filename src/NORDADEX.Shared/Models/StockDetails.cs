namespace NORDADEX.Shared.Models
{
    public class StockDetails
    {
        public decimal ClosingStock { get; set; }
        public decimal BookingStock { get; set; }
    }
}
