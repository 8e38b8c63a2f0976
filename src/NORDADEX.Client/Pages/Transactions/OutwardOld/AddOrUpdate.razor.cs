/*
 * Runs the outward entry page, which creates, edits, deletes or renews an outward record of
 * materials for a customer's site. OnInitializedAsync loads settings first, because their flags
 * decide which lookups run, how materials are filtered and whether quantities are split between
 * own stock and outsourced supply. Selection handlers update the shared working fields Qty, Rate,
 * Feet, Stock, Include, Exclude and OutSourceId, and AddItem turns them into rows of _items;
 * scaffolding rows go to a separate list. Estimate value and loading charges are recomputed from
 * _items after changes, and OnValidSubmit chooses renew, update, delete or add from type and the
 * button label.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Client.Shared;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Globalization;
using NORDADEX.Client.Pages.Transactions.Outward;
using NORDADEX.Client.Pages.Masters.Customers;
using NORDADEX.Helper.Utilities;


namespace NORDADEX.Client.Pages.Transactions.OutwardOld
{
    [Authorize]
    [Route("/transactions/outwardold/addorupdate/{id}")]
    [Route("/transactions/outwardold/addorupdate")]
    [Route("/transactions/outwardold/addorupdate/{delete}/{id}")]
    [Route("/transactions/outwardold/addorupdaterenewal/{type}")]
    public partial class AddOrUpdate : ComponentBase
    {
        #region Injections
        /// <summary>
        /// Holds the renewal selection (customer, site, outward ids, material type), which is read
        /// only when the type route parameter is set.
        /// </summary>
        [Inject] ILocalStorage _localStorage { get; set; } = default!;
        [Inject] ISnackbar snackbar { get; set; } = default!;
        [Inject] IDialogService _dialogService { get; set; } = default!;
        [Inject] NavigationManager NavigationHelper { get; set; } = default!;
        [Inject] HttpClientBase httpContext { get; set; } = default!;

        #endregion Injections
        #region Variables

        /// <summary>
        /// Working document bound to the form; in edit or delete mode it is replaced by the fetched
        /// record, and on submit it receives _items and the serialized scaffolding rows.
        /// </summary>
        [Parameter] public InOutwardDetailDTO InOutwardDetailDTO { get; set; } = new();

        /// <summary>
        /// Form row for the next scaffolding entry; AddScaffoldingItem copies it and then swaps in
        /// a fresh instance to clear the inputs.
        /// </summary>
        ExtraInfoJsonDTO extraInfoJsonDTO = new();

        List<CustomerDetail> customerDetails = new();
        List<SiteLocations> customerSites = new();

        /// <summary>
        /// Material list that the picker, AddItem and the totals read; type filters rebuild it from
        /// tempMeterialMasters with ToList, so narrowing it never shrinks the full list.
        /// </summary>
        List<MeterialMaster> meterialMasters = new();/*meterial masters*/
        List<MeterialMaster> tempMeterialMasters = new();/*meterial masters*/

        /// <summary>
        /// Outsource companies, loaded only in include/exclude mode; AddItem takes the company name
        /// from here.
        /// </summary>
        List<OutSourceDetails> outSourceDetails = new();
        /// <summary>
        /// Item rows sent as InOutwardItemDTOs; in include/exclude mode AddItem allows a material
        /// at most once without an outsource and at most once per outsource id.
        /// </summary>
        List<InOutwardItemDTO> _items = new();
        /// <summary>
        /// Extra scaffolding rows, serialized into ExtraInfoJson on submit only when IsScaffolding
        /// is set.
        /// </summary>
        List<ExtraInfoJsonDTO> _scaffoldingItems = new();

        /// <summary>
        /// Server settings fetched first in OnInitializedAsync; its flags gate stock splitting,
        /// material filtering and both automatic totals.
        /// </summary>
        SettingsViewModel settingsViewModel = new();

        /// <summary>
        /// Picker instances opened by OpenTimer and OpenTimerDD for the outward time and the due
        /// time.
        /// </summary>
        MudTimePicker TimePicket = new();
        MudTimePicker TimePicketDD = new();

        bool success;
        bool isVisible;
        bool isReadOnly = false;
        /// <summary>
        /// Split state for the selected material: IncludeEligible is true when Stock is positive,
        /// Include is the quantity taken from own stock, and Exclude is the quantity taken from the
        /// chosen outsource.
        /// </summary>
        bool IncludeEligible = false;
        bool IncludeDisable = false;
        long OutSourceId = 0;
        /// <summary>
        /// Pending quantity, rate and feet for the next item; AddItem resets Qty and Feet to 1
        /// after adding.
        /// </summary>
        decimal Qty = 0;
        decimal Rate = 0;
        decimal Feet = 0;

        /// <summary>
        /// Last stock figure fetched for the selected material; only include/exclude mode updates
        /// it.
        /// </summary>
        decimal Stock = 0;
        decimal Include = 0;
        decimal Exclude = 0;
        /// <summary>
        /// Mode label that OnValidSubmit also reads: Update and Delete select those API calls, and
        /// any other value adds.
        /// </summary>
        string button = "Save";
        string additionalInfoJson = "";
        /// <summary>
        /// Target of Cancel, which also runs after a submit that had rows.
        /// </summary>
        public string redirectURL { get; set; } = "/transactions/outward/index";
        List<BreadcrumbItem> _breadcrumbItems = new()
                {
                    new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
                    new BreadcrumbItem("Outwards", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,12c0-5.52-4.48-10-10-10S2,6.48,2,12c0,5.52,4.48,10,10,10S22,17.52,22,12z M12,13l-4,0v-2l4,0V8l4,4l-4,4V13z\"/></g>"),
                };
        #endregion Variables

        #region Search
        private MeterialMaster SelectedMeterialMaster { get; set; }
        /// <summary>
        /// Case-insensitive substring match on material name, sorted by name; a blank query returns
        /// the whole list sorted.
        /// </summary>
        private async Task<IEnumerable<MeterialMaster>> MeterialSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return meterialMasters
                .Where(x => x.MaterialName.Contains(value, StringComparison.InvariantCultureIgnoreCase))
                .OrderBy(x => x.MaterialName)
                .ToList();
            }
            return meterialMasters.OrderBy(x => x.MaterialName).ToList();

        }

        private CustomerDetail SelectedCustomerDetail { get; set; }
        /// <summary>
        /// Matches the customer name or the contact person, ignoring case, and sorts the results by
        /// customer name.
        /// </summary>
        private async Task<IEnumerable<CustomerDetail>> CustomerSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return customerDetails
                .Where(x => x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase) || x.ContactPerson.Contains(value, StringComparison.InvariantCultureIgnoreCase))
                .OrderBy(x => x.CustomerName)
                .ToList();
            }
            return customerDetails.OrderBy(x => x.CustomerName).ToList();

        }

        private SiteLocations SelectedSiteLocationDetail { get; set; }
        /// <summary>
        /// A blank query returns all sites sorted by name, while filtered results keep their list
        /// order.
        /// </summary>
        private async Task<IEnumerable<SiteLocations>> SiteLocationSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return customerSites
                .Where(x => x.SiteName.Contains(value, StringComparison.InvariantCultureIgnoreCase))
                .ToList();
            }
            return customerSites.OrderBy(x => x.SiteName).ToList();

        }
        #endregion Search

        #region TimeCalculation
        public TimeSpan? TimeS { get; set; } = null;
        void OpenTimer()
        {
            TimePicket.OpenAsync();
        }
        /// <summary>
        /// Keeps the outward day and applies the picked hour and minute with seconds at zero; for
        /// example, a pick of 14:35 gives that same day at 14:35:00.
        /// </summary>
        void AddTimeToDatetime()
        {
            if (TimeS is not null)
            {
                var time = TimeS ?? TimeSpan.Zero;
                InOutwardDetailDTO.OutwardDate = new DateTime(InOutwardDetailDTO.OutwardDate.Year, InOutwardDetailDTO.OutwardDate.Month, InOutwardDetailDTO.OutwardDate.Day, time.Hours, time.Minutes, 0);
                StateHasChanged();
            }
        }

        public TimeSpan? TimeSDD { get; set; } = null;
        void OpenTimerDD()
        {
            TimePicketDD.OpenAsync();
        }
        /// <summary>
        /// The due date is nullable, so the time is applied only when both a picked time and a due
        /// date exist.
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

        #region MyRegion
        /// <summary>
        /// Route values: id selects a stored record, delete equal to "delete" opens it read-only
        /// for deletion, and any non-empty type starts a renewal, which takes priority over id.
        /// </summary>
        [Parameter] public string id { get; set; } = null!;
        [Parameter] public string delete { get; set; } = null!;
        [Parameter] public string type { get; set; } = null!;
        /// <summary>
        /// The feet input is hidden for any material type other than "Pieces".
        /// </summary>
        public bool FeetHidden { get; set; } = false;
        /// <summary>
        /// The outsource picker is hidden in include/exclude mode and, at load time, also for
        /// monthly bills.
        /// </summary>
        public bool OutSourceHidden { get; set; }


        public void FormClick()
        {
        }

        /// <summary>
        /// Opens the site dialog with an empty site; a non-null result is posted, and then every
        /// site location is reloaded, not just the selected customer's.
        /// </summary>
        public async Task CreateAsync()
        {
            var parameters = new DialogParameters();
            parameters.Add("siteLocation", new SiteLocations());


            var dialog = _dialogService.Show<AddSiteLocationDialog>($"New Site Location", parameters);
            var result = await dialog.Result;
            if (result.Data is not null)
            {
                await httpContext.PostItem(result.Data as SiteLocations, "api/SiteLocations/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }

        /// <summary>
        /// Prefills the customer dialog with "NA" placeholders and a fixed state, so only the
        /// remaining fields need input; on a result it posts the customer and reloads the customer
        /// list.
        /// </summary>
        public async Task CreateCustomerAsync()
        {
            var parameters = new DialogParameters();
            parameters.Add("customerDetailsDto", new CustomerDetailsDto()
            {
                Address1 = "NA",
                Address2 = "NA",
                ContactPerson = "NA",
                ContactNumber = "NA",
                CustomerSiteWiseBillGenerator = true,
                Gst = "NA",
                ReferralAddress="NA",
                ReferralName = "NA",
                ReferralNumber = "NA",
                State="Tamil Nadu",
                BookPageNo="NA"
            });

            var dialog = _dialogService.Show<Masters.Customers.AddOrUpdate>($"Create", parameters);
            var result = await dialog.Result;
            if (result.Data is not null)
            {
                await httpContext.PostItem(result.Data as CustomerDetailsDto, "api/CustomerDetails/AddAsync");
                customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }

        protected async Task LoadData()
        {
            customerSites = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync");
        }

        /// <summary>
        /// Rejects an outward date after the due date; a null due date makes the comparison false,
        /// so the date is accepted. For monthly bills the due date is then moved to match.
        /// </summary>
        public void DateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDate))
            {
                var outDate = parsedDate;
                if (outDate > InOutwardDetailDTO.DueDate)
                {
                    snackbar.Add($"Outward Date and DueDate Range wrong.!", Severity.Error);
                    return;
                }

                InOutwardDetailDTO.OutwardDate = parsedDate;
                if (InOutwardDetailDTO.IsMonthlyBill == true)
                {
                    InOutwardDetailDTO.DueDate = InOutwardDetailDTO.OutwardDate;
                }
            }
        }
        /// <summary>
        /// Mirror check for the due date: it may not fall before the outward date, and a rejected
        /// value leaves DueDate unchanged.
        /// </summary>
        public void DueDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDate))
            {
                var dueDate = parsedDate;
                if (InOutwardDetailDTO.OutwardDate > dueDate)
                {
                    snackbar.Add($"Outward Date and DueDate Range wrong.!", Severity.Error);
                    return;
                }

                InOutwardDetailDTO.DueDate = parsedDate;
            }
        }

        /// <summary>
        /// Only stores the outsource id, which QtyChange checks and AddItem uses for excluded rows.
        /// </summary>
        public async void OutSourceIdHasChage(long id)
        {
            OutSourceId = id;
            StateHasChanged();
        }

        /// <summary>
        /// In include/exclude mode it posts the material id for stock and stores the returned Qty;
        /// otherwise it resets Qty to 1 and leaves Stock alone. Feet and rate then come from the
        /// material, column-box info is kept only for column-box materials, and the split is reset.
        /// </summary>
        public async void MaterialHasChage(MeterialMaster meterialMaster)
        {
            SelectedMeterialMaster = meterialMaster;

            if (settingsViewModel.OutwardMaterialIncludeExcludeEligible)
            {
                var response = await httpContext.PostItem(new BalanceMaterialRequestcs { MaterialId = meterialMaster.Id }, "api/OutwardTransaction/GetStockDetailsAsync");
                if (response is not null)
                {
                    var data = JsonConvert.DeserializeObject<BalanceMaterialList>(response.ToString());
                    Stock = data.Qty;
                    StateHasChanged();
                }
            }
            else
            {
                Qty = 1;
            }

            Feet = meterialMaster.Feet;
            Rate = meterialMaster.Rate;
            additionalInfoJson = SelectedMeterialMaster.IsColumnBox ? SelectedMeterialMaster.AdditionalInfoJson1 : null;
            // Uses the last known Stock, which is never refreshed outside include/exclude mode;
            // AddItem's other path reads Qty, not Include or Exclude.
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

            AutoCalculateEstimateValue(_items);
            AutoCalculateLoadingCharges(_items);
        }
        /// <summary>
        /// Splits the entered quantity. With stock, up to Stock goes to Include and Exclude stays
        /// 0: Stock 10 and qty 12 give Include 10 plus a warning, while qty 4 gives Include 4.
        /// Without stock, everything goes to Exclude, with a warning when no outsource is chosen.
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
                    Include = Stock;
                    Exclude = 0;
                    snackbar.Add($"Stock Only {Stock} But you tring {qty} not allowed.", Severity.Warning);
                }
            }
            else
            {
                Exclude = qty;
                Include = 0;
                if (OutSourceId <= 0)
                {
                    snackbar.Add($"Out Source Selection mandatory", Severity.Warning);
                }
            }

            AutoCalculateEstimateValue(_items);
            AutoCalculateLoadingCharges(_items);
            StateHasChanged();
        }

        private void Cancel()
        {
            NavigationHelper.NavigateTo(redirectURL);
        }

        /// <summary>
        /// Totals are recomputed before the items are attached, so the posted document carries
        /// current figures.
        /// </summary>
        private async void OnValidSubmit(EditContext context)
        {
            isVisible = true;
            AutoCalculateEstimateValue(_items);
            AutoCalculateLoadingCharges(_items);
            StateHasChanged();

            InOutwardDetailDTO.InOutwardItemDTOs = _items;
            // Cleared first so that a non-scaffolding document, or one with no scaffolding rows,
            // sends no extra JSON.
            InOutwardDetailDTO.ExtraInfoJson = null;
            if (InOutwardDetailDTO.IsScaffolding && _scaffoldingItems.Any())
            {
                InOutwardDetailDTO.ExtraInfoJson = JsonConvert.SerializeObject(_scaffoldingItems);
            }


            success = true;
            // A renewal posts regardless of item count. Otherwise the button label picks update,
            // delete or add, and update and add refuse a document with neither items nor
            // scaffolding rows.
            if (type == "renewal")
            {
                await httpContext.PostItem(InOutwardDetailDTO, "api/OutwardTransaction/RenewalAsync");
                snackbar.Add("Added Successfully.!", Severity.Success);
            }
            else if (button == "Update")
            {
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
                // Delete uses the route id rather than any field of the loaded document.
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
            // Leaves the page only when rows exist, so a refused empty submit stays on the form.
            if (_items.Any() || _scaffoldingItems.Any())
            {
                Cancel();
            }
        }

        /// <summary>
        /// Outside include/exclude mode it adds one row from Qty, Rate and Feet without a duplicate
        /// check. Otherwise it can add up to two rows: an own-stock row for Include, refused if the
        /// material already has a row without an outsource, and an outsourced row for Exclude,
        /// refused if the material already has one for the same OutSourceId.
        /// </summary>
        private async void AddItem()
        {
            if (!settingsViewModel.OutwardMaterialIncludeExcludeEligible)
            {
                isVisible = true;
                StateHasChanged();

                _items.Add(new InOutwardItemDTO()
                {
                    MaterialId = SelectedMeterialMaster.Id,
                    Qty = Qty,
                    ManualRate = Rate,
                    MaterialName = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id).FirstOrDefault()?.MaterialName,
                    Feet = Feet,
                    IsEdit = true,
                    IsDelete = true,
                    IsExclude = false,
                    AdditionInformationJson = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id && x.IsColumnBox == true).FirstOrDefault()?.AdditionalInfoJson1

                });
                Feet = 1;
                Qty = 1;
                isVisible = false;
                StateHasChanged();
                snackbar.Add("Items added.!", Severity.Success);
            }
            else
            {
                isVisible = true;
                StateHasChanged();

                if (Include > 0)
                {
                    var isexist = _items.Any(x => x.MaterialId == SelectedMeterialMaster.Id && (x.OutSourceId == null));
                    if (isexist != true)
                    {
                        _items.Add(new InOutwardItemDTO()
                        {
                            MaterialId = SelectedMeterialMaster.Id,
                            OriginalQty = Include,
                            Qty = Include,
                            ManualRate = Rate,
                            MaterialName = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id).FirstOrDefault()?.MaterialName,
                            Feet = Feet,
                            IsDelete = true,
                            IsEdit = false,
                            AdditionInformationJson = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id && x.IsColumnBox == true).FirstOrDefault()?.AdditionalInfoJson1
                        });
                        snackbar.Add("Items added.!", Severity.Success);
                    }
                    else
                    {
                        snackbar.Add("This item already added !", Severity.Warning);
                    }
                }

                if (Exclude > 0)
                {
                    var isexist = _items.Any(x => x.MaterialId == SelectedMeterialMaster.Id && x.OutSourceId == OutSourceId);

                    if (isexist != true)
                    {
                        // Fetches the outsource company's material rates so the row can copy its
                        // per-day rate for this material, or the default value when the material
                        // is not listed.
                        var outSourceMaterialValues = await httpContext.GetListItems<OutSourceItemDetailsDto>("api/OutSourceDetails/customer/GetAsync/{outsourcedetailid}".Replace("{outsourcedetailid}", OutSourceId.ToString()));
                        _items.Add(new InOutwardItemDTO()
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
                            OutSourceId = OutSourceId,
                            OutSourceCompanyName = outSourceDetails.Where(x => x.Id == OutSourceId).FirstOrDefault()?.CompanyName,
                            OutSourceManualRate = outSourceMaterialValues.Where(x => x.MaterialId == SelectedMeterialMaster.Id).Select(x => x.PerDayRate).FirstOrDefault(),
                            AdditionInformationJson = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id && x.IsColumnBox == true).FirstOrDefault()?.AdditionalInfoJson1
                        });
                        snackbar.Add("Items added.!", Severity.Success);
                    }
                    else
                    {
                        snackbar.Add("This item already added !", Severity.Warning);
                    }
                }

                // Include and Exclude are not reset here, so pressing add again repeats the same
                // split and runs into the duplicate checks.
                Feet = 1;
                Qty = 1;
                isVisible = false;
                StateHasChanged();
            }

            AutoCalculateEstimateValue(_items);
            AutoCalculateLoadingCharges(_items);
        }

        /// <summary>
        /// A row needs a non-null Info1 and a positive Amount. The values are copied into a new row
        /// and the form object is replaced, so later edits do not alter the added row.
        /// </summary>
        private void AddScaffoldingItem()
        {
            isVisible = true;
            StateHasChanged();
            if (extraInfoJsonDTO.Info1 != null && extraInfoJsonDTO.Amount > 0)
            {
                _scaffoldingItems.Add(new ExtraInfoJsonDTO()
                {
                    Info1 = extraInfoJsonDTO.Info1,
                    Info2 = extraInfoJsonDTO.Info2,
                    Info3 = extraInfoJsonDTO.Info3,
                    Amount = extraInfoJsonDTO.Amount
                });
                StateHasChanged();
                extraInfoJsonDTO = new();
                snackbar.Add("Items added.!", Severity.Success);
            }
            else
            {
                snackbar.Add("Items not added check description or amount fields.!", Severity.Error);
            }
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Loads the new customer's sites, substituting a single Id 0 placeholder when there are
        /// none. The current site is kept only if it is in the list; otherwise the first is
        /// selected.
        /// </summary>
        private async Task CustomerHasChanged(CustomerDetail customerDetail)
        {
            if (customerDetail == null) return;
            isVisible = true;
            StateHasChanged();

            InOutwardDetailDTO.CustomerId = customerDetail.Id;
            SelectedCustomerDetail = customerDetail;
            var siteLocations = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync/{customerId}".Replace("{customerId}", customerDetail.Id.ToString()));
            if (siteLocations.Any())
            {
                customerSites = siteLocations;
                if (customerSites.Any() == false)
                {
                    InOutwardDetailDTO.SiteLocationId = 0;
                }
            }
            else
            {
                customerSites = new() { new SiteLocations() { Id = 0, SiteName = "-SELECT-" } };
            }
            if (!customerSites.Any(s => s.Id == InOutwardDetailDTO.SiteLocationId))
            {
                InOutwardDetailDTO.SiteLocationId = customerSites.Any() ? customerSites.FirstOrDefault().Id : 0;
                SelectedSiteLocationDetail = customerSites.FirstOrDefault();
            }

            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// A cleared selection (null) stores site id 0.
        /// </summary>
        private async Task SiteLocationHasChanged(SiteLocations siteLocation)
        {
            InOutwardDetailDTO.SiteLocationId = siteLocation?.Id ?? 0;
            SelectedSiteLocationDetail = siteLocation;
        }

        private async Task IncludeExcludeValueChanged(bool include)
        {

        }

        /// <summary>
        /// Any type other than "Pieces" turns monthly billing off and hides feet. Materials are
        /// re-filtered from the full list, and the first match becomes the selection with its rate,
        /// feet and info; with no match the previous selection stays.
        /// </summary>
        private async Task TypeOfMaterialValueChanged(string value)
        {
            InOutwardDetailDTO.TypeOfMaterial = value;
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

            meterialMasters = tempMeterialMasters.Where(x => x.TypeOfMaterial == value).ToList();
            if (meterialMasters.Any())
            {
                SelectedMeterialMaster = meterialMasters.FirstOrDefault();
                Qty = 1;
                Rate = meterialMasters.FirstOrDefault().Rate;
                Feet = meterialMasters.FirstOrDefault().Feet;
                additionalInfoJson = meterialMasters.FirstOrDefault().AdditionalInfoJson1;
            }

            StateHasChanged();
        }

        /// <summary>
        /// Settings must load first, since they gate everything after. The mode is chosen by type,
        /// then by id: renewal, new entry, or stored record.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isVisible = true;
            StateHasChanged();
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");


            if (!string.IsNullOrEmpty(type))
            {
                _breadcrumbItems.Add(new BreadcrumbItem("Bill Renewal", href: null, disabled: true, icon: Icons.Material.Filled.Autorenew));
                // Renewal reads its selection from local storage; Convert.ToInt64 turns a null
                // string into 0, which the customer and site defaults below then replace.
                var renewalCustomerId = await _localStorage.GetStringAsync("RenewalCustomerId");
                var renewalSiteLocationId = await _localStorage.GetStringAsync("RenewalSiteLocationId");
                var outwardIds = await _localStorage.GetStringArrayAsync("RenewalOutwardIds");
                var renewalTypeOfMaterial = await _localStorage.GetStringAsync("RenewalTypeOfMaterial");



                InOutwardDetailDTO.Type = "OU";
                InOutwardDetailDTO.Prefix = settingsViewModel.OutwardPrefix;

                InOutwardDetailDTO.OutwardDate = DateTime.Now;
                InOutwardDetailDTO.DueDate = DateTime.Now.AddDays(settingsViewModel.OutwardDueDateDays);

                InOutwardDetailDTO.CustomerId = Convert.ToInt64(renewalCustomerId);
                InOutwardDetailDTO.SiteLocationId = Convert.ToInt64(renewalSiteLocationId);

                InOutwardDetailDTO.OutwardIds = outwardIds;
                InOutwardDetailDTO.TypeOfMaterial = renewalTypeOfMaterial;

                // The server builds the renewal rows from the posted header, and the response is
                // deserialized straight into _items.
                var data = await httpContext.PostItem(InOutwardDetailDTO, "api/OutwardTransaction/GetBulkRenewalData");
                _items = JsonConvert.DeserializeObject<List<InOutwardItemDTO>>(data.ToString());

            }
            else if (string.IsNullOrEmpty(id))
            {
                _breadcrumbItems.Add(new BreadcrumbItem("Create", href: null, disabled: true, icon: Icons.Material.Filled.Edit));
                InOutwardDetailDTO.Type = "OU";
                InOutwardDetailDTO.Prefix = settingsViewModel.OutwardPrefix;
                InOutwardDetailDTO.OutwardDate = DateTime.Now;
                InOutwardDetailDTO.DueDate = DateTime.Now.AddDays(settingsViewModel.OutwardDueDateDays);
            }
            else
            {
                InOutwardDetailDTO = await httpContext.GetItem<InOutwardDetailDTO>("api/OutwardTransaction/GetAsync/{id}".Replace("{id}", id));
                _items = InOutwardDetailDTO.InOutwardItemDTOs;
                // Scaffolding rows are restored from ExtraInfoJson, or start empty when it is
                // null.
                _scaffoldingItems = InOutwardDetailDTO.ExtraInfoJson != null ? JsonConvert.DeserializeObject<List<ExtraInfoJsonDTO>>(InOutwardDetailDTO.ExtraInfoJson) : new();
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

            customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");
            meterialMasters = await httpContext.GetListItems<MeterialMaster>("api/MaterialMasters/GetListAsync");
            // Both fields start as the same list; later filters create new lists with ToList, so
            // the full list survives.
            tempMeterialMasters = meterialMasters;

            // With the type drop-down enabled, materials are narrowed to the document's type, and
            // the first one becomes the default selection.
            if (settingsViewModel.MaterialMasterShowTypeOfMaterialDropDown)
            {
                meterialMasters = tempMeterialMasters.Where(x => x.TypeOfMaterial == InOutwardDetailDTO.TypeOfMaterial).ToList();
                if (meterialMasters.Any())
                {
                    SelectedMeterialMaster = meterialMasters.FirstOrDefault();
                    Qty = 1;
                    Rate = meterialMasters.FirstOrDefault().Rate;
                    Feet = meterialMasters.FirstOrDefault().Feet;
                    additionalInfoJson = meterialMasters.FirstOrDefault().AdditionalInfoJson1;

                }

                StateHasChanged();
            }

            if (settingsViewModel.OutwardMaterialIncludeExcludeEligible)
            {
                outSourceDetails = await httpContext.GetListItems<OutSourceDetails>("api/OutSourceDetails/GetListAsync");
                // Defaults to the first outsource company, or to 0 when none exist.
                if (OutSourceId == 0)
                {
                    OutSourceId = outSourceDetails.FirstOrDefault()?.Id ?? 0;
                }
            }

            // If no material is chosen yet, the first one becomes the default; in include/exclude
            // mode its stock is fetched to set the same Include/Exclude split that
            // MaterialHasChage uses.
            if (SelectedMeterialMaster == null && meterialMasters.Any())
            {
                SelectedMeterialMaster = meterialMasters.FirstOrDefault();
                Qty = 1;
                Rate = meterialMasters.FirstOrDefault().Rate;
                Feet = meterialMasters.FirstOrDefault().Feet;
                additionalInfoJson = meterialMasters.FirstOrDefault().AdditionalInfoJson1;

                if (settingsViewModel.OutwardMaterialIncludeExcludeEligible)
                {
                    var response = await httpContext.PostItem(new BalanceMaterialRequestcs { MaterialId = SelectedMeterialMaster.Id }, "api/OutwardTransaction/GetStockDetailsAsync");
                    if (response is not null)
                    {
                        var data = JsonConvert.DeserializeObject<BalanceMaterialList>(response.ToString());
                        Stock = data.Qty;

                        if (Stock > 0)
                        {
                            IncludeEligible = true;
                            Include = 1;
                            Exclude = 0;
                            IncludeDisable = false;
                        }
                        else
                        {
                            IncludeEligible = false;
                            Include = 0;
                            Exclude = 1;
                            IncludeDisable = true;
                        }

                        StateHasChanged();
                    }
                }
            }



            // A new document defaults to the first customer; an empty list leaves 0, which skips
            // site loading.
            if (InOutwardDetailDTO.CustomerId == 0)
            {
                InOutwardDetailDTO.CustomerId = customerDetails.FirstOrDefault()?.Id ?? 0;
                SelectedCustomerDetail = customerDetails.FirstOrDefault();

            }
            if (InOutwardDetailDTO.CustomerId > 0)
            {
                var siteLocations = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync/{customerId}".Replace("{customerId}", InOutwardDetailDTO.CustomerId.ToString()));

                customerSites = siteLocations;
                if (customerSites.Any() == false)
                {
                    customerSites = new() { new SiteLocations() { Id = 0, SiteName = "-SELECT-" } };
                }

                // A preset site id is kept even if it is not in the loaded list.
                if (InOutwardDetailDTO.SiteLocationId == 0)
                {
                    InOutwardDetailDTO.SiteLocationId = customerSites.Any() ? customerSites.FirstOrDefault().Id : 0;
                }
            }
            // Picker selections are restored only when both ids are positive, so a placeholder
            // site of 0 leaves them unset here.
            if (InOutwardDetailDTO.CustomerId > 0 && InOutwardDetailDTO.SiteLocationId > 0)
            {
                SelectedCustomerDetail = customerDetails.Where(x => x.Id == InOutwardDetailDTO.CustomerId).FirstOrDefault();
                SelectedSiteLocationDetail = customerSites.Where(x => x.Id == InOutwardDetailDTO.SiteLocationId).FirstOrDefault();

            }

            isVisible = false;
            // At load, monthly billing also hides the outsource picker, whereas
            // TypeOfMaterialValueChanged later considers only the settings flag.
            if (settingsViewModel.OutwardMaterialIncludeExcludeEligible || InOutwardDetailDTO.IsMonthlyBill == true)
            {
                OutSourceHidden = true;
            }
            else
            {
                OutSourceHidden = false;
            }

            if (InOutwardDetailDTO.TypeOfMaterial != "Pieces")
            {
                FeetHidden = true;
            }
            else
            {
                FeetHidden = false;
            }
            AutoCalculateEstimateValue(_items);
            AutoCalculateLoadingCharges(_items);
            StateHasChanged();
        }

        /// <summary>
        /// Runs only when both estimate settings are on. It sums each row's material EstimateValue
        /// times Qty, counting a null estimate as 0; for example, rows of 4 at 500 and 2 at 250
        /// give 2500. Rows whose material is missing from the current, possibly type-filtered, list
        /// add nothing.
        /// </summary>
        public void AutoCalculateEstimateValue(List<InOutwardItemDTO> _items)
        {
            decimal estimateValue = 0;
            if (settingsViewModel.MaterialMasterEstimateValueInputBox && settingsViewModel.OutwardMaterialAutoCalculateEstimateValue)
            {
                foreach (var item in _items)
                {
                    var material = meterialMasters.Where(x => x.Id == item.MaterialId).FirstOrDefault();
                    if (material != null)
                    {
                        estimateValue += (material.EstimateValue ?? 0) * item.Qty;
                    }
                }

                InOutwardDetailDTO.EstimateValue = estimateValue;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Same summing as the estimate, gated by two settings plus the document's own
        /// IsAutoCalculateLoadingCharges; when any of them is off, LoadingCharges keeps its
        /// existing value.
        /// </summary>
        public void AutoCalculateLoadingCharges(List<InOutwardItemDTO> _items)
        {
            decimal loadingCharges = 0;
            if (settingsViewModel.MaterialMasterLoadingChargesInputBox && settingsViewModel.OutwardMaterialAutoCalculateLoadingCharges && InOutwardDetailDTO.IsAutoCalculateLoadingCharges)
            {
                foreach (var item in _items)
                {
                    var material = meterialMasters.Where(x => x.Id == item.MaterialId).FirstOrDefault();
                    if (material != null)
                    {
                        loadingCharges += (material.LoadingCharges ?? 0) * item.Qty;
                    }
                }

                InOutwardDetailDTO.LoadingCharges = loadingCharges;
                StateHasChanged();
            }
        }

        /*Invoice Functions*/
        private async Task<List<InOutwardItemDTO>> InvoiceLoad(long outwardId = 0)
        {
            try
            {
                var inOutwardItemList = new List<InOutwardItemDTO>();
                // Requests balance material for the document's customer and site up to now. Each
                // balance row becomes an item whose quantity is both Qty and OriginalQty, with its
                // per-day rate as the manual rate, and a row without a company is labelled
                // Internal Stock. A null response yields an empty list.
                var response = await httpContext.PostItem(new BalanceMaterialRequestcs
                {
                    CustomerId = InOutwardDetailDTO.CustomerId,
                    SiteLocationId = InOutwardDetailDTO.SiteLocationId,
                    FromDate = new DateTime(1990, 1, 1),
                    ToDate = DateTime.Now,
                    BalanceMaterial = true,
                    OutwardId = outwardId
                }, "api/OutwardTransaction/GetBalanceListAsync");

                if (response is not null)
                {
                    var balanceMaterialList = JsonConvert.DeserializeObject<List<BalanceMaterialList>>(response.ToString());
                    return balanceMaterialList.Select(x =>
                    {
                        return new InOutwardItemDTO()
                        {
                            MaterialName = x.MaterialName,
                            MaterialId = x.MaterialId,
                            Qty = x.Qty,
                            OriginalQty = x.Qty,
                            ManualRate = x.PerDayRate,
                            OutSourceCompanyName = x.OutSourceCompanyName ?? "Internal Stock",
                            OutSourceId = x.OutSourceId
                        };
                    })
                        .ToList();
                }
                return new();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Resets both ids to 0 and shows placeholder selections; customerSites is left as it was.
        /// </summary>
        private async Task ClearCustomerHasChanged()
        {
            isVisible = true;
            StateHasChanged();

            InOutwardDetailDTO.CustomerId = 0;
            InOutwardDetailDTO.SiteLocationId = 0;
            SelectedCustomerDetail = new CustomerDetail() { Id = 0, CustomerName = "-SELECT-" };
            SelectedSiteLocationDetail = new SiteLocations() { Id = 0, SiteName = "-SELECT-" };

            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Clears only the site and keeps the customer.
        /// </summary>
        private async Task ClearSiteLocationHasChanged()
        {
            InOutwardDetailDTO.SiteLocationId = 0;
            SelectedSiteLocationDetail = new SiteLocations() { Id = 0, SiteName = "-SELECT-" };
        }

        #endregion MyRegion
    }
}
