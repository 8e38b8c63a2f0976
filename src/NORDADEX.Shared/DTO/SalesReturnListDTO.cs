/*
 * Adds the customer name to a DocumentListDTO row for sales returns.
 */
namespace NORDADEX.Shared.DTO
{
    public class SalesReturnListDTO : DocumentListDTO
    {
        public string CustomerName { get; set; }
    }
}
