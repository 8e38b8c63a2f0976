/*
 * One line in a stock transfer request's Items: the material name and a decimal quantity.
 */
namespace NORDADEX.Shared.DTO
{
    public class StockTransferItemDetailDTO
    {
        public string MaterialName { get; set; }
        public decimal Quantity { get; set; }
    }
}
