/*
 * Loads the state of the outward transaction page for creating, renewing, editing or deleting a
 * record. OnInitializedAsync awaits PopulateData, which first fetches settings, permissions and
 * dropdown lists. It then takes one of three paths. The renewal path uses values read from local
 * storage. The create path applies defaults from settings. The edit or delete path loads an
 * existing record by id. After that path it filters prices by material type, sets the outsource
 * selection and the hidden flags, and recalculates totals over `_items`.
 */
using Microsoft.AspNetCore.Components;
using NORDADEX.Shared.DTO;
using System.Collections.Generic;
using MudBlazor;
using NORDADEX.Client.Services;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.AspNetCore.Authorization;

namespace NORDADEX.Client.Pages.Transactions.Outward
{
    public partial class AddOrUpdate : ComponentBase
    {
        protected override async Task OnInitializedAsync() => await PopulateData();

        /// <summary>
        /// Populate data into Table
        /// </summary>
        public async Task PopulateData()
        {
            // Raising isVisible and rendering before the first await lets the busy state show
            // while the requests run; the end of the method clears it.
            isVisible = true;
            StateHasChanged();
            // Settings come first because the default prefix, the due-date offset and every flag
            // checked after the branch read from settingsViewModel.
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            rolePermission = await httpContext.LoadPermissionData();

            // Customer and user lists load before the branch because the renewal and edit paths
            // look up their selections in them.
            customerDetails = await httpContext.GetListItems<DropDownDTO>("api/DropDown/GetCustomerDD");
            outSourceDetails = await httpContext.GetListItems<DropDownDTO>("api/DropDown/GetOutSourceDD");
            userList = await httpContext.GetListItems<DropDownDTO>("api/DropDown/GetUserDetailsDD");

            // A non-empty type selects renewal and takes precedence, so id and delete are not read
            // in that case.
            if (!string.IsNullOrEmpty(type))
            {
                _breadcrumbItems.Add(new BreadcrumbItem("Bill Renewal", null, true, Icons.Material.Filled.Autorenew));
                // Convert.ToInt64 turns a null string into 0, which later fails the positive-id
                // check and leaves the selections unset.
                var customerId = await _localStorage.GetStringAsync("RenewalCustomerId");
                var siteLocationId = await _localStorage.GetStringAsync("RenewalSiteLocationId");
                var RenewalOutwardIds = await _localStorage.GetStringArrayAsync("RenewalOutwardIds");
                var typeOfMaterial = await _localStorage.GetStringAsync("RenewalTypeOfMaterial");

                InOutwardDetailDTO.Type = "OU";
                InOutwardDetailDTO.Prefix = settingsViewModel.OutwardPrefix;
                InOutwardDetailDTO.OutwardDate = DateTime.Now;
                // The due date keeps the current time of day: with OutwardDueDateDays 15 on the
                // 1st, it falls on the 16th.
                InOutwardDetailDTO.DueDate = DateTime.Now.AddDays(settingsViewModel.OutwardDueDateDays);
                InOutwardDetailDTO.CustomerId = Convert.ToInt64(customerId);
                InOutwardDetailDTO.SiteLocationId = Convert.ToInt64(siteLocationId);
                InOutwardDetailDTO.OutwardIds = RenewalOutwardIds;
                InOutwardDetailDTO.TypeOfMaterial = typeOfMaterial;
                // The prepared DTO is posted, and the response text is deserialized into the
                // renewal line items.
                var RenewalData = await httpContext.PostItem(InOutwardDetailDTO, $"api/OutwardTransaction/GetBulkRenewalData");

                _items = JsonConvert.DeserializeObject<List<InOutwardItemDTO>>(RenewalData.ToString());

                // The placeholders are filled by plain Replace, so customer 12 and site 4 give
                // ".../GetPriceListAsync/12/4".
                meterialMasters = await httpContext.GetListItems<MaterialPriceDTO>("api/MaterialMasters/GetPriceListAsync/{customerId}/{siteLocationId}".Replace("{customerId}", $"{InOutwardDetailDTO.CustomerId}").Replace("{siteLocationId}", $"{InOutwardDetailDTO.SiteLocationId}"));
                customerSites = await httpContext.GetListItems<DropDownDTO>("api/DropDown/GetSiteLocationDD");
                if (InOutwardDetailDTO.CustomerId > 0 && InOutwardDetailDTO.SiteLocationId > 0)
                {
                    // FirstOrDefault leaves a selection null when no dropdown entry has a matching
                    // Value.
                    SelectedCustomerDetail = customerDetails.FirstOrDefault(x => x.Value == InOutwardDetailDTO.CustomerId);
                    SelectedSiteLocationDetail = customerSites.FirstOrDefault(x => x.Value == InOutwardDetailDTO.SiteLocationId);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(id))
                {
                    _breadcrumbItems.Add(new BreadcrumbItem("Create", null, true, Icons.Material.Filled.Edit));
                    InOutwardDetailDTO.Type = "OU";
                    InOutwardDetailDTO.Prefix = settingsViewModel.OutwardPrefix;
                    InOutwardDetailDTO.OutwardDate = DateTime.Now;
                    InOutwardDetailDTO.DueDate = DateTime.Now.AddDays(settingsViewModel.OutwardDueDateDays);
                }
                else
                {
                    // The server copy replaces the whole DTO, so none of the create defaults apply
                    // here.
                    InOutwardDetailDTO = await httpContext.GetItem<InOutwardDetailDTO>("api/OutwardTransaction/GetAsync/{id}".Replace("{id}", id));
                    _items = InOutwardDetailDTO.InOutwardItemDTOs;
                    // A null ExtraInfoJson gives an empty list rather than null.
                    _scaffoldingItems = InOutwardDetailDTO.ExtraInfoJson != null ? JsonConvert.DeserializeObject<List<ExtraInfoJsonDTO>>(InOutwardDetailDTO.ExtraInfoJson) : new List<ExtraInfoJsonDTO>();

                    // Only the exact text "delete" gives read-only delete mode; any other value
                    // falls through to edit.
                    if (delete == "delete")
                    {
                        _breadcrumbItems.Add(new BreadcrumbItem("Delete", null, true, Icons.Material.Filled.Delete));
                        button = "Delete";
                        isReadOnly = true;
                    }
                    else
                    {
                        _breadcrumbItems.Add(new BreadcrumbItem("Edit", null, true, Icons.Material.Filled.Edit));
                        button = "Update";
                    }

                    meterialMasters = await httpContext.GetListItems<MaterialPriceDTO>("api/MaterialMasters/GetPriceListAsync/{customerId}/{siteLocationId}".Replace("{customerId}", $"{InOutwardDetailDTO.CustomerId}").Replace("{siteLocationId}", $"{InOutwardDetailDTO.SiteLocationId}"));
                    customerSites = await httpContext.GetListItems<DropDownDTO>("api/DropDown/GetSiteLocationDD");
                    if (InOutwardDetailDTO.CustomerId > 0 && InOutwardDetailDTO.SiteLocationId > 0)
                    {
                        SelectedCustomerDetail = customerDetails.FirstOrDefault(x => x.Value == InOutwardDetailDTO.CustomerId);
                        SelectedSiteLocationDetail = customerSites.FirstOrDefault(x => x.Value == InOutwardDetailDTO.SiteLocationId);
                    }

                    // A null AssignedTo compares false with > 0, so .Value is read only when it
                    // holds a value.
                    if (InOutwardDetailDTO.IsSignature && InOutwardDetailDTO.AssignedTo > 0)
                        SelectedUserDetails = userList.FirstOrDefault(x => x.Value == InOutwardDetailDTO.AssignedTo.Value);
                }
            }

            // The full list is kept in tempMeterialMasters, so the filter below narrows only
            // meterialMasters.
            tempMeterialMasters = meterialMasters;

            if (settingsViewModel.MaterialMasterShowTypeOfMaterialDropDown)
            {
                // A price is kept only when its TypeOfMaterial equals the transaction's exactly.
                meterialMasters = tempMeterialMasters.Where(x => x.TypeOfMaterial == InOutwardDetailDTO.TypeOfMaterial).ToList();

                StateHasChanged();
            }


            if (settingsViewModel.OutwardMaterialIncludeExcludeEligible || settingsViewModel.EveryInOutInsertIntoStockEntryInOut)
            {
                // A null selection makes the comparison false, so only an existing selection with
                // Value 0 is replaced.
                if (SelectedOutSourceDetails?.Value == 0)
                {
                    SelectedOutSourceDetails = outSourceDetails.FirstOrDefault();
                }
            }


            if (settingsViewModel.OutwardMaterialIncludeExcludeEligible || InOutwardDetailDTO.IsMonthlyBill)
            {
                OutSourceHidden = true;
            }
            else
            {
                OutSourceHidden = false;
            }


            // The comparison is exact, so feet stay visible only for "Pieces"; a null type hides
            // them.
            if (InOutwardDetailDTO.TypeOfMaterial != "Pieces")
            {
                FeetHidden = true;
            }
            else
            {
                FeetHidden = false;
            }

            // With this setting on, the first outsource entry overrides any earlier selection,
            // including the one made above.
            if (settingsViewModel.EveryInOutInsertIntoStockEntryInOut)
            {
                if (outSourceDetails.Any())
                {
                    SelectedOutSourceDetails = outSourceDetails.FirstOrDefault();
                }
            }

            // Totals run after every branch so they reflect the renewal, loaded or empty items.
            AutoCalculateEstimateValue(_items);
            AutoCalculateLoadingCharges(_items);
            isVisible = false;
            StateHasChanged();
        }
    }
}
