/*
 * Holds one product or service item as its form edits it: its name, description, barcode and
 * HSN/SAC code, and its category, unit and tax both as ids and as the selected objects. It has
 * purchase and selling prices, each with a flag that tells whether tax is included, and opening
 * quantity, price and stock value.
 */
using System.ComponentModel.DataAnnotations;
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class ItemDetailsDto
    {
        public long Id { get; set; }
        public string ProductOrService { get; set; } = "P";
        [Required]
        public string ItemName { get; set; }
        public string Description { get; set; }
        public string BarCode { get; set; }
        public string HSNSAC { get; set; }
        public long CategoryId { get; set; }
        public long UnitId { get; set; }
        public long TaxId { get; set; }
        public ItemCategory SelectedCategoryDetail { get; set; }
        public Units SelectedUnitDetail { get; set; }
        public Taxs SelectedTaxDetail { get; set; }
        public decimal PurchasePrice { get; set; }
        public bool IsPurchasePriceWithTax { get; set; }
        public decimal SellingPrice { get; set; }
        public bool IsSellingPriceWithTax { get; set; }
        public decimal OpeningQuantity { get; set; }
        public decimal OpeningPurchasePriceWT { get; set; }
        public decimal OpeningStockValueWT { get; set; }
        /// <summary>
        /// Active and deleted are separate flags: a new item starts active and not deleted.
        /// </summary>
        public bool IsActive { get; set; } = true;
        public bool IsDeleted { get; set; }
    }
}
