/*
 * A Blazor dialog edits a customer shipping address and returns it to the caller. On start it
 * loads the customer list once, and the search filters that cached list in memory. Picking a
 * customer copies its id, phone and address fields into the address object. Clearing the pick
 * resets those fields and sets a placeholder customer. Submitting closes the dialog with the same
 * address object as an Ok result, and cancelling closes it with no data.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Utilities.CustomerShippingAddress
{
    [Authorize]
    public partial class AddOrUpdate
    {
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }

        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] private HttpClientBase httpClient { get; set; }
        [Parameter] public CustomerShippingAddressDto customerShippingAddressDto { get; set; } = new CustomerShippingAddressDto(); //EditForm Bind Must be Initilize with this if Edit
        [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        private bool success;
        /// <summary>
        /// Filled once in OnInitializedAsync and read by both the search and the edit preselection;
        /// until that request completes it is empty, so searches return nothing.
        /// </summary>
        List<CustomerDetail> customerDetails = new();
        private bool accountTypeDisable;

        void Cancel()
        {
            MudDialog.Cancel();
        }
        void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            // The caller receives this same bound object, including any edits made through the
            // form.
            MudDialog.Close(DialogResult.Ok(customerShippingAddressDto));
        }

        protected override async Task OnInitializedAsync()
        {
            customerDetails = await httpClient.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");
            // A CustomerId of zero or less is treated as new, so nothing is preselected; an id not
            // found in the list leaves SelectedCustomerDetail null.
            if (customerShippingAddressDto.CustomerId > 0)
            {
                customerShippingAddressDto.SelectedCustomerDetail = customerDetails.FirstOrDefault(x => x.Id == customerShippingAddressDto.CustomerId);
            }
        }
        private async Task CustomerHasChanged(CustomerDetail customerDetail)
        {
            // A null selection is ignored, so the previously copied customer fields stay as they
            // were.
            if (customerDetail == null)
                return;
            customerShippingAddressDto.CustomerId = customerDetail.Id;
            customerShippingAddressDto.SelectedCustomerDetail = customerDetail;
            customerShippingAddressDto.PhoneNo = customerDetail.ContactNumber;
            customerShippingAddressDto.Address1 = customerDetail.Address1;
            customerShippingAddressDto.Address2 = customerDetail.Address2;
            customerShippingAddressDto.State = customerDetail.State;
            StateHasChanged();
        }
        private async Task<IEnumerable<CustomerDetail>> CustomerSearch(string value, CancellationToken token)
        {
            // Matching ignores case, so "ann" finds a customer named "Annex" or a contact named
            // "Joanne"; blank or whitespace input returns every customer sorted by name.
            if (!string.IsNullOrWhiteSpace(value))
                return customerDetails.Where(x => x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase) || x.ContactPerson.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.CustomerName).ToList();
            return customerDetails.OrderBy(x => x.CustomerName).ToList();
        }
        private async Task ClearCustomerHasChanged()
        {
            customerShippingAddressDto.CustomerId = 0;
            // The placeholder's Id of 0 agrees with the reset CustomerId.
            customerShippingAddressDto.SelectedCustomerDetail = new CustomerDetail() { Id = 0, CustomerName = "-SELECT-" };
            customerShippingAddressDto.PhoneNo = "";
            customerShippingAddressDto.Address1 = "";
            customerShippingAddressDto.Address2 = "";
            StateHasChanged();
        }

    }
}
