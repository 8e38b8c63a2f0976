/*
 * Account setup form: validation requires the company name, contact person, a well-formed email,
 * mobile number and password, while the address lines and GST are optional.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.ViewModels
{
    public class AccountSetupRequest
    {
        public long Id { get; set; }
        [Required]
        public string CompanyName { get; set; }
        [Required]
        public string ContactPerson { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Gst { get; set; }
        /// <summary>
        /// EmailAddress on its own lets a null value through, so it is paired with Required.
        /// </summary>
        [Required, EmailAddress]
        public string EmailId { get; set; }
        [Required]
        public string MobileNo { get; set; }
        [Required]
        public string Password { get; set; }
    }
}
