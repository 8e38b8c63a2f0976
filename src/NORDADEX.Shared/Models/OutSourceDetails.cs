/*
 * Holds a party's company and contact details, referral details, book page, photo URLs and Aadhaar
 * number, plus flags for all branches, godown, rental, active and deleted.
 */
namespace NORDADEX.Shared.Models
{
    // An out-source (rental supplier) or, with IsGoDown, a godown.
    public class OutSourceDetails
    {
        public long Id { get; set; }
        public string CompanyName { get; set; }
        public string ContactNumber { get; set; }
        public string ContactPerson { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Gst { get; set; }
        public string State { get; set; }
        public string ReferralName { get; set; }
        public string ReferralNumber { get; set; }
        public string ReferralAddress { get; set; }
        public string BookPageNo { get; set; }
        public string SupplierPhotoUrl { get; set; }
        public string AadharPhotoUrl { get; set; }
        public string AadharNumber { get; set; }
        public bool IsAllBranch { get; set; }
        /// <summary>
        /// One type serves both godowns and suppliers; StockTransferRequestDTO uses it for the
        /// source and the destination, and this flag tells the two apart.
        /// </summary>
        public bool IsGoDown { get; set; }
        public bool IsRental { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }
}
