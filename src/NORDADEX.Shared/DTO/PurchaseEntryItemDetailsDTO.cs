/*
 * One material and its quantity in a purchase entry request's Items list.
 */
namespace NORDADEX.Shared.DTO
{
    public class PurchaseEntryItemDetailsDTO
    {
        public long MaterialId { get; set; }
        public string MaterialName { get; set; }
        public decimal Quantity { get; set; }
    }
}
