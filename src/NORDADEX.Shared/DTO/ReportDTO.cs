/*
 * Holds the filters of one report run: the chosen ReportDD, a date range, a customer, one site or
 * several, a material, and a day-or-month choice. These are held as ids and as selected objects.
 * SelectedMultiSiteLocations starts as an empty list, so it can be enumerated before any site is
 * picked.
 */
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class ReportDTO
    {
        public long CustomerId { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public ReportDD ReportDD { get; set; }
        public long SiteLocationId { get; set; }
        public long MaterialId { get; set; }
        public string DayOrMonthFilter { get; set; }
        public CustomerDetail SelectedCustomerDetail { get; set; }
        public SiteLocations SelectedSiteLocations { get; set; }
        public IEnumerable<SiteLocations> SelectedMultiSiteLocations { get; set; } = new List<SiteLocations>();
        public MeterialMaster SelectedMeterialMaster { get; set; }
    }
}
