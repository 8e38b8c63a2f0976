/*
 * Pairs a godown or supplier name with its available stock quantity.
 */
namespace NORDADEX.Shared.DTO
{
    public class StockDetailDTO
    {
        public string GodownOrSupplier { get; set; }
        public decimal AvailableStock { get; set; }
    }
}
