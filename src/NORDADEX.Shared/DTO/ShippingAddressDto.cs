/*
 * Abstract base holding the address, city, state, country, phone and flag fields; validation
 * requires only Address1, and a new instance starts active and not marked as default.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.DTO
{
    // The address fields the company's and the customers' shipping addresses share.
    public abstract class ShippingAddressDto
    {
        public long Id { get; set; }
        [Required]
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string PhoneNo { get; set; }
        public bool IsDefault { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
