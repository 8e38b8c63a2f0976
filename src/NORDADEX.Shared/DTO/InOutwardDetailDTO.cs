/*
 * Groups an entry's header with its material lines so that one object moves between pages and
 * services. The header names the customer and the site both by id and by display text. It also
 * carries the dates, the bill and signature flags and the charges. The line list starts empty
 * rather than null, so items can be added at once.
 */
namespace NORDADEX.Shared.DTO
{
    // An outward, inward or stock entry (Type: OU, IN, COS, CUS) with its items.
    public class InOutwardDetailDTO
    {
        public long OutwardDetailId { get; set; }
        public string Type { get; set; }
        public string Prefix { get; set; }
        public string DCode { get; set; }
        public string DraftCode { get; set; }
        public string DcNo { get; set; }
        public DateTime OutwardDate { get; set; }
        public DateTime? DueDate { get; set; }
        public long CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public long SiteLocationId { get; set; }
        public string SiteName { get; set; }
        public string[] OutwardIds { get; set; }
        /// <summary>
        /// An entry with no type of material chosen counts as "Pieces".
        /// </summary>
        public string TypeOfMaterial { get; set; } = "Pieces";
        public bool IsMonthlyBill { get; set; }
        public bool IsOutwardTaxBill { get; set; }
        public bool IsScaffolding { get; set; }
        public bool IsSignature { get; set; }
        public long? AssignedTo { get; set; }
        public bool IsAutoCalculateLoadingCharges { get; set; }
        public decimal FreightCharges { get; set; }
        public decimal LoadingCharges { get; set; }
        /// <summary>
        /// Two extra charges with free names: each has a label in its Key property and an amount in
        /// the matching Value property.
        /// </summary>
        public string AdditionalChargeKey1 { get; set; }
        public decimal AdditionalChargeValue1 { get; set; }
        public string AdditionalChargeKey2 { get; set; }
        public decimal AdditionalChargeValue2 { get; set; }
        public decimal EstimateValue { get; set; }
        public decimal SecurityDeposit { get; set; }
        public string LrNo { get; set; }
        public string DriverNumber { get; set; }
        public string Description { get; set; }
        public string ExtraInfoJson { get; set; }
        public List<InOutwardItemDTO> InOutwardItemDTOs { get; set; } = new();
    }
}
