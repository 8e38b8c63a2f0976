/*
 * Drives a dialog form that prepares a discount entry in a CustomerAdvanceDto for one customer,
 * one site and one invoice detail. OnInitializedAsync fills the DTO in one of four ways: from a
 * dashboard invoice, from an outward index row, as a blank new entry, or as a record fetched by
 * id. It then loads the customers, that customer's sites and the invoice detail options. The
 * customer, site and detail handlers keep CustomerId, CustomerSiteId and the option list in step,
 * and picking a detail copies its amount into the DTO. Submitting makes no HTTP call: a valid
 * amount closes the dialog with the DTO as its Ok result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using System.Globalization;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Transactions.Discounts
{
    [Authorize]
    public partial class AddOrUpdate
    {
        /// <summary>
        /// Used only to warn when a submitted amount is below 1.
        /// </summary>
        [Inject] private ISnackbar snackbar { get; set; }
        /// <summary>
        /// Shared HTTP helper; every lookup here goes through GetListItems or GetItem, with route
        /// placeholders filled in by string replacement.
        /// </summary>
        [Inject] private HttpClientBase httpContext { get; set; }

        /// <summary>
        /// Supplied by the hosting MudBlazor dialog; Cancel and OnValidSubmit end the dialog
        /// through it, so this component expects to be shown as a dialog.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }

        /// <summary>
        /// A non-empty id loads the existing record, but only when neither prefill DTO is set,
        /// since OnInitializedAsync checks those branches first.
        /// </summary>
        [Parameter]
        public string? id { get; set; }

        /// <summary>
        /// Only the exact value "delete" makes the loaded record read-only and relabels the button;
        /// any other value means edit.
        /// </summary>
        [Parameter]
        public string? delete { get; set; }
           
        /// <summary>
        /// Working model for the form; in edit or delete mode OnInitializedAsync replaces it
        /// wholesale with the fetched record.
        /// </summary>
        [Parameter]
        public CustomerAdvanceDto customerAdvanceDto { get; set; }=new CustomerAdvanceDto();

        /// <summary>
        /// When set, its customer, site and invoice ids prefill a new discount; it takes precedence
        /// over outwardIndexDTO.
        /// </summary>
        [Parameter]
        public DashboardInvoiceDTO dashboardInvoiceDTO { get; set; }
        [Parameter]
        public OutwardIndexDTO outwardIndexDTO { get; set; }

        private List<CustomerDetail> customerDetails = new List<CustomerDetail>();

        private List<SiteLocations> customerSites = new List<SiteLocations>();

        /// <summary>
        /// Invoice detail options for the current customer and site, rebuilt by GetBalanceAmount;
        /// each Text must carry the amount after a '|'.
        /// </summary>
        private List<DropDownDTO> dropDownDTOs = new List<DropDownDTO>();

        /// <summary>
        /// Starts with two fixed crumbs, and each branch of OnInitializedAsync appends exactly one
        /// more for the current mode.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>()
        {
            new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
            new BreadcrumbItem("Advances", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,12c0-5.52-4.48-10-10-10S2,6.48,2,12c0,5.52,4.48,10,10,10S22,17.52,22,12z M12,13l-4,0v-2l4,0V8l4,4l-4,4V13z\"/></g>")            
        };

        /// <summary>
        /// Label for the submit button: Save, Update or Delete depending on mode; OnValidSubmit
        /// does not read it.
        /// </summary>
        private string button = "Save";

        private bool success;

        /// <summary>
        /// Busy flag, raised at the start of initialization and on submit and lowered once the
        /// initial lookups finish.
        /// </summary>
        private bool isVisible;
        private bool isReadOnly;

        protected async Task LoadData()
        {

            // Fetches every site location, not only those of the selected customer.
            customerSites = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync");
        }

        public void DateChanged(string value)
        {
            DateTime nConvertedValue;

            // Only a string matching one of Constants.DateFormats under the invariant culture is
            // applied; anything else leaves AdvanceDate as it was.
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out nConvertedValue))
            {
                customerAdvanceDto.AdvanceDate = nConvertedValue;
            }
        }

        /// <summary>
        /// Get CenteringInvoices by CustomerId change
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>
        private async Task CustomerHasChanged(long customerId)
        {
            // Sets the customer first so that GetBalanceAmount, called below, builds its route
            // with the new id.
            customerAdvanceDto.CustomerId = customerId;

            var customerSite = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync/{customerId}".Replace("{customerId}", customerId.ToString()));

            if (customerSite.Any())
            {
                customerSites = customerSite;
                if (!customerSites.Any())
                {
                    customerAdvanceDto.CustomerSiteId = 0;
                }
            }
            else
            {
                // With no sites, a single placeholder with Id 0 keeps the picker non-empty, and
                // the check below then sets CustomerSiteId to 0.
                customerSites = new List<NORDADEX.Shared.Models.SiteLocations>
                {
                    new NORDADEX.Shared.Models.SiteLocations()
                                    {
                                         Id = 0,
                                         SiteName = "-SELECT-"
                                    }
                };
            }

            // Keeps the current site if the new list contains it, otherwise falls back to the
            // first entry; for example, sites 7 and 9 with a current site of 12 give 7.
            if (!customerSites.Any(s => s.Id == customerAdvanceDto.CustomerSiteId))
            {
                customerAdvanceDto.CustomerSiteId = customerSites.Any() ? customerSites.FirstOrDefault().Id : 0;
            }

            // Refreshes the invoice detail options for the new customer and site pair; the chosen
            // CenteringInvoiceDetailId is not cleared here.
            await GetBalanceAmount();

            StateHasChanged();
        }

        private async Task CustomerSiteHasChanged(long customerSiteLocationId)
        {
            // Stores the site before refreshing the options, because GetBalanceAmount reads it
            // from the DTO.
            customerAdvanceDto.CustomerSiteId = customerSiteLocationId;

            //  searching invoice index from selected customer id and its site location id.
            await GetBalanceAmount();
        }

        private async Task CenteringDetaildIdChanged(long centeringDetailId)
        {
            customerAdvanceDto.CenteringInvoiceDetailId = centeringDetailId;
            // Expects the id to be among the options that GetBalanceAmount last loaded.
            var dropDown=dropDownDTOs.Where(x => x.Value == centeringDetailId).FirstOrDefault();

            // Takes the second '|'-separated part of the option text, trims it and converts it
            // with the current culture; for example, "INV-4 | 2500.00" sets Amount to 2500.00.
            customerAdvanceDto.Amount =Convert.ToDecimal(dropDown.Text.Split('|')[1].TrimStart().TrimEnd());
            StateHasChanged();
        }

        /// <summary>
        /// Ends the dialog without a result, so no DTO is handed back.
        /// </summary>
        private void Cancel() => MudDialog.Cancel();

        private void OnValidSubmit(EditContext context)
        {
            //  Check if amount is greater than 1 rupee because if user press enter in amount field may accidentallly discount amount adds as 0.
            if((context.Model as NORDADEX.Shared.DTO.CustomerAdvanceDto).Amount < 1)
            {
                snackbar.Add("Discount value not allowed below 1 so please add proper value.", Severity.Warning);
                return;
            }

            // Past the amount check, the DTO goes back as the Ok result; nothing here sends it to
            // the server.
            isVisible = true;
            success = true;
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(customerAdvanceDto));
        }

        /// <summary>
        /// Overwrites the option list with the invoice details for the DTO's current customer and
        /// site; for example, customer 5 and site 12 request
        /// api/CentringInvoice/customer/5/siteLocation/12.
        /// </summary>
        public async Task GetBalanceAmount()
        {
            //  searching invoice index from selected customer id and its site location id.
            var details = await httpContext.GetListItems<DropDownDTO>("api/CentringInvoice/customer/{customerId}/siteLocation/{siteLocationId}".Replace("{customerId}", customerAdvanceDto.CustomerId.ToString()).Replace("{siteLocationId}", customerAdvanceDto.CustomerSiteId.ToString()));

            dropDownDTOs = details;
        }

        protected async override Task OnInitializedAsync()
        {
            // The busy flag stays up until the lookups below complete.
            isVisible = true;
            customerAdvanceDto.Code = "Discount"; 

            // Branches are checked in order: dashboard invoice, outward index row, new entry
            // without id, then load by id. The two prefill branches copy customer, site and
            // invoice ids onto a fresh discount dated now.
            if (dashboardInvoiceDTO != null)
            {
                _breadcrumbItems.Add(new BreadcrumbItem("Discount", href:null, disabled: true, icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>"));
                customerAdvanceDto.Type = "CDC"; //  Centering Discount
                customerAdvanceDto.AdvanceDate = DateTime.Now;
                customerAdvanceDto.CustomerId = dashboardInvoiceDTO.CustomerId;
                customerAdvanceDto.CustomerSiteId = dashboardInvoiceDTO.SiteLocationId;
                customerAdvanceDto.CenteringInvoiceDetailId = dashboardInvoiceDTO.CenteringInvoiceId;
            }
            else if(outwardIndexDTO != null)
            {
                _breadcrumbItems.Add(new BreadcrumbItem("Discount", href: null, disabled: true, icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>"));
                customerAdvanceDto.Type = "CDC"; //  Centering Discount
                customerAdvanceDto.AdvanceDate = DateTime.Now;
                customerAdvanceDto.CustomerId = outwardIndexDTO.CustomerId;
                customerAdvanceDto.CustomerSiteId = outwardIndexDTO.SiteLocationId;
                customerAdvanceDto.CenteringInvoiceDetailId = outwardIndexDTO.CenteringInvoiceId;
            }
            else if (string.IsNullOrEmpty(id))
            {
                _breadcrumbItems.Add(new BreadcrumbItem("Discount", href: null, disabled: true, icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>"));
                customerAdvanceDto.Type = "CDC"; //  Centering Discount
                customerAdvanceDto.AdvanceDate = DateTime.Now;
            }
            else
            {
                // Replaces the whole DTO with the stored record, so the Code set above is
                // overwritten by the fetched object's value.
                customerAdvanceDto = await httpContext.GetItem<CustomerAdvanceDto>("api/OutwardTransaction/GetAsync/{id}".Replace("{id}", id));
                if (delete == "delete")
                {
                    _breadcrumbItems.Add(new BreadcrumbItem("Delete", href: null, disabled: true, icon: Icons.Material.Filled.Delete));
                    button = "Delete";
                    isReadOnly = true;
                }
                else
                {
                    _breadcrumbItems.Add(new BreadcrumbItem("Edit", href: null, disabled: true, icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>"));
                    button = "Update";
                }
            }
            customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");

            // Keeps an existing customer, else picks the first one listed, else uses 0 when there
            // are none.
            customerAdvanceDto.CustomerId=customerAdvanceDto.CustomerId!=0 ? customerAdvanceDto.CustomerId : (customerDetails.FirstOrDefault()?.Id ?? 0);

            // Site loading is skipped when no customer is known, which leaves customerSites empty.
            if (customerAdvanceDto.CustomerId > 0)
            {           
                var customerSite = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync/{customerId}".Replace("{customerId}", customerAdvanceDto.CustomerId.ToString()));
                customerSites = customerSite;
                if (!customerSites.Any())
                {
                    customerSites = new List<NORDADEX.Shared.Models.SiteLocations>
                    {
                        new NORDADEX.Shared.Models.SiteLocations()
                                        {
                                             Id = 0,
                                             SiteName = "-SELECT-"
                                        }
                    };
                }
                // Only an unset site is defaulted to the first entry; a preset site id is kept
                // even when it is not in the list.
                if (customerAdvanceDto.CustomerSiteId == 0)
                {
                    customerAdvanceDto.CustomerSiteId = customerSites.Any() ? customerSites.FirstOrDefault().Id : 0;
                }
            }
                 
            //  calling this function because to fetch the invoice detail list when update the record.
            await GetBalanceAmount();
            isVisible = false;

            //  calling this function because to fetch when update or view mode detail changed,
            if (customerAdvanceDto.CenteringInvoiceDetailId>0)
            {
                //  also need to add amount added to it when reloading the data
                await CenteringDetaildIdChanged(customerAdvanceDto.CenteringInvoiceDetailId);
            }

            StateHasChanged();
        }

    }


}
