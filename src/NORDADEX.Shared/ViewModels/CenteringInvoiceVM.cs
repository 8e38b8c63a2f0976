using NORDADEX.Shared.DTO;

namespace NORDADEX.Shared.ViewModels
{
    // The filter of the outward lists; with no range picked every date matches.
    public class CenteringInvoiceVM
    {
        public long CustomerId { get; set; }
        public long CustomerSiteId { get; set; }
        public DropDownDTO SelectedCustomerDetails { get; set; }
        public DropDownDTO SelectedCustomerSites { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; } = DateTime.MaxValue;
        public string TypeOfMaterial { get; set; }
    }
}
