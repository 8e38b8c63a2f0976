/*
 * Lists outsource company records fetched from the API, filters them with a quick search box, and
 * opens a MudBlazor dialog to create or edit a record or a message box to confirm a delete.
 * Create, update and delete each send data through the shared HttpClientBase, then call LoadData
 * to refetch the whole list and show a snackbar. OnInitializedAsync loads role permissions before
 * the first list fetch. Row clicks and selection changes are serialized to JSON and logged into
 * _events, newest first.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Masters.OutSources
{
    [Authorize]
    [Route("/masters/outsources/index")]
    public partial class Index
    {
        [Inject]
        private NavigationManager NavigationHelper { get; set; }

        [Inject]
        private ISnackbar snackbar { get; set; }

        [Inject]
        private HttpClientBase httpContext { get; set; }

        [Inject]
        private IDialogService _dialogService { get; set; }

        private string _searchString;

        private bool _sortNameByLength;

        private List<BreadcrumbItem> _breadcrumbItems =
               new List<BreadcrumbItem>
               {
                   new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
                   new BreadcrumbItem("Master", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
                   new BreadcrumbItem("OutSources", href: "#", icon: Icons.Material.Filled.Business),

               };

        private IEnumerable<OutSourceDetails> Elements = new List<OutSourceDetails>();
        private List<string> _events = new();

        /// <summary>
        /// When _sortNameByLength is set the sort key is the name's length, so "Zeta" (4) comes
        /// before "Alpha" (5); otherwise names sort by their text.
        /// </summary>
        private Func<OutSourceDetailsDto, object> _sortBy =>
            x =>
            {
                if (_sortNameByLength)
                    return x.CompanyName.Length;
                return x.CompanyName;
            };

        /// <summary>
        /// A blank or whitespace search passes every row. Name and number are matched ignoring
        /// case, while the joined "name number person" string is matched case-sensitively, which
        /// also catches terms spanning fields: "Acme 98" matches name "Acme" with number "9876".
        /// </summary>
        private Func<OutSourceDetails, bool> _quickFilter =>
            x =>
            {
                if (string.IsNullOrWhiteSpace(_searchString))
                    return true;
                if (x.CompanyName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (x.ContactNumber.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                    return true;
                if ($"{x.CompanyName} {x.ContactNumber} {x.ContactPerson}".Contains(_searchString))
                    return true;
                return false;
            };

        private async Task CreateAsync()
        {
            // The new-record DTO is pre-filled with "NA" placeholders, a default state and both
            // flags true, so the dialog opens with those values; CompanyName is left unset for the
            // user to enter.
            var parameters = new DialogParameters();
            parameters.Add("outSourceDetailsDto", new OutSourceDetailsDto
            {
                Address1 = "NA",
                Address2 = "NA",
                ContactPerson = "NA",
                ContactNumber = "NA",
                CustomerSiteWiseBillGenerator = true,
                Gst = "NA",
                ReferralAddress = "NA",
                ReferralName = "NA",
                ReferralNumber = "NA",
                State = "Tamil Nadu",
                BookPageNo = "NA",
                SupplierPhotoUrl = "NA",
                AadharPhotoUrl = "NA",
                AadharNumber = "NA",
                IsRental = true
            });
            

            var dialog = _dialogService.Show<AddOrUpdate>("Create", parameters);
            var result = await dialog.Result;

            // Nothing is posted unless the dialog closes with data.
            if (result.Data != null)
            {
                await httpContext.PostItem(result.Data as OutSourceDetailsDto, "api/OutSourceDetails/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }

        /// <summary>
        /// Shows the update dialog for an OutSourceDetails and saves the result
        /// </summary>
        public async Task UpdateAsync(OutSourceDetails e)
        {

            var parameters = new DialogParameters();
            // Copies the row into a fresh DTO so edits in the dialog do not touch the grid's item;
            // IsRental is always sent as true and CustomerSiteWiseBillGenerator is not copied.
            parameters.Add("outSourceDetailsDto", new OutSourceDetailsDto
            {
                id = e.Id,
                CompanyName = e.CompanyName,
                ContactNumber = e.ContactNumber,
                Address1 = e.Address1,
                Address2 = e.Address2,
                ContactPerson = e.ContactPerson,
                Gst = e.Gst,
                State = e.State,
                ReferralName = e.ReferralName,
                ReferralNumber = e.ReferralNumber,
                ReferralAddress = e.ReferralAddress,
                BookPageNo = e.BookPageNo,
                SupplierPhotoUrl = e.SupplierPhotoUrl,
                AadharPhotoUrl = e.AadharPhotoUrl,
                AadharNumber = e.AadharNumber,
                IsAllBranch = e.IsAllBranch,
                IsActive = e.IsActive,
                IsDeleted = e.IsDeleted,
                IsRental = true
            });

            var dialog = _dialogService.Show<AddOrUpdate>("Update", parameters);
            var result = await dialog.Result;


            if (result.Data != null)
            {
                await httpContext.PutItem(result.Data as OutSourceDetailsDto, "api/OutSourceDetails/UpdateAsync");
                snackbar.Add("Updated Successfully", Severity.Success);
                await LoadData();
            }
        }

        /// <summary>
        /// Delete a OutSourceDetails - can't be undone
        /// </summary>
        private async Task DeleteAsync(OutSourceDetails e)
        {
            // ShowMessageBox yields a nullable bool, null when the box is dismissed without a
            // button.
            var passedConfirmation = await _dialogService.ShowMessageBox("Delete Confirmation", $"Deleting can not be undone!", yesText: "Delete!", cancelText: "Cancel");

            // Only an explicit "Delete!" click removes the record; cancel or dismissal does
            // nothing.
            if (passedConfirmation == true)
            {
                // The id is substituted into the route template, e.g. id 42 gives
                // "api/OutSourceDetails/DeleteAsync/42".
                await httpContext.DeleteItem("api/OutSourceDetails/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));
                await LoadData();
                snackbar.Add("Record Deleted", Severity.Success);
            }
        }
        protected override async Task OnInitializedAsync()
        {
            // Permissions are awaited before the list so they are in place when rows first render;
            // until then rolePermission holds its default instance.
            rolePermission = await httpContext.LoadPermissionData();
            await LoadData();
        }
        /// <summary>
        /// Replaces Elements with a fresh list from the API each time, so every change is shown
        /// only after this refetch.
        /// </summary>
        protected async Task LoadData()
        {
            // isVisible is true only while the fetch is in flight.
            isVisible = true;
            Elements = await httpContext.GetListItems<OutSourceDetails>("api/OutSourceDetails/GetListAsync");
            isVisible = false;
            // Forces a re-render so the reset flag and the new list show even when called outside
            // a UI event.
            StateHasChanged();
        }

        private void RowClicked(DataGridRowClickEventArgs<OutSourceDetails> args)
        {
            // Inserting at index 0 keeps the newest event first.
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
        }

        private void SelectedItemsChanged(HashSet<OutSourceDetails> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {JsonSerializer.Serialize(items)}");
        }

        public async Task UpdateOutSourceItemDetails(OutSourceDetails e)
        {
            // Opens a separate page for this record, with its id carried in the path.
            NavigationHelper.NavigateTo($"/masters/OutSources/UpdateOutSourceItemDetails/{e.Id.ToString()}");
        }

        /// <summary>
        /// Starts as an empty instance so it is never null before OnInitializedAsync replaces it.
        /// </summary>
        private RolePermission rolePermission = new RolePermission();

        private bool isVisible;
    }
}
