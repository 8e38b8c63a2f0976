/*
 * Adds the vendor name to a DocumentListDTO row for purchases.
 */
namespace NORDADEX.Shared.DTO
{
    public class PurchaseListDTO : DocumentListDTO
    {
        public string VendorName { get; set; }
    }
}
