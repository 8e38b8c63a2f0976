/*
 * Adds the customer name to a DocumentListDTO row for sales.
 */
namespace NORDADEX.Shared.DTO
{
    public class SalesListDTO : DocumentListDTO
    {
        public string CustomerName { get; set; }
    }
}
