/*
 * Adds the currently selected material as a line in the outward item list, using one of three
 * paths chosen by the settings. When include/exclude eligibility is off, the line is appended
 * directly with no checks. Otherwise, a stock-checked path keyed by material and outsource is
 * used, or an Include/Exclude path, where Exclude fetches a per-day outsource rate over HTTP.
 * After any path the entry fields are reset, and estimate and loading charges are recalculated
 * over the whole list.
 */
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Enums;
using NORDADEX.Shared.Models;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Authorization;
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Client.Pages.Transactions.Outward
{
    [Authorize]
    [Route("/transactions/outward/addorupdate/{id}")]
    [Route("/transactions/outward/addorupdate")]
    [Route("/transactions/outward/addorupdate/{delete}/{id}")]
    [Route("/transactions/outward/addorupdaterenewal/{type}")]


    public partial class AddOrUpdate : ComponentBase
    {
        /// <summary>
        /// Reads and changes page state directly (_items, the selected material, quantities, stock
        /// figures). The only await is the outsource-details fetch in the Exclude branch.
        /// </summary>
        private async void AddItem()
        {
            isVisible = true;
            // Forces a render so the isVisible change shows before the line is built, not only
            // when the handler finishes.
            StateHasChanged();
            if (!settingsViewModel.OutwardMaterialIncludeExcludeEligible)
            {
                // Plain path with no duplicate or stock check: each call appends a new line, even
                // for a material already listed, with IsExclude false and no outsource.
                _items.Add(new InOutwardItemDTO
                {
                    MaterialId = SelectedMeterialMaster.Id,
                    Qty = Qty,
                    OriginalRate = SelectedMeterialMaster.OriginalRate,
                    ManualRate = Rate,
                    MaterialName = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id).FirstOrDefault()?.MaterialName,
                    Feet = Feet,
                    IsEdit = true,
                    IsDelete = true,
                    IsExclude = false,
                    AdditionInformationJson = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id && x.IsColumnBox).FirstOrDefault()?.AdditionalInfoJson1
                });


                // Resets the inputs so the next entry starts from Feet 1 and Qty 0.
                SelectedMeterialMaster = null;
                Feet = 1;
                Qty = 0;
                isVisible = false;

                StateHasChanged();
                snackbar.Add("Items added.!", Severity.Success);
            }
            else
            {
                if (settingsViewModel.EveryInOutInsertIntoStockEntryInOut)
                {
                    // Sums Qty over lines already listed for the same material and outsource, so
                    // quantity already taken counts against stock. Example: Stock 100,
                    // BookingStock 20 and an existing 50 leave 30, so Qty 40 is rejected and Qty
                    // 30 passes.
                    var result = _items.Where(x => x.MaterialId == SelectedMeterialMaster?.Id && x.OutSourceId == SelectedOutSourceDetails?.Value).Select(x => x.Qty).Sum();
                    if ((Stock - BookingStock - result) < Qty)
                    {
                        snackbar.Add("The Stock is Out of Quantity or Please Add a Valid Stock", Severity.Error);
                    }
                    else
                    {
                        // Duplicates are keyed on the material plus outsource pair, so the same
                        // material with a different outsource adds a separate line.
                        if (!_items.Any(x => x.MaterialId == SelectedMeterialMaster?.Id && x.OutSourceId == SelectedOutSourceDetails?.Value))
                        {
                            _items.Add(new InOutwardItemDTO
                            {
                                MaterialId = SelectedMeterialMaster.Id,
                                OriginalRate = SelectedMeterialMaster.OriginalRate,
                                OriginalQty = Exclude,
                                Qty = Qty,
                                ManualRate = Rate,
                                MaterialName = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id).FirstOrDefault()?.MaterialName,
                                Feet = Feet,
                                IsExclude = true,
                                IsDelete = true,
                                IsEdit = true,
                                OutSourceId = SelectedOutSourceDetails?.Value,
                                OutSourceCompanyName = outSourceDetails.Where(x => x.Value == SelectedOutSourceDetails?.Value).FirstOrDefault()?.Text,
                                AdditionInformationJson = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id && x.IsColumnBox).FirstOrDefault()?.AdditionalInfoJson1
                            });
                            snackbar.Add("Items added.!", Severity.Success);
                        }
                        else
                        {
                            snackbar.Add("This item already added !", Severity.Warning);
                        }
                    }

                }
                else
                {
                    // Include is checked before Exclude. If neither is above zero, nothing is
                    // added and no message is shown, but the reset below still runs.
                    if (Include > 0)
                    {
                        // Include lines are recognised by having no outsource id. Qty is set from
                        // Include, and IsEdit is false.
                        if (!_items.Any(x => x.MaterialId == SelectedMeterialMaster.Id && x.OutSourceId == null))
                        {
                            _items.Add(new InOutwardItemDTO
                            {
                                MaterialId = SelectedMeterialMaster.Id,
                                OriginalQty = Include,
                                OriginalRate = SelectedMeterialMaster.OriginalRate,
                                Qty = Include,
                                ManualRate = Rate,
                                MaterialName = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id).FirstOrDefault()?.MaterialName,
                                Feet = Feet,
                                IsDelete = true,
                                IsEdit = false,
                                AdditionInformationJson = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id && x.IsColumnBox).FirstOrDefault()?.AdditionalInfoJson1
                            });
                            snackbar.Add("Items added.!", Severity.Success);
                        }
                        else
                        {
                            snackbar.Add("This item already added !", Severity.Warning);
                        }
                    }
                    else if (Exclude > 0)
                    {

                        if (!_items.Any(x => x.MaterialId == SelectedMeterialMaster?.Id && x.OutSourceId == SelectedOutSourceDetails?.Value))
                        {
                            // Substitutes the selected outsource id into the route and loads that
                            // outsource's item details. The PerDayRate of the entry whose
                            // MaterialId matches becomes OutSourceManualRate, or the default value
                            // if none matches.
                            var selectedOutSouceDetail = await httpContext.GetListItems<OutSourceItemDetailsDto>($@"api/OutSourceDetails/customer/GetAsync/{{outsourcedetailid}}".Replace("{outsourcedetailid}", SelectedOutSourceDetails?.Value.ToString()));
                            _items.Add(new InOutwardItemDTO
                            {
                                MaterialId = SelectedMeterialMaster.Id,
                                OriginalQty = Exclude,
                                Qty = Exclude,
                                ManualRate = Rate,
                                MaterialName = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id).FirstOrDefault()?.MaterialName,
                                Feet = Feet,
                                IsExclude = true,
                                IsDelete = true,
                                IsEdit = true,
                                OriginalRate = SelectedMeterialMaster.OriginalRate,
                                OutSourceId = SelectedOutSourceDetails?.Value,
                                OutSourceCompanyName = outSourceDetails.Where(x => x.Value == SelectedOutSourceDetails?.Value).FirstOrDefault()?.Text,
                                OutSourceManualRate = selectedOutSouceDetail.Where(x => x.MaterialId == SelectedMeterialMaster.Id).Select(x => x.PerDayRate).FirstOrDefault(),
                                AdditionInformationJson = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id && x.IsColumnBox).FirstOrDefault()?.AdditionalInfoJson1
                            });
                            snackbar.Add("Items added.!", Severity.Success);
                        }
                        else
                        {
                            snackbar.Add("This item already added !", Severity.Warning);
                        }
                    }
                }

                // Runs whether or not a line was added. Unlike the plain path, it also clears
                // Stock and BookingStock, so they must be loaded again for the next material.
                SelectedMeterialMaster = null;
                Feet = 1;
                Qty = 0;
                Stock = 0;
                BookingStock = 0;
                isVisible = false;
                StateHasChanged();
            }
            // Totals are recomputed from the full list after every call, including calls that
            // added nothing.
            AutoCalculateEstimateValue(_items);
            AutoCalculateLoadingCharges(_items);
        }
    }
}
