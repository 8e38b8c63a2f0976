/*
 * Adds the vendor name to a DocumentListDTO row for purchase returns.
 */
namespace NORDADEX.Shared.DTO
{
    public class PurchaseReturnListDTO : DocumentListDTO
    {
        public string VendorName { get; set; }
    }
}
