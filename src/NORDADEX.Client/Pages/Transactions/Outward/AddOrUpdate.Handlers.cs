/*
 * Drives the outward transaction form: it filters the autocomplete lists, merges separate date and
 * time picks, creates site locations and customers through dialogs, loads stock when a material is
 * picked, splits a quantity into included and excluded parts, and submits the record to the add,
 * update, renewal or delete endpoint. The handlers share InOutwardDetailDTO, _items,
 * _scaffoldingItems, the selected dropdown entries and the Qty, Rate, Stock, Include and Exclude
 * fields. MaterialHasChage sets Stock and IncludeEligible, and QtyChange then reads them, so the
 * material has to be picked before the quantity is edited. Estimate value and loading charges are
 * recomputed from _items after material or quantity changes and again just before submitting.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using NORDADEX.Client.Pages.Masters.Customers;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
namespace NORDADEX.Client.Pages.Transactions.Outward
{
    public partial class AddOrUpdate
    {
        bool success;
        /// <summary>
        /// Set true while a request or list update runs and false once it finishes, in the submit,
        /// customer, site and scaffolding handlers.
        /// </summary>
        private bool isVisible;
        /// <summary>
        /// When true, QtyChange counts the quantity as Include, capped at Stock. MaterialHasChage
        /// sets it true only on the include/exclude stock path and only when the material has stock
        /// above zero.
        /// </summary>
        private bool IncludeEligible = false;
        /// <summary>
        /// Starts true. It is cleared only on the same include/exclude path when the selected
        /// material has stock.
        /// </summary>
        private bool IncludeDisable = true;
        private decimal Qty = 0;
        private decimal Rate = 0;
        private decimal Feet = 0;
        /// <summary>
        /// Stock and BookingStock are filled from the server when a material is picked. They go
        /// back to zero when the outsource selection changes.
        /// </summary>
        private decimal Stock = 0;
        private decimal BookingStock = 0;
        /// <summary>
        /// Include and Exclude split Qty between stock-backed and non-stock quantity. For example,
        /// with Stock 5 and eligibility on, a Qty of 3 gives Include 3 and Exclude 0.
        /// </summary>
        private decimal Include = 0;
        private decimal Exclude = 0;
        /// <summary>
        /// Can become null, because OutSourceIdHasChage and TypeOfMaterialValueChanged both clear
        /// it.
        /// </summary>
        MaterialPriceDTO SelectedMeterialMaster = new MaterialPriceDTO();
        #region Autocomplete MeterialMaster
        /// <summary>
        /// Returns the materials whose MaterialName contains the typed text, ignoring case, sorted
        /// by name. Empty or whitespace input returns the whole list, also sorted.
        /// </summary>
        private async Task<IEnumerable<MaterialPriceDTO>> MeterialSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return meterialMasters.Where(x => x.MaterialName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.MaterialName).ToList();
            }
            return meterialMasters.OrderBy(x => x.MaterialName).ToList();
        }

        DropDownDTO SelectedCustomerDetail = new DropDownDTO();
        #endregion
        #region Autocomplete CustomerDetails
        /// <summary>
        /// Matches the typed text anywhere in Text, ignoring case. Unlike the material and
        /// outsource searches, the list keeps its source order.
        /// </summary>
        private async Task<IEnumerable<DropDownDTO>> CustomerSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return customerDetails.Where(x => x.Text.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return customerDetails.ToList();
        }
        #endregion

        DropDownDTO SelectedUserDetails = new DropDownDTO();
        #region Autocomplete Users
        /// <summary>
        /// Works the same way as the customer search, but over userList, with no sorting.
        /// </summary>
        private async Task<IEnumerable<DropDownDTO>> UserSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return userList.Where(x => x.Text.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return userList.ToList();
        }
        #endregion
        DropDownDTO SelectedSiteLocationDetail = new DropDownDTO();
        #region Autocomplete SiteLocations
        /// <summary>
        /// Searches customerSites, which is reloaded after a new site is created and after the
        /// customer changes.
        /// </summary>
        private async Task<IEnumerable<DropDownDTO>> SiteLocationSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return customerSites.Where(x => x.Text.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return customerSites.ToList();
        }
        #endregion


        #region Autocomplete OutSourceDetails

        DropDownDTO SelectedOutSourceDetails = new DropDownDTO();
        /// <summary>
        /// Filters like the other searches, but sorts by Text both when filtered and when
        /// unfiltered.
        /// </summary>
        private async Task<IEnumerable<DropDownDTO>> OutSourceDetailsSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return outSourceDetails.Where(x => x.Text.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.Text).ToList();
            }
            return outSourceDetails.OrderBy(x => x.Text).ToList();
        }
        #endregion
        #region time picker
        public TimeSpan? TimeS { set; get; } 
        void OpenTimer() => TimePicket?.OpenAsync();
        /// <summary>
        /// Keeps the calendar day of OutwardDate, replaces its hour and minute with the picked
        /// time, and sets seconds to zero. For example, a pick of 14:35:50 gives 14:35:00 on the
        /// same day. HasValue is checked first, so the TimeSpan.Zero fallback is never used.
        /// </summary>
        void AddTimeToDatetime()
        {
            if (TimeS.HasValue)
            {
                var time = TimeS ?? TimeSpan.Zero;
                InOutwardDetailDTO.OutwardDate = new DateTime(InOutwardDetailDTO.OutwardDate.Year, InOutwardDetailDTO.OutwardDate.Month, InOutwardDetailDTO.OutwardDate.Day, time.Hours, time.Minutes, 0);
                StateHasChanged();
            }
        }
        #endregion

        #region timer picker DD
        public TimeSpan? TimeSDD { set; get; } 
        void OpenTimerDD() => TimePicketDD?.OpenAsync();
        /// <summary>
        /// Does the same for DueDate, but only when both a time is picked and DueDate already has a
        /// value. Otherwise nothing changes.
        /// </summary>
        void AddTimeToDatetimeDD()
        {
            if (TimeSDD.HasValue && InOutwardDetailDTO.DueDate.HasValue)
            {
                var time = TimeSDD ?? TimeSpan.Zero;
                InOutwardDetailDTO.DueDate = new DateTime(InOutwardDetailDTO.DueDate.Value.Year, InOutwardDetailDTO.DueDate.Value.Month, InOutwardDetailDTO.DueDate.Value.Day, time.Hours, time.Minutes, 0);
                StateHasChanged();
            }
        }
        #endregion

        /// <summary>
        /// id is placed into the delete URL on submit. type set to "renewal" sends the submit to
        /// the renewal endpoint, ahead of any button check.
        /// </summary>
        [Parameter]
        public string id { get; set; }
        [Parameter]
        public string delete { get; set; }
        [Parameter]
        public string type { get; set; }
        /// <summary>
        /// Set by TypeOfMaterialValueChanged: true for any type other than "Pieces".
        /// </summary>
        public bool FeetHidden { get; set; }

        /// <summary>
        /// Follows the include/exclude eligibility setting each time the material type changes.
        /// </summary>
        public bool OutSourceHidden { get; set; }

        public void FormClick()
        {

        }
        /// <summary>
        /// Opens the site dialog with an empty SiteLocations. If data comes back, it posts it,
        /// reloads the full site dropdown so the new entry shows, and confirms. A dialog closed
        /// without data changes nothing.
        /// </summary>
        public async Task CreateAsync()
        {
            var parameters = new DialogParameters();
            parameters.Add("siteLocation", new SiteLocations());
            var dialog = _dialogService.Show<AddSiteLocationDialog>("New Site Location", parameters);
            var result = await dialog.Result;
            if (result.Data != null)
            {
                await httpContext.PostItem((result.Data as SiteLocations), "api/SiteLocations/AddAsync");
                customerSites = await httpContext.GetListItems<DropDownDTO>("api/DropDown/GetSiteLocationDD");
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }
        public async Task CreateCustomerAsync()
        {
            var parameters = new DialogParameters();
            // The dialog opens with these fields already filled and site-wise billing turned on,
            // so the user only has to enter the remaining details.
            parameters.Add("customerDetailsDto", new CustomerDetailsDto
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
                BookPageNo = "NA"
            });
            // Uses the fully qualified name because this page class is also called AddOrUpdate.
            var dialog = _dialogService.Show<Masters.Customers.AddOrUpdate>("Create", parameters);
            var result = await dialog.Result;
            if (result.Data != null)
            {
                // Posts the returned customer, then reloads the customer dropdown so the new entry
                // can be selected.
                await httpContext.PostItem((result.Data as CustomerDetailsDto), "api/CustomerDetails/AddAsync");
                customerDetails = await httpContext.GetListItems<DropDownDTO>("api/DropDown/GetCustomerDD");
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }
        public void DateChanged(string value)
        {
            // Text that matches none of Constants.DateFormats under the invariant culture is
            // ignored, and no message is shown.
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result))
            {
                // A date later than DueDate is rejected with an error and the old date stays. If
                // DueDate is null, the lifted comparison is false, so the date is accepted.
                if (result > InOutwardDetailDTO.DueDate)
                {
                    snackbar.Add("Outward Date and DueDate Range wrong.!", Severity.Error);
                }
                else
                {
                    InOutwardDetailDTO.OutwardDate = result;
                    // For monthly bills, the due date is kept equal to the new outward date.
                    if (InOutwardDetailDTO.IsMonthlyBill)
                    {
                        InOutwardDetailDTO.DueDate = InOutwardDetailDTO.OutwardDate;
                    }
                }
            }
        }
        public void DueDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result))
            {
                // Rejects a due date earlier than OutwardDate. An equal date is accepted.
                if (InOutwardDetailDTO.OutwardDate > result)
                {
                    snackbar.Add("Outward Date and DueDate Range wrong.!", Severity.Error);
                }
                else
                {
                    InOutwardDetailDTO.DueDate = result;
                }
            }
        }
        /// <summary>
        /// Stock depends on the outsource and material pair, so changing the outsource clears the
        /// chosen material along with its quantity, rate and stock figures.
        /// </summary>
        public void OutSourceIdHasChage(DropDownDTO selectedOutsourceDetails)
        {
            SelectedOutSourceDetails = selectedOutsourceDetails;
            SelectedMeterialMaster = null;
            Qty = 0;
            Rate = 0;
            Stock = 0;
            BookingStock = 0;
            StateHasChanged();
        }
        public void UserHasChanged(DropDownDTO dropDown)
        {
            SelectedUserDetails = dropDown;
            // The assigned user is stored as the dropdown entry's Value.
            InOutwardDetailDTO.AssignedTo = dropDown.Value;
            StateHasChanged();
        }
        /// <summary>
        /// Copies Feet and Rate from the chosen material and keeps additionalInfoJson only for
        /// column-box materials. It then takes one of three stock paths chosen by
        /// settingsViewModel, and finally recomputes the totals.
        /// </summary>
        public async Task MaterialHasChage(MaterialPriceDTO meterialMaster)
        {
            SelectedMeterialMaster = meterialMaster;
            Feet = meterialMaster.Feet;
            Rate = meterialMaster.Rate;
            additionalInfoJson = SelectedMeterialMaster.IsColumnBox ? SelectedMeterialMaster.AdditionalInfoJson1 : null;
            // On the include/exclude path, the server's balance Qty for the material becomes
            // Stock. A null response leaves Stock at its previous value.
            if (settingsViewModel.OutwardMaterialIncludeExcludeEligible && !settingsViewModel.EveryInOutInsertIntoStockEntryInOut)
            {
                var result = await httpContext.PostItem(new BalanceMaterialRequestcs
                {
                    MaterialId = meterialMaster.Id
                }, "api/OutwardTransaction/GetStockDetailsAsync");
                if (result is not null)
                {
                   var BalanceModel = JsonConvert.DeserializeObject<BalanceMaterialList>(result.ToString());
                    Stock = BalanceModel.Qty;
                    StateHasChanged();
                }
            }
            if (settingsViewModel.OutwardMaterialIncludeExcludeEligible && !settingsViewModel.EveryInOutInsertIntoStockEntryInOut)
            {
                // With stock available, the material defaults to one included unit. Without stock,
                // it defaults to one excluded unit and the include option is disabled. Qty itself
                // is not set on this path.
                if (Stock > 0)
                {
                    IncludeEligible = true;
                    Include = 1;
                    Exclude = 0;
                    IncludeDisable = false;
                    StateHasChanged();
                }
                else
                {
                    IncludeEligible = false;
                    Include = 0;
                    Exclude = 1;
                    IncludeDisable = true;
                    StateHasChanged();
                }
            }
            else if (settingsViewModel.EveryInOutInsertIntoStockEntryInOut && SelectedOutSourceDetails is not null)
            {
                var stockModel = await httpContext.GetItem<StockDetails>("api/OutwardTransaction/GetStockDetailsAsync/{outsourceid}/{materialid}".Replace("{outsourceid}", SelectedOutSourceDetails.Value.ToString()).Replace("{materialid}", meterialMaster.Id.ToString()));
                if (stockModel is not null)
                {
                    Stock = stockModel.ClosingStock;
                    BookingStock = stockModel.BookingStock;
                    Qty = stockModel.ClosingStock - stockModel.BookingStock > 0 ? 1 : 0; ;
                    StateHasChanged();
                }
                else
                {
                    Stock = 0;
                    BookingStock = 0;
                    Qty = 0;
                    StateHasChanged();
                }
                // Also loads the per-material stock detail rows into stockDetailDTOs, whatever the
                // pair lookup returned.
                var stockDetailDTO = await httpContext.GetListItems<StockDetailDTO>("api/OutwardTransaction/GetStockDetailsAsync/{materialid}".Replace("{materialid}", meterialMaster.Id.ToString()));
                stockDetailDTOs = stockDetailDTO;
            }
            else
            {
                IncludeEligible = false;
                Include = 0;
                Exclude = 1;
                IncludeDisable = true;
                Qty = 1;
                StateHasChanged();
            }
            // The totals are recomputed from _items, not from the pending Qty.
            AutoCalculateEstimateValue(_items);
            AutoCalculateLoadingCharges(_items);
        }
        /// <summary>
        /// With eligibility on, Include becomes the smaller of qty and Stock. For example, Stock 4
        /// and qty 6 give Include 4 and a warning. Exclude stays zero in both cases. With
        /// eligibility off, the whole qty is excluded.
        /// </summary>
        public void QtyChange(decimal qty)
        {
            Qty = qty;
            if (IncludeEligible)
            {
                if (qty <= Stock && Stock >= 0)
                {
                    Include = qty;
                    Exclude = 0;
                }
                else
                {
                    Include =Stock;
                    Exclude = 0;
                    snackbar.Add($"Stock Only {Stock} But you tring {qty} not allowed.", Severity.Warning);
                }

            }
            else
            {
                Exclude = qty;
                Include = 0;
                // The warning shows when no outsource is selected or its Value is zero or less: a
                // null selection makes the lifted comparison false. Qty is still kept.
                if (!(SelectedOutSourceDetails?.Value > 0))
                {
                    snackbar.Add("Out Source Selection mandatory", Severity.Warning);

                }
            }
            AutoCalculateEstimateValue(_items);
            AutoCalculateLoadingCharges(_items);
            StateHasChanged();
        }

        #region Cancel
        void Cancel()
        {
            NavigationHelper.NavigateTo(redirectURL);
        }
        #endregion
        /// <summary>
        /// Recomputes the totals, attaches the items, and fills ExtraInfoJson with the serialized
        /// scaffolding rows only for scaffolding records that have rows. Otherwise it stays null.
        /// </summary>
        private async void OnValidSubmit(EditContext context)
        {
            isVisible = true;
            AutoCalculateEstimateValue(_items);
            AutoCalculateLoadingCharges(_items);
            StateHasChanged();
            InOutwardDetailDTO.InOutwardItemDTOs = _items;
            InOutwardDetailDTO.ExtraInfoJson = null;
            if (InOutwardDetailDTO.IsScaffolding && _scaffoldingItems.Any())
            {
                InOutwardDetailDTO.ExtraInfoJson = JsonConvert.SerializeObject(_scaffoldingItems);
            }
            success = true;
            // Renewal is checked before the button, so a renewal page never reaches update or
            // delete. Renewal posts without the empty-list check.
            if (type == "renewal")
            {
                await httpContext.PostItem(InOutwardDetailDTO, "api/OutwardTransaction/RenewalAsync");
                snackbar.Add("Added Successfully.!", Severity.Success);
            }
            else if (button == "Update")
            {
                // Update and add refuse to send when both the item list and the scaffolding list
                // are empty.
                if (_items.Any() || _scaffoldingItems.Any())
                {
                    await httpContext.PutItem(InOutwardDetailDTO, "api/OutwardTransaction/UpdateAsync");
                    snackbar.Add("Updated Successfully.!", Severity.Success);
                }
                else
                {
                    snackbar.Add("Empty data not updated.! please check properly", Severity.Error);
                }
            }
            else if (button == "Delete")
            {
                // Delete uses the route id and does not look at the lists.
                await httpContext.DeleteItem("api/OutwardTransaction/DeleteAsync/{id}".Replace("{id}", id));
                snackbar.Add("Deleted Successfully.!", Severity.Success);
            }
            else
            {
                if (_items.Any() || _scaffoldingItems.Any())
                {
                    await httpContext.PostItem(InOutwardDetailDTO, "api/OutwardTransaction/AddAsync");
                    snackbar.Add("Added Successfully.!", Severity.Success);
                }
                else
                {
                    snackbar.Add("Empty data not allow to submit.! please check properly", Severity.Error);
                }
            }
            isVisible = false;
            StateHasChanged();
            // The page navigates away only when some item or scaffolding row exists, so an empty
            // form stays open to show its error.
            if (_items.Any() || _scaffoldingItems.Any())
            {
                Cancel();
            }
        }

        #region create
        void AddScaffoldingItem()
        {
            isVisible = true;
            StateHasChanged();
            // A row needs Info1 and an Amount above zero. The values are copied into a new DTO, so
            // replacing the form's instance afterwards leaves the added row unchanged.
            if (extraInfoJsonDTO.Info1 != null && extraInfoJsonDTO.Amount > 0)
            {
                _scaffoldingItems.Add(new ExtraInfoJsonDTO
                {
                    Info1 = extraInfoJsonDTO.Info1,
                    Info2 = extraInfoJsonDTO.Info2,
                    Info3 = extraInfoJsonDTO.Info3,
                    Amount = extraInfoJsonDTO.Amount
                });
                StateHasChanged();
                extraInfoJsonDTO = new ExtraInfoJsonDTO();
                snackbar.Add("Items added.!", Severity.Success);
            }
            else
            {
                snackbar.Add("Items not added check description or amount fields.!", Severity.Error);
            }
            isVisible = false;
            StateHasChanged();
        }
        #endregion
        /// <summary>
        /// Stores the customer, reloads the site dropdown and then reloads the materials, with the
        /// busy flag set for the whole sequence.
        /// </summary>
        private async Task CustomerHasChanged(DropDownDTO customerDetail)
        {
            isVisible = true;
            StateHasChanged();
            InOutwardDetailDTO.CustomerId = customerDetail.Value;
            SelectedCustomerDetail = customerDetail;
            StateHasChanged();
            customerSites = await httpContext.GetListItems<DropDownDTO>("api/DropDown/GetSiteLocationDD");
            await MaterialLoad();
            isVisible = false;
            StateHasChanged();
        }
        /// <summary>
        /// Stores the site and then reloads the materials for the new customer and site
        /// combination.
        /// </summary>
        private async Task SiteLocationHasChanged(DropDownDTO siteLocation)
        {
            isVisible = true;
            InOutwardDetailDTO.SiteLocationId = siteLocation.Value;
            SelectedSiteLocationDetail = siteLocation;
            StateHasChanged();
            await MaterialLoad();
            isVisible = false;
            StateHasChanged();
        }
        private async Task IncludeExcludeValueChanged(bool include)
        {
        }
        private void TypeOfMaterialValueChanged(string value)
        {
            InOutwardDetailDTO.TypeOfMaterial = value;
            // Any type other than "Pieces" turns off monthly billing and hides Feet.
            if (value != "Pieces")
            {
                InOutwardDetailDTO.IsMonthlyBill = false;
                FeetHidden = true;
            }
            else
            {
                FeetHidden = false;
            }
            if (settingsViewModel.OutwardMaterialIncludeExcludeEligible)
            {
                OutSourceHidden = true;
            }
            else
            {
                OutSourceHidden = false;
            }
            // The material list is cut down to exact type matches. The totals look up prices in
            // this same list, so items of any other type add nothing to them.
            meterialMasters = tempMeterialMasters.Where(x => x.TypeOfMaterial == value).ToList();
            SelectedMeterialMaster = null;
            // Resets the entry row to a fresh state: no material, Qty 1, Rate 0, Feet 1 and no
            // extra info.
            Qty = 1; ;
            Rate = 0;
            Feet = 1;
            additionalInfoJson = null;
            StateHasChanged();
        }
        #region InvoiceLoad
        /// <summary>
        /// Asks the server for balance material for the current customer and site, from a fixed
        /// early start date up to now. Each balance row becomes an item whose Qty and OriginalQty
        /// both start at the balance.
        /// </summary>
        async Task<List<InOutwardItemDTO>> InvoiceLoad(long outwardId = 0)
        {
            try
            {
                List<InOutwardItemDTO> inOutwardItemDTOs = new List<InOutwardItemDTO>();
                DateTime first = new(1990, 1, 1);
                DateTime last = DateTime.Now;

                var result = await httpContext.PostItem(new BalanceMaterialRequestcs
                {

                    CustomerId = InOutwardDetailDTO.CustomerId,
                    SiteLocationId = InOutwardDetailDTO.SiteLocationId,
                    FromDate = first,
                    ToDate = last,
                    BalanceMaterial = true,
                    OutwardId = outwardId
                }, "api/OutwardTransaction/GetBalanceListAsync");
                if (result is not null)
                {
                    var balanceMaterialList = JsonConvert.DeserializeObject<List<BalanceMaterialList>>(result.ToString());
                    return balanceMaterialList.Select(x => new InOutwardItemDTO
                    {
                        MaterialName = x.MaterialName,
                        MaterialId = x.MaterialId,
                        Qty = x.Qty,
                        OriginalQty = x.Qty,
                        ManualRate = x.PerDayRate,
                        OutSourceCompanyName = x.OutSourceCompanyName ?? "Internal Stock",
                        OutSourceId =x.OutSourceId
                    }).ToList();
                }
                // A null response yields an empty list. Exceptions are rethrown to the caller.
                return new List<InOutwardItemDTO>();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region AutoCalculateEstimateValue
        /// <summary>
        /// Sums EstimateValue times Qty over the given items. Items whose material is not found, or
        /// whose EstimateValue is null, add zero. For example, 50×3 plus 20×2 gives 190. The result
        /// overwrites the DTO's EstimateValue, even with 0 for an empty list, but only when both
        /// settings are on.
        /// </summary>
        public void AutoCalculateEstimateValue(List<InOutwardItemDTO> _items)
        {
            decimal amount = 0;
            if (settingsViewModel.MaterialMasterEstimateValueInputBox && settingsViewModel.OutwardMaterialAutoCalculateEstimateValue)
            {
                foreach (var item in _items)
                {
                    MaterialPriceDTO materialPriceDTO = meterialMasters.Where(x => x.Id == item.MaterialId).FirstOrDefault();
                    if (materialPriceDTO is not null)
                    {
                        var amount1 = materialPriceDTO.EstimateValue ?? 0;
                        amount += amount1 * item.Qty;
                    }
                }
                InOutwardDetailDTO.EstimateValue = amount;
                StateHasChanged();
            }
        }
        #endregion
        #region AutoCalculateLoadingCharges
        /// <summary>
        /// Works the same way for LoadingCharges, but it also requires the record's own
        /// IsAutoCalculateLoadingCharges flag. For example, rates of 5×4 and 2×1 give 22. When any
        /// of the three flags is off, the current value is left alone.
        /// </summary>
        public void AutoCalculateLoadingCharges(List<InOutwardItemDTO> _items)
        {
            decimal amount = 0;
            if (settingsViewModel.MaterialMasterLoadingChargesInputBox && settingsViewModel.OutwardMaterialAutoCalculateLoadingCharges && InOutwardDetailDTO.IsAutoCalculateLoadingCharges)
            {
                foreach (var item in _items)
                {
                    MaterialPriceDTO materialPriceDTO = meterialMasters.Where(x => x.Id == item.MaterialId).FirstOrDefault();
                    if (materialPriceDTO is not null)
                    {
                        var amount1 = materialPriceDTO.LoadingCharges ?? 0;
                        amount += amount1 * item.Qty;
                    }
                }
                InOutwardDetailDTO.LoadingCharges = amount;
                StateHasChanged();
            }
        }
        #endregion
    }
}
