/*
 * A shipping address tied to one customer both by id and by the selected customer record.
 */
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class CustomerShippingAddressDto : ShippingAddressDto
    {
        public long CustomerId { get; set; }
        public CustomerDetail SelectedCustomerDetail { get; set; }
    }
}
