/*
 * Drives a dialog form that creates, edits or deletes a customer advance held in
 * customerAdvanceDto. On initialization the form is seeded from a dashboard invoice, an outward
 * index row, an existing advance fetched by id, or blank defaults. It then loads customers, that
 * customer's sites and the invoice drop-down for the chosen customer and site. Changing the
 * customer reloads sites and the drop-down, changing the site reloads the drop-down, and picking
 * an invoice entry copies its amount into the advance. A valid submit closes the dialog with the
 * DTO as the result, and no HTTP save happens here.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Enums;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Transactions.Advances
{
    public partial class AddOrUpdate
    {
        bool success;
        /// <summary>
        /// Set true at the start of OnInitializedAsync and cleared once loading ends; also set true
        /// again on submit.
        /// </summary>
        bool isVisible;
        /// <summary>
        /// Only becomes true in delete mode.
        /// </summary>
        bool isReadOnly;
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }
        /// <summary>
        /// When non-empty and neither invoice DTO is supplied, the existing advance with this id is
        /// fetched and replaces customerAdvanceDto.
        /// </summary>
        [Parameter] public string id { get; set; }
        /// <summary>
        /// Only the exact value "delete" switches the form to delete mode; any other value with an
        /// id means edit.
        /// </summary>
        [Parameter] public string delete { get; set; }
        [Parameter] public CustomerAdvanceDto customerAdvanceDto { get; set; } = new CustomerAdvanceDto();
        [Inject] private HttpClientBase httpContext { get; set; }
        [Parameter] public DashboardInvoiceDTO dashboardInvoiceDTO { get; set; }
        [Parameter] public OutwardIndexDTO outwardIndexDTO { get; set; }
        private List<CustomerDetail> customerDetails = new();
        private List<SiteLocations> customerSites = new();
        /// <summary>
        /// Filled by GetBalanceAmount and searched by CenteringDetaildIdChanged, so it must be
        /// loaded before an invoice entry is chosen.
        /// </summary>
        List<DropDownDTO> dropDownDTOs = new();
        protected async Task LoadData()
        {
            customerSites = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync");
        }
        List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
    {
        new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
        new BreadcrumbItem("Advances", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,12c0-5.52-4.48-10-10-10S2,6.48,2,12c0,5.52,4.48,10,10,10S22,17.52,22,12z M12,13l-4,0v-2l4,0V8l4,4l-4,4V13z\"/></g>")
    };
        /// <summary>
        /// Becomes "Update" in edit mode or "Delete" in delete mode.
        /// </summary>
        string button = "Save";
        /// <summary>
        /// An unparseable value leaves AdvanceDate unchanged; parsing uses the invariant culture
        /// with the formats in Constants.DateFormats.
        /// </summary>
        public void DateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime date))
            {
                customerAdvanceDto.AdvanceDate = date;
            }
        }
        /// <summary>
        /// Reloads the site list for the new customer, keeps the current site if it is still
        /// listed, otherwise falls back to the first site, and then refreshes the invoice drop-down
        /// for that pair.
        /// </summary>
        private async Task CustomerHasChanged(long customerId)
        {
            customerAdvanceDto.CustomerId = customerId;
            var res = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync/{customerId}".Replace("{customerId}", customerId.ToString()));
            if (res.Any())
            {
                customerSites = res;
                if (!customerSites.Any())
                {
                    customerAdvanceDto.CustomerSiteId = 0;
                }
            }
            else
            {
                // A placeholder entry with Id 0 keeps the selector non-empty and makes the site
                // fall back to 0 below.
                customerSites = new List<SiteLocations>() { new SiteLocations { Id = 0, SiteName = "-SELECT-" } };
            }
            if (!customerSites.Any(s => s.Id == customerAdvanceDto.CustomerSiteId))
                customerAdvanceDto.CustomerSiteId = customerSites.Any() ? customerSites.FirstOrDefault().Id : 0;
            // The drop-down depends on both the customer and the site, so it is refetched after
            // the site is settled.
            await GetBalanceAmount();
            StateHasChanged();
        }
        private async Task CustomerSiteHasChanged(long customerSiteLocationId)
        {
            customerAdvanceDto.CustomerSiteId = customerSiteLocationId;
            await GetBalanceAmount();
        }
        /// <summary>
        /// Looks up the chosen entry in dropDownDTOs and takes the amount from its display text.
        /// </summary>
        private async Task CenteringDetaildIdChanged(long centeringDetailId)
        {
            customerAdvanceDto.CenteringInvoiceDetailId = centeringDetailId;
            var dropDown = dropDownDTOs.Where(x => x.Value == centeringDetailId).FirstOrDefault();
            // The amount is the trimmed text after the first '|'; for example, "INV-7 | 2500.00"
            // gives 2500.00.
            customerAdvanceDto.Amount = Convert.ToDecimal(dropDown.Text.Split('|')[1].TrimStart().TrimEnd());
            StateHasChanged();
        }
        private void Cancel()
        {
            MudDialog.Cancel();
        }
        /// <summary>
        /// Closes the dialog with DialogResult.Ok carrying the DTO, leaving persistence to whoever
        /// opened the dialog.
        /// </summary>
        void OnValidSubmit(EditContext context)
        {
            isVisible = true;
            success = true;
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(customerAdvanceDto));
        }
        public async Task GetBalanceAmount()
        {
            // For customer 5 and site 12, the request path becomes
            // api/CentringInvoice/customer/5/siteLocation/12.
            var resultdd = await httpContext.GetListItems<DropDownDTO>("api/CentringInvoice/customer/{customerId}/siteLocation/{siteLocationId}".Replace("{customerId}", customerAdvanceDto.CustomerId.ToString()).Replace("{siteLocationId}", customerAdvanceDto.CustomerSiteId.ToString()));
            dropDownDTOs = resultdd;
        }
        protected override async Task OnInitializedAsync()
        {
            isVisible = true;
            // A dashboard invoice takes precedence over an outward row, and both take precedence
            // over id.
            if (dashboardInvoiceDTO != null)
            {
                _breadcrumbItems.Add(new BreadcrumbItem("PaidAmount", href: null, disabled: true, icon: Icons.Material.Filled.Edit));
                customerAdvanceDto.Type = nameof(AdvanceEnum.CAV);
                customerAdvanceDto.AdvanceDate = DateTime.Now;
                customerAdvanceDto.CustomerId = dashboardInvoiceDTO.CustomerId;
                customerAdvanceDto.CustomerSiteId = dashboardInvoiceDTO.SiteLocationId;
                customerAdvanceDto.CenteringInvoiceDetailId = dashboardInvoiceDTO.CenteringInvoiceId;
            }
            else if (outwardIndexDTO != null)
            {
                _breadcrumbItems.Add(new BreadcrumbItem("PaidAmount", href: null, disabled: true, icon: Icons.Material.Filled.Edit));
                customerAdvanceDto.Type = nameof(AdvanceEnum.CAV);
                customerAdvanceDto.AdvanceDate = DateTime.Now;
                customerAdvanceDto.CustomerId = outwardIndexDTO.CustomerId;
                customerAdvanceDto.CustomerSiteId = outwardIndexDTO.SiteLocationId;
                customerAdvanceDto.CenteringInvoiceDetailId = outwardIndexDTO.CenteringInvoiceId;
                customerAdvanceDto.IsMonthlyBill = outwardIndexDTO.IsMonthlyBill;
                // For a monthly bill whose FromDate is now or later, the advance is dated at
                // FromDate instead of now.
                if (outwardIndexDTO.IsMonthlyBill && outwardIndexDTO.FromDate >= customerAdvanceDto.AdvanceDate)
                {
                    customerAdvanceDto.AdvanceDate = outwardIndexDTO.FromDate;
                }
            }
            else
            {
                if (String.IsNullOrEmpty(id))
                {
                    _breadcrumbItems.Add(new BreadcrumbItem("PaidAmount", href: null, disabled: true, icon: Icons.Material.Filled.Edit));
                    customerAdvanceDto.Type = nameof(AdvanceEnum.CAV);
                    customerAdvanceDto.AdvanceDate = DateTime.Now;
                }
                else
                {

                    // The fetched advance replaces the whole DTO, so every default set above it is
                    // discarded.
                    customerAdvanceDto = await httpContext.GetItem<CustomerAdvanceDto>("api/OutwardTransaction/GetAsync/{id}".Replace("{id}", id));
                    if (delete == "delete")
                    {
                        _breadcrumbItems.Add(new BreadcrumbItem("Delete", href: null, disabled: true, icon: Icons.Material.Filled.Delete));
                        button = "Delete";
                        isReadOnly = true;
                    }
                    else
                    {
                        _breadcrumbItems.Add(new BreadcrumbItem("Edit", href: null, disabled: true, icon: Icons.Material.Filled.Edit));
                        button = "Update";
                    }
                }
            }
            customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");
            // With no customer set, the first customer returned is chosen, or 0 if the list is
            // empty.
            if (customerAdvanceDto.CustomerId == 0)
            {
                customerAdvanceDto.CustomerId = customerDetails.FirstOrDefault()?.Id ?? 0;
            }
            if (customerAdvanceDto.CustomerId > 0)
            {
                // This local list shadows the field; the field gets either this list or a
                // placeholder entry.
                var customerSites = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync/{customerId}".Replace("{customerId}", customerAdvanceDto.CustomerId.ToString()));
                if (!customerSites.Any())
                {
                    this.customerSites = new List<SiteLocations>() { new SiteLocations { Id = 0, SiteName = "-SELECT-" } };
                }
                else
                {
                    this.customerSites = customerSites;
                }
                if (customerAdvanceDto.CustomerSiteId == 0)
                {
                    // The fallback reads the fetched list, so an empty result leaves the site id
                    // at 0.
                    customerAdvanceDto.CustomerSiteId = customerSites.Any() ? customerSites.FirstOrDefault().Id : 0;
                }
            }
           // Monthly bills skip the invoice drop-down entirely.
           if(!customerAdvanceDto.IsMonthlyBill)
            await GetBalanceAmount();
            isVisible = false;
            // Preselects the seeded invoice entry so its amount fills Amount, but only for
            // non-monthly bills where the drop-down was loaded.
            if (customerAdvanceDto.CenteringInvoiceDetailId > 0 && !customerAdvanceDto.IsMonthlyBill)
            {
                await CenteringDetaildIdChanged(customerAdvanceDto.CenteringInvoiceDetailId);
            }
            StateHasChanged();
        }
    }
}
