/*
 * Holds a material's name and grouping, its rate and fixed-days pricing, an outward and inward
 * time window, loading charges, per-piece figures, a tax key and state flags.
 */
namespace NORDADEX.Shared.Models
{
    // A material (item) as stored.
    public class MeterialMaster
    {
        public long Id { get; set; }
        public string MaterialName { get; set; }
        public string GroupMaterial { get; set; }
        public string TypeOfMaterial { get; set; }
        public decimal Feet { get; set; }
        public decimal Rate { get; set; }
        public int FixedDays { get; set; }
        public bool IsFixedDays { get; set; }
        public decimal FixedRate { get; set; }
        public decimal? EstimateValue { get; set; }
        /// <summary>
        /// Both are nullable TimeSpan values, so a material can have no outward start time or no
        /// inward end time.
        /// </summary>
        public TimeSpan? OutwardStart { get; set; }
        public TimeSpan? InwardEnd { get; set; }
        public bool InwardNextDay { get; set; }
        public bool IsColumnBox { get; set; }
        public decimal? LoadingCharges { get; set; }
        public decimal? UnLoadingCharges { get; set; }
        public decimal PerPieceRate { get; set; }
        public decimal PerPieceWeight { get; set; }
        /// <summary>
        /// Stored as a plain string; this model does not parse it.
        /// </summary>
        public string AdditionalInfoJson1 { get; set; }
        public string HSNCode { get; set; }
        public long? TaxId { get; set; }
        public bool IsAllBranch { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }
}
