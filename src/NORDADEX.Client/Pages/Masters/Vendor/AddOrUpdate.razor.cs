/*
 * Backs a dialog for adding or editing a vendor. On initialisation it loads the customer list from
 * the API and, when vendorDto already has a CustomerId, selects the matching customer;
 * CustomerSearch filters that same in-memory list. Choosing a customer copies its contact and
 * address fields into vendorDto, and clearing empties them again. A valid submit closes the dialog
 * returning the very vendorDto instance it edited, while Cancel returns no result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Masters.Vendor
{
    [Authorize]
    public partial class AddOrUpdate
    {
        [Inject]
        private ISnackbar snackbar { get; set; }
        [Inject]
        private HttpClientBase httpClient { get; set; }

        [Parameter]
        public VendorDto vendorDto { get; set; } = new();
        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new();

        /// <summary>
        /// Empty until OnInitializedAsync finishes, so a search made before then returns no
        /// customers.
        /// </summary>
        private List<CustomerDetail> customerDetails = new();

        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }

        private void Cancel() => MudDialog.Cancel();

        bool success;
        bool accountTypeDisable;
        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(vendorDto));
        }


        protected override async Task OnInitializedAsync()
        {
            customerDetails = await httpClient.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");
            // A null or zero CustomerId skips the lookup. If no customer has that Id,
            // FirstOrDefault leaves SelectedCustomerDetail null.
            if (vendorDto.CustomerId > 0)
            {
                vendorDto.SelectedCustomerDetail = customerDetails.FirstOrDefault(x => x.Id == vendorDto.CustomerId);
            }
        }
        private async Task CustomerHasChanged(CustomerDetail customerDetail)
        {
            // A null selection returns early and leaves the vendor's fields as they were.
            if (customerDetail == null)
            {
                return;
            }
            vendorDto.CustomerId = customerDetail.Id;
            vendorDto.SelectedCustomerDetail = customerDetail;
            vendorDto.PhoneNumber = customerDetail.ContactNumber;
            vendorDto.GSTIN = customerDetail.Gst;
            vendorDto.AddressLine1 = customerDetail.Address1;
            vendorDto.AddressLine2 = customerDetail.Address2;
            vendorDto.Name = customerDetail.CustomerName;
            vendorDto.SelectState = customerDetail.State;
            StateHasChanged();
        }

        /// <summary>
        /// Matches the text anywhere in the customer name or contact person, ignoring case, and
        /// sorts by name. Blank or whitespace text returns every customer sorted by name.
        /// </summary>
        private async Task<IEnumerable<CustomerDetail>> CustomerSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return customerDetails.Where(x => x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase) || x.ContactPerson.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.CustomerName).ToList();
            }
            return customerDetails.OrderBy(x => x.CustomerName).ToList();
        }

        private async Task ClearCustomerHasChanged()
        {
            // CustomerId becomes null, the selection becomes an Id 0 placeholder carrying the
            // -SELECT- text, and the copied contact, address and name fields are emptied.
            vendorDto.CustomerId = null;
            vendorDto.SelectedCustomerDetail = new CustomerDetail() { Id = 0, CustomerName = "-SELECT-" };
            vendorDto.PhoneNumber = "";
            vendorDto.GSTIN = "";
            vendorDto.AddressLine1 = "";
            vendorDto.AddressLine2 = "";
            vendorDto.Name = "";
            StateHasChanged();
        }
    }
}
