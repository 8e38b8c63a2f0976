/*
 * A company's shipping address, with only the fields of ShippingAddressDto.
 */
namespace NORDADEX.Shared.DTO
{
    public class CompanyShippingAddressDto : ShippingAddressDto
    {
    }
}
