/*
 * Keeps both OriginalRate and Rate for a material at one customer site, with the price list, type
 * of material and feet. Estimate value and loading charges are nullable, so an unset value can be
 * told apart from zero.
 */
namespace NORDADEX.Shared.DTO
{
    // A material's rate for one customer's site: Id is the material's.
    public class MaterialPriceDTO
    {
        public long Id { get; set; }
        public long PriceListId { get; set; }
        public long CustomerId { get; set; }
        public long SiteLocationId { get; set; }
        public string MaterialName { get; set; }
        public decimal OriginalRate { get; set; }
        public decimal Rate { get; set; }
        public string TypeOfMaterial { get; set; }
        public decimal Feet { get; set; }
        public decimal? EstimateValue { get; set; }
        public decimal? LoadingCharges { get; set; }
        public bool IsColumnBox { get; set; }
        public string AdditionalInfoJson1 { get; set; }
    }
}
