/*
 * Lists godown records, which are OutSourceDetails entries flagged IsGoDown, and lets the user
 * create, edit and delete them. On start-up it loads the role permissions first, then the list.
 * Create and Update open the AddOrUpdate dialog with a prefilled DTO, send the DTO the dialog
 * returns by POST or PUT, and then reload the list. Delete asks for confirmation, sends a DELETE
 * request and reloads. The grid uses the quick-filter and sort-key lambdas, and row and selection
 * events are logged into a list, newest first.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System.Text.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using System.Net.Http;
using Microsoft.AspNetCore.SignalR.Client;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Linq;

namespace NORDADEX.Client.Pages.Masters.Godown
{
    [Authorize]
    [Microsoft.AspNetCore.Components.RouteAttribute("/masters/godown/index")]
    public partial class Index
    {
        [Inject]
        NavigationManager NavigationHelper { get; set; }
        [Inject]
        private ISnackbar snackbar { get; set; }
        [Inject]
        private HttpClientBase httpContext { get; set; }
        [Inject]
        private IDialogService _dialogService { get; set; }

        /// <summary>
        /// The last two breadcrumbs pass raw SVG markup as their icon instead of a named icon
        /// constant.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
        {
            new(
                "Home",
                href: "#",
                icon: Icons.Material.Filled.Home),
            new(
                "Master",
                href: "#",
                icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
            new(
                "Godown",
                href: "#",
                icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 7V3H2v18h20V7H12zM6 19H4v-2h2v2zm0-4H4v-2h2v2zm0-4H4V9h2v2zm0-4H4V5h2v2zm4 12H8v-2h2v2zm0-4H8v-2h2v2zm0-4H8V9h2v2zm0-4H8V5h2v2zm10 12h-8v-2h2v-2h-2v-2h2v-2h-2V9h8v10zm-2-8h-2v2h2v-2zm0 4h-2v2h2v-2z\"/>")
        };
        /// <summary>
        /// Starts as an empty list so the grid can render before the first load, and LoadData
        /// replaces the whole list.
        /// </summary>
        private IEnumerable<OutSourceDetails> Elements = new List<OutSourceDetails>();
        private List<string> _events = new();
        private string _searchString;
        bool _sortNameByLength;
        /// <summary>
        /// Set to true only while LoadData waits for the list request.
        /// </summary>
        private bool isVisible;
        /// <summary>
        /// Created up front so the markup can read it before OnInitializedAsync has loaded the real
        /// permissions.
        /// </summary>
        public RolePermission rolePermission= new RolePermission();

        private async Task CreateAsync()
        {
            // A new record starts with "NA" in its text fields, State set to "Tamil Nadu" and
            // IsGoDown set to true, so it appears in this godown list.
            var parameters = new DialogParameters()
        {
            { "outSourceDetailsDto", new OutSourceDetailsDto(){ Address1="NA",Address2="NA", ContactPerson="NA", ContactNumber="NA", CustomerSiteWiseBillGenerator = true,  Gst="NA", ReferralAddress="NA", ReferralName="NA" , ReferralNumber="NA" , State="Tamil Nadu" , BookPageNo="NA", SupplierPhotoUrl="NA", AadharPhotoUrl= "NA" , AadharNumber = "NA", IsGoDown = true}  }
        };
            // A null Data means the dialog was cancelled, and in that case nothing is sent.
            var result = await _dialogService.Show<AddOrUpdate>("Create", parameters).Result;
            if (result.Data != null)
            {
                var result1 = await httpContext.PostItem(result.Data as OutSourceDetailsDto, "api/OutSourceDetails/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }
        public async Task UpdateAsync(OutSourceDetails obj)
        {
            // Copies the row's fields into a fresh DTO and forces IsGoDown to true; any DTO field
            // not listed here keeps its default value.
            var parameters = new DialogParameters()
        {
            { "outSourceDetailsDto", new OutSourceDetailsDto(){ id = obj.Id,  CompanyName = obj.CompanyName,  ContactNumber = obj.ContactNumber,  Address1 = obj.Address1,  Address2 = obj.Address2, ContactPerson = obj.ContactPerson, Gst = obj.Gst, State = obj.State, ReferralName = obj.ReferralName, ReferralNumber = obj.ReferralNumber,  ReferralAddress = obj.ReferralAddress , BookPageNo = obj.BookPageNo , SupplierPhotoUrl = obj.SupplierPhotoUrl ,AadharPhotoUrl = obj.AadharPhotoUrl , AadharNumber = obj.AadharNumber , IsAllBranch = obj.IsAllBranch ,IsGoDown = true , IsActive = obj.IsActive , IsDeleted = obj.IsDeleted }  }
        };
            var result = await _dialogService.Show<AddOrUpdate>("Update", parameters).Result;
            if (result.Data != null)
            {
                var result1 = await httpContext.PutItem(result.Data as OutSourceDetailsDto, "api/OutSourceDetails/UpdateAsync");
                snackbar.Add("Updated Successfully", Severity.Success);
                await LoadData();
            }
        }
        private async Task DeleteAsync(OutSourceDetails obj)
        {
            // The result is a nullable bool, so both a dismissed box (null) and Cancel (false)
            // skip the delete.
            bool? result = await _dialogService.ShowMessageBox(
    "Delete Confirmation",
    "Deleting can not be undone!",
    yesText: "Delete!", cancelText: "Cancel");


            if (result == true)
            {
                // Puts the record id into the route template, so an Id of 42 gives
                // "api/OutSourceDetails/DeleteAsync/42".
                var data = await httpContext.DeleteItem("api/OutSourceDetails/DeleteAsync/{id}".Replace("{id}", obj.Id.ToString()));
                await LoadData();
                snackbar.Add("Record Deleted", Severity.Success);
            }
        }


        /// <summary>
        /// Returns the sort key: the name's length when _sortNameByLength is set (for example
        /// "North Depot" gives 11), and the name itself otherwise.
        /// </summary>
        private Func<OutSourceDetailsDto, object> _sortBy => x =>
        {
            if (_sortNameByLength)
                return x.CompanyName.Length;
            return x.CompanyName;
        };
        /// <summary>
        /// An empty or whitespace search matches every row. Name and contact number are matched
        /// ignoring case; the last check uses the joined name, number and contact person with the
        /// default case-sensitive Contains.
        /// </summary>
        private Func<OutSourceDetails, bool> _quickFilter => x =>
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
      

        protected override async Task OnInitializedAsync()
        {
            // Permissions come before the data, and StateHasChanged lets markup that depends on
            // them update before the list request finishes.
            rolePermission = await httpContext.LoadPermissionData();
            StateHasChanged();
            await LoadData();
        }
        protected async Task LoadData()
        {
            isVisible = true;
            Elements = await httpContext.GetListItems<OutSourceDetails>("api/OutSourceDetails/GetGoDownListAsync");
            isVisible = false;
            StateHasChanged();
        }

        private void RowClicked(DataGridRowClickEventArgs<OutSourceDetails> args)
        {
            // Inserting at index 0 keeps the newest event first; the whole clicked row is
            // serialized to JSON.
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }

        private void SelectedItemsChanged(HashSet<OutSourceDetails> items)
        {
            // Serializes the full current selection set each time it changes.
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
        }

    }
}
