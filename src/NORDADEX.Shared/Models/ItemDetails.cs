/*
 * A product or service item with codes, category, unit and tax keys and references, purchase and
 * selling prices, and opening stock figures.
 */
namespace NORDADEX.Shared.Models
{
    public class ItemDetails
    {
        public long Id { get; set; }
        public string ProductOrService { get; set; }
        public string ItemName { get; set; }
        public string Description { get; set; }
        public string BarCode { get; set; }
        public string HSNSAC { get; set; }
        public long CategoryId { get; set; }
        public long UnitId { get; set; }
        /// <summary>
        /// Not nullable, so an item always carries a tax key, which is 0 if none is set.
        /// </summary>
        public long TaxId { get; set; }
        public ItemCategory ItemCategory { get; set; }
        public Units Units { get; set; }
        public Taxs Taxs { get; set; }
        public decimal PurchasePrice { get; set; }
        /// <summary>
        /// Each price has its own with-tax flag, so the purchase price and the selling price can be
        /// stated on different bases.
        /// </summary>
        public bool IsPurchasePriceWithTax { get; set; }
        public decimal SellingPrice { get; set; }
        public bool IsSellingPriceWithTax { get; set; }
        public decimal OpeningQuantity { get; set; }
        public decimal OpeningPurchasePriceWT { get; set; }
        public decimal OpeningStockValueWT { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
