/*
 * A customer record in which only CustomerName is required. Identity, referral and book details
 * are all free text, and new records start active.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.DTO
{
    public class CustomerDetailsDto
    {
        public long id { get; set; }
        [Required]
        public string CustomerName { get; set; }
        public string Gst { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string ContactNumber { get; set; }
        public string ContactPerson { get; set; }
        public string State { get; set; }
        public string ReferralName { get; set; }
        public string ReferralNumber { get; set; }
        public string ReferralAddress { get; set; }
        public string AadharNumber { get; set; }
        public string BookPageNo { get; set; }
        public string CustomerType { get; set; }
        public decimal ProjectCost { get; set; }
        public bool CustomerSiteWiseBillGenerator { get; set; }
        public bool IsAllBranch { get; set; }
        public bool IsActive { get; set; } = true;
        public string CustomerPhotoUrl { get; set; }
        public string AadharPhotoUrl { get; set; }
        /// <summary>
        /// Each photo has both a URL string and an ImageFile property, and nothing in this class
        /// ties the two together.
        /// </summary>
        public ImageFile CustomerPhoto { get; set; }
        public ImageFile AadharPhoto { get; set; }
    }
}
