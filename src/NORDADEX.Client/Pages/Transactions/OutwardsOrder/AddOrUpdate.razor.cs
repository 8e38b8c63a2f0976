/*
 * Code-behind for a Blazor page that creates, edits, deletes or renews an outward transaction and
 * builds its list of item rows and scaffolding rows. OnInitializedAsync fetches the settings
 * first, because nearly every later branch reads them. It then picks a mode from the type, id and
 * delete route parameters, and loads customers, site locations, materials and outsource companies.
 * Component-level values such as Qty, Rate, Feet, Include, Exclude and Stock hold the item
 * currently being entered, and AddItem copies them into _items. OnValidSubmit attaches both lists
 * to the DTO and chooses the API call from type and the button caption set during initialisation.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Newtonsoft.Json;
using NORDADEX.Client.Pages.Masters.Customers;
using NORDADEX.Client.Pages.Transactions.Outward;
using NORDADEX.Client.Services;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Transactions.OutwardsOrder
{
    [Authorize]
    public partial class AddOrUpdate
    {
        #region Common Injection

        /// <summary>
        /// Read only in the renewal branch of OnInitializedAsync. It supplies the customer, site,
        /// outward ids and type of material that were stored before navigating here.
        /// </summary>
        [Inject] private ILocalStorage _localStorage { get; set; }

        [Inject] private ISnackbar snackbar { get; set; }

        [Inject] private IDialogService _dialogService { get; set; }

        [Inject] private NavigationManager NavigationHelper { get; set; }

        /// <summary>
        /// Wrapper used for every API call. Results from PostItem are turned back into typed data
        /// in several places by calling ToString and deserialising with JsonConvert.
        /// </summary>
        [Inject] private HttpClientBase httpContext { get; set; } = default!;

        #endregion

        #region Private Properties

        /// <summary>
        /// Picker opened by OpenTimer. Its time of day is merged into OutwardDate by
        /// AddTimeToDatetime.
        /// </summary>
        private MudTimePicker TimePicket { get; set; } = new MudTimePicker();

        /// <summary>
        /// Picker opened by OpenTimerDD. Its counterpart merge for DueDate is AddTimeToDatetimeDD.
        /// </summary>
        private MudTimePicker TimePicketDD { get; set; } = new MudTimePicker();

        #endregion

        /// <summary>
        /// Header being edited. In edit and delete mode OnInitializedAsync replaces the whole
        /// object with the record returned by GetAsync.
        /// </summary>
        [Parameter] public InOutwardDetailDTO InOutwardDetailDTO { get; set; } = new InOutwardDetailDTO();
        /// <summary>
        /// Scaffolding row the user is typing. AddScaffoldingItem copies it into _scaffoldingItems
        /// and then swaps in a fresh instance.
        /// </summary>
        private ExtraInfoJsonDTO extraInfoJsonDTO = new ExtraInfoJsonDTO();
        private List<CustomerDetail> customerDetails = new List<CustomerDetail>();
        private List<SiteLocations> customerSites = new List<SiteLocations>();
        /// <summary>
        /// Material list read by MeterialSearch, AddItem and both total calculations. It may be
        /// narrowed to one type of material, so lookups by id miss materials outside the current
        /// filter.
        /// </summary>
        private List<MeterialMaster> meterialMasters = new List<MeterialMaster>();

        /// <summary>
        /// Full material list kept so that the type-of-material filter can be rebuilt from every
        /// material each time it changes.
        /// </summary>
        private List<MeterialMaster> tempMeterialMasters = new List<MeterialMaster>();

        /// <summary>
        /// Outsource companies, loaded only when the include/exclude setting is on. AddItem uses
        /// them to fill OutSourceCompanyName.
        /// </summary>
        private List<OutSourceDetails> outSourceDetails = new List<OutSourceDetails>();

        /// <summary>
        /// Item rows sent as InOutwardItemDTOs. They are filled by AddItem, taken from the loaded
        /// record in edit mode, or deserialised from the bulk renewal response.
        /// </summary>
        private List<InOutwardItemDTO> _items = new List<InOutwardItemDTO>();
        /// <summary>
        /// Scaffolding rows, serialised into ExtraInfoJson on submit when the record is marked as
        /// scaffolding.
        /// </summary>
        private List<ExtraInfoJsonDTO> _scaffoldingItems = new List<ExtraInfoJsonDTO>();
        /// <summary>
        /// Holds default flags until OnInitializedAsync replaces it with the API result. Methods
        /// run before that see every setting switched off.
        /// </summary>
        private SettingsViewModel settingsViewModel = new SettingsViewModel();
        /// <summary>
        /// OnInitializedAsync appends one more disabled entry naming the mode: Bill Renewal,
        /// Create, Delete or Edit.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Home", href: "#",icon:Icons.Material.Filled.Home),
            new BreadcrumbItem("Outwards", href: "#",icon:Icons.Material.Filled.ArrowCircleRight)
        };
        /// <summary>
        /// Caption that doubles as the mode flag. OnValidSubmit compares it against the exact
        /// strings "Update" and "Delete"; any other value falls through to the create path.
        /// </summary>
        string button = "Save";
        /// <summary>
        /// JSON of the selected material's extra information. MaterialHasChage sets it only for
        /// column-box materials.
        /// </summary>
        private string additionalInfoJson = "";

        #region Properties
        /// <summary>
        /// An empty value means create mode. Otherwise the record with this id is loaded for edit
        /// or delete.
        /// </summary>
        [Parameter] public string id { get; set; }

        /// <summary>
        /// The exact value "delete" switches a loaded record into delete mode with a read-only
        /// form.
        /// </summary>
        [Parameter] public string delete { get; set; }

        /// <summary>
        /// Any non-empty value makes OnInitializedAsync load renewal data. OnValidSubmit posts to
        /// RenewalAsync only when the value is exactly "renewal".
        /// </summary>
        [Parameter] public string type { get; set; }
        #endregion


        /// <summary>
        /// Set to true at the start of every submit, whatever the outcome of the call.
        /// </summary>
        private bool success;

        /// <summary>
        /// Busy flag, set to true before awaited or multi-step work and back to false afterwards,
        /// with StateHasChanged so the change is rendered.
        /// </summary>
        private bool isVisible = false;

        public string redirectURL { get; set; } = "/transactions/outward/index";

        /// <summary>
        /// Set to true only in delete mode.
        /// </summary>
        private bool isReadOnly = false;

        private MeterialMaster SelectedMeterialMaster { get; set; }

        /// <summary>
        /// Case-insensitive substring match on MaterialName, sorted by name; a blank input returns
        /// every material, sorted. For example, typing "pipe" matches "Steel Pipe". The
        /// cancellation token is not consulted.
        /// </summary>
        private async Task<IEnumerable<MeterialMaster>> MeterialSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return meterialMasters.Where(x => x.MaterialName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.MaterialName).ToList();
            return meterialMasters.OrderBy(x=>x.MaterialName).ToList();
        }

        private CustomerDetail SelectedCustomerDetail { get; set; }

        /// <summary>
        /// Matches against either CustomerName or ContactPerson, case-insensitively. A blank input
        /// returns every customer sorted by name.
        /// </summary>
        private async Task<IEnumerable<CustomerDetail>> CustomerSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return customerDetails
                    .Where(x => x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase) ||
                                x.ContactPerson.Contains(value, StringComparison.InvariantCultureIgnoreCase))
                    .OrderBy(x => x.CustomerName)
                    .ToList();
            return customerDetails.OrderBy(x=>x.CustomerName).ToList();
        }

        private SiteLocations SelectedSiteLocationDetail { get; set; }

        /// <summary>
        /// Filtered matches keep the list's own order; only the unfiltered result is sorted by
        /// SiteName.
        /// </summary>
        private async Task<IEnumerable<SiteLocations>> SiteLocationSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return customerSites.Where(x => x.SiteName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return customerSites.OrderBy(x=>x.SiteName).ToList();
        }
        public TimeSpan? TimeS { get; set; }
        void OpenTimer()
        {
            TimePicket.OpenAsync();
        }

        /// <summary>
        /// Keeps the calendar day of OutwardDate and replaces the time of day with TimeS, zeroing
        /// the seconds. For example, 10:15:42 with TimeS 14:30 becomes 14:30:00 on the same day.
        /// Nothing happens when TimeS is null.
        /// </summary>
        void AddTimeToDatetime()
        {
            if (TimeS.HasValue)
            {
                var time = TimeS ?? new TimeSpan();
                InOutwardDetailDTO.OutwardDate = new DateTime(InOutwardDetailDTO.OutwardDate.Year, InOutwardDetailDTO.OutwardDate.Month, InOutwardDetailDTO.OutwardDate.Day, time.Hours, time.Minutes, 0);
                StateHasChanged();
            }
        }

        public TimeSpan? TimeSDD { get; set; }
        void OpenTimerDD()
        {
            TimePicketDD.OpenAsync();
        }

        /// <summary>
        /// Same merge for DueDate. It reads DueDate.Value, so DueDate must already hold a date when
        /// TimeSDD is set.
        /// </summary>
        void AddTimeToDatetimeDD()
        {
            if (TimeSDD.HasValue)
            {
                var time = TimeSDD ?? new TimeSpan();
                InOutwardDetailDTO.DueDate = new DateTime(InOutwardDetailDTO.DueDate.Value.Year, InOutwardDetailDTO.DueDate.Value.Month, InOutwardDetailDTO.DueDate.Value.Day, time.Hours, time.Minutes, 0);
                StateHasChanged();
            }
        }

        /// <summary>
        /// Opens the site-location dialog with an empty SiteLocations and posts whatever it
        /// returns. It then reloads customerSites through LoadData, which calls the unfiltered list
        /// endpoint rather than the per-customer one used by CustomerHasChanged.
        /// </summary>
        public async Task CreateAsync()
        {
            var parameters = new DialogParameters();
            parameters.Add("siteLocation", new SiteLocations());
            var dialog = await _dialogService.Show<AddSiteLocationDialog>("New Site Location", parameters).Result;
            // When the dialog returns no data, nothing is posted and no lists are reloaded.
            if (dialog.Data != null)
            {
                var response = await httpContext.PostItem<SiteLocations>(dialog.Data as SiteLocations, "api/SiteLocations/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }

        /// <summary>
        /// Opens the customer dialog prefilled with "NA" placeholders and a default state, so the
        /// user only has to fill in the real fields. After posting, it refetches the whole customer
        /// list so the new customer can be found by CustomerSearch.
        /// </summary>
        public async Task CreateCustomerAsync()
        {
            DialogParameters parameters = new DialogParameters();
            parameters.Add("customerDetailsDto", new CustomerDetailsDto()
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
            var dialog = await _dialogService.Show<NORDADEX.Client.Pages.Masters.Customers.AddOrUpdate>("Create", parameters).Result;
            if (dialog.Data != null)
            {
                var response = await httpContext.PostItem<CustomerDetailsDto>(dialog.Data as CustomerDetailsDto, "api/CustomerDetails/AddAsync");
                customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }

        /// <summary>
        /// Replaces customerSites with every site location, not just those of the selected
        /// customer.
        /// </summary>
        protected async Task LoadData()
        {
            customerSites = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync");
        }

        public void FormClick()
        {
        }

        /// <summary>
        /// Parses the text using Constants.DateFormats in the invariant culture; text that does not
        /// parse is ignored silently. A date after DueDate is rejected with an error and
        /// OutwardDate stays unchanged. When DueDate is null, the lifted comparison is false, so
        /// the date is accepted.
        /// </summary>
        public void DateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime outwardDate))
            {
                if (outwardDate > InOutwardDetailDTO.DueDate)
                {
                    snackbar.Add($"Outward Date and DueDate Range wrong.!", Severity.Error);
                    return;
                }

                InOutwardDetailDTO.OutwardDate = outwardDate;
                if (InOutwardDetailDTO.IsMonthlyBill)
                {
                    // Monthly bills keep the due date equal to the outward date.
                    InOutwardDetailDTO.DueDate = InOutwardDetailDTO.OutwardDate;
                }
            }
        }

        /// <summary>
        /// Mirror of DateChanged. Because the check is a strict greater-than, a due date equal to
        /// the outward date is accepted.
        /// </summary>
        public void DueDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime outwardDate))
            {
                if (InOutwardDetailDTO.OutwardDate > outwardDate)
                {
                    snackbar.Add($"Outward Date and DueDate Range wrong.!", Severity.Error);
                    return;
                }

                InOutwardDetailDTO.DueDate = outwardDate;
            }
        }

        /// <summary>
        /// True when the selected material has positive stock. QtyChange then routes the quantity
        /// into Include instead of Exclude. IncludeDisable is always set to the opposite value.
        /// </summary>
        bool IncludeEligible { get; set; }
        bool IncludeDisable { get; set; }
        /// <summary>
        /// Selected outsource company. OnInitializedAsync defaults it to the first company when the
        /// include/exclude setting is on. Zero means none is chosen, and QtyChange warns in that
        /// case.
        /// </summary>
        long OutSourceId { get; set; }
        /// <summary>
        /// Qty, Rate and Feet hold the values for the item being entered. AddItem copies them into
        /// a new row and then resets Qty and Feet to 1.
        /// </summary>
        decimal Qty { get; set; }
        decimal Rate { get; set; }
        decimal Feet { get; set; }

        /// <summary>
        /// Stores the chosen outsource id for QtyChange and AddItem, then re-renders.
        /// </summary>
        public async void OutSourceIdHasChage(long id)
        {
            OutSourceId = id;
            StateHasChanged();
        }

        /// <summary>
        /// With the include/exclude setting on, fetches the stock for the chosen material into
        /// Stock; with it off, resets Qty to 1 and leaves Stock at its last value. Rate and Feet
        /// are then copied from the material. The Stock value decides the default split between
        /// Include and Exclude.
        /// </summary>
        public async void MaterialHasChage(MeterialMaster meterialMaster)
        {
            SelectedMeterialMaster = meterialMaster;
            if (settingsViewModel.OutwardMaterialIncludeExcludeEligible)
            {
                var stockDetails = await httpContext.PostItem<BalanceMaterialRequestcs>(new BalanceMaterialRequestcs() { MaterialId = meterialMaster.Id }, "api/OutwardTransaction/GetStockDetailsAsync");
                if (stockDetails != null)
                {
                    // The response is converted back to text and deserialised. Its Qty is the
                    // available stock for this material.
                    var balanceMaterialList = JsonConvert.DeserializeObject<BalanceMaterialList>(stockDetails.ToString());
                    Stock = balanceMaterialList.Qty;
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

            // With Stock 5, the item defaults to Include 1 and Exclude 0 from internal stock. With
            // Stock 0 or less, it defaults to Exclude 1, which must come from an outsource
            // company, and include is disabled.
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

            // Totals are recomputed from _items, which this method does not change.
            AutoCalculateEstimateValue(_items);
            AutoCalculateLoadingCharges(_items);
        }
        /// <summary>
        /// Splits the typed quantity between Include and Exclude. When stock is eligible, quantity
        /// up to Stock goes to Include. For example, with Stock 5, typing 8 gives Include 5 and
        /// Exclude 0 plus a warning; the extra 3 are not moved to Exclude. When stock is not
        /// eligible, the whole quantity goes to Exclude. Qty itself keeps the typed value.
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
                // Exclude is set even without an outsource company; the warning does not block it.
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
        /// <summary>
        /// Last stock figure fetched for the selected material. Include and Exclude are the
        /// internal-stock and outsourced parts of the quantity being entered.
        /// </summary>
        private decimal Stock { get; set; }
        decimal Include { get; set; }
        decimal Exclude { get; set; }
        /// <summary>
        /// Returns to the outward list page.
        /// </summary>
        private void Cancel()
        {
            NavigationHelper.NavigateTo(redirectURL);
        }
        /// <summary>
        /// Recomputes totals, attaches the rows to the header, and then picks the call. Renewal is
        /// checked first, then the Update and Delete captions, and anything else is a create.
        /// Update and create refuse to post when both row lists are empty; renewal and delete post
        /// without that check.
        /// </summary>
        private async void OnValidSubmit(EditContext context)
        {
            isVisible = true;
            AutoCalculateEstimateValue(_items);
            AutoCalculateLoadingCharges(_items);
            StateHasChanged();
            InOutwardDetailDTO.InOutwardItemDTOs = _items;
            // Cleared first so that a record that is not scaffolding, or has no scaffolding rows,
            // is saved without any.
            InOutwardDetailDTO.ExtraInfoJson = null;
            if (InOutwardDetailDTO.IsScaffolding && _scaffoldingItems.Any())
            {
                InOutwardDetailDTO.ExtraInfoJson = JsonConvert.SerializeObject(_scaffoldingItems);
            }
            success = true;
            if (type == "renewal")
            {
                var response = await httpContext.PostItem<InOutwardDetailDTO>(InOutwardDetailDTO, "api/OutwardTransaction/RenewalAsync");
                snackbar.Add("Added Successfully.!", Severity.Success);
            }
            else if (button == "Update")
            {
                if (_items.Any() || _scaffoldingItems.Any())
                {
                    var response = await httpContext.PutItem<InOutwardDetailDTO>(InOutwardDetailDTO, "api/OutwardTransaction/UpdateAsync");
                    snackbar.Add("Updated Successfully.!", Severity.Success);
                }
                else
                {
                    snackbar.Add("Empty data not updated.! please check properly", Severity.Error);
                }
            }
            else if (button == "Delete")
            {
                // The doubled braces in the interpolated string produce the literal "{id}", which
                // Replace then swaps for the id parameter. For example, id 42 gives
                // "api/OutwardTransaction/DeleteAsync/42".
                await httpContext.DeleteItem($"api/OutwardTransaction/DeleteAsync/{{id}}".Replace("{id}", id));
                snackbar.Add("Deleted Successfully.!", Severity.Success);
            }
            else if (_items.Any() || _scaffoldingItems.Any())
            {
                var response = await httpContext.PostItem<InOutwardDetailDTO>(InOutwardDetailDTO, "api/OutwardTransaction/AddAsync");
                snackbar.Add("Added Successfully.!", Severity.Success);
            }
            else
            {
                snackbar.Add("Empty data not allow to submit.! please check properly", Severity.Error);
            }

            isVisible = false;
            StateHasChanged();

            // Leaving the page depends only on whether any rows exist, not on which branch ran.
            // When both lists are empty, the user stays on the form with the error showing.
            if (_items.Any() || _scaffoldingItems.Any())
            {
                Cancel();
            }
        }

        /// <summary>
        /// With the include/exclude setting off, appends one editable row from Qty, Rate and Feet,
        /// and repeated materials are allowed. With the setting on, it may add two rows in one
        /// call: an internal-stock row for Include and an outsource row for Exclude. Each of these
        /// is refused if an equivalent row already exists. Include and Exclude are not reset
        /// afterwards.
        /// </summary>
        private async void AddItem()
        {
            if (!settingsViewModel.OutwardMaterialIncludeExcludeEligible)
            {
                isVisible = true;
                StateHasChanged();
                // SelectedMeterialMaster must be set before this runs, because its Id is read
                // directly.
                _items.Add(new InOutwardItemDTO
                {
                    MaterialId = SelectedMeterialMaster.Id,
                    Qty = Qty,
                    ManualRate = Rate,
                    MaterialName = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id)
                        .FirstOrDefault()?.MaterialName,
                    Feet = Feet,
                    IsEdit = true,
                    IsDelete = true,
                    IsExclude = false,
                    AdditionInformationJson = meterialMasters
                        .Where(x => x.Id == SelectedMeterialMaster.Id && x.IsColumnBox).FirstOrDefault()
                        ?.AdditionalInfoJson1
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
                if (Include> 0)
                {
                    // An internal-stock row is identified by the same material with no
                    // OutSourceId, so each material can appear only once from internal stock.
                    if (!_items.Any(x => x.MaterialId == SelectedMeterialMaster.Id && !x.OutSourceId.HasValue))
                    {
                        _items.Add(new InOutwardItemDTO
                        {
                            MaterialId = SelectedMeterialMaster.Id,
                            OriginalQty = Include,
                            Qty = Include,
                            ManualRate = Rate,
                            MaterialName = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id)
                                .FirstOrDefault()?.MaterialName,
                            Feet = Feet,
                            IsDelete = true,
                            IsEdit = false,
                            AdditionInformationJson = meterialMasters
                                .Where(x => x.Id == SelectedMeterialMaster.Id && x.IsColumnBox).FirstOrDefault()
                                ?.AdditionalInfoJson1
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
                    // An outsource row is identified by the material and company together. The
                    // same material from two different companies gives two rows.
                    if (!_items.Any(x => x.MaterialId == SelectedMeterialMaster.Id && x.OutSourceId == OutSourceId))
                    {
                        // Fetches the per-material rates of the selected outsource company. The
                        // row's OutSourceManualRate is taken from the entry matching this
                        // material, or 0 when none matches.
                        var materialList = await httpContext.GetListItems<OutSourceItemDetailsDto>("api/OutSourceDetails/customer/GetAsync/{outsourcedetailid}".Replace("{outsourcedetailid}", OutSourceId.ToString()));

                        _items.Add(new InOutwardItemDTO
                        {
                            MaterialId = SelectedMeterialMaster.Id,
                            OriginalQty = Exclude,
                            Qty = Exclude,
                            ManualRate = Rate,
                            MaterialName = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id)
                                .FirstOrDefault()?.MaterialName,
                            Feet = Feet,
                            IsExclude = true,
                            IsDelete = true,
                            IsEdit = true,
                            OutSourceId = OutSourceId,
                            OutSourceCompanyName = outSourceDetails.Where(x => x.Id == OutSourceId).FirstOrDefault()?.CompanyName,
                            OutSourceManualRate = materialList.Where(x => x.MaterialId == SelectedMeterialMaster.Id).Select(x => x.PerDayRate).FirstOrDefault(),
                            AdditionInformationJson = meterialMasters
                                .Where(x => x.Id == SelectedMeterialMaster.Id && x.IsColumnBox).FirstOrDefault()
                                ?.AdditionalInfoJson1
                        });
                        snackbar.Add("Items added.!", Severity.Success);
                    }
                    else
                    {
                        snackbar.Add("This item already added !", Severity.Warning);
                    }
                }
                Feet = 1;
                Qty = 1;
                isVisible = false;
                StateHasChanged();
            }
            AutoCalculateEstimateValue(_items);
            AutoCalculateLoadingCharges(_items);
        }


        /// <summary>
        /// Adds a row only when Info1 is not null and Amount is above zero; any other input only
        /// shows an error. The copy, followed by a new extraInfoJsonDTO, keeps the stored row
        /// separate from the input object that the form keeps editing.
        /// </summary>
        private void AddScaffoldingItem()
        {
            isVisible = true;
            StateHasChanged();
            if (extraInfoJsonDTO.Info1 != null && extraInfoJsonDTO.Amount > 0)
            {
                _scaffoldingItems.Add(new ExtraInfoJsonDTO
                {
                    Info1 = extraInfoJsonDTO.Info1,
                    Info2= extraInfoJsonDTO.Info2,
                    Info3= extraInfoJsonDTO.Info3,
                    Amount= extraInfoJsonDTO.Amount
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

        /// <summary>
        /// Ignores a null customer. Otherwise it records the customer, loads that customer's sites
        /// and makes sure SiteLocationId belongs to the list. A customer with no sites gets a
        /// single "-SELECT-" placeholder with the default id. For example, with sites 4 and 9 and a
        /// current site of 2, SiteLocationId becomes 4.
        /// </summary>
        private async Task CustomerHasChanged(CustomerDetail customerDetail)
        {
            if (customerDetail == null) return;
            isVisible = true;
            StateHasChanged();
            InOutwardDetailDTO.CustomerId = customerDetail.Id;
            SelectedCustomerDetail = customerDetail;
            var siteLocations = await httpContext.GetListItems<SiteLocations>($"api/SiteLocations/GetListAsync/{{customerId}}".Replace("{customerId}", customerDetail.Id.ToString()));

            if (siteLocations.Any())
            {
                customerSites = siteLocations;
                if (!customerSites.Any())
                {
                    InOutwardDetailDTO.SiteLocationId = default;
                }
            }
            else
            {
                customerSites = new List<SiteLocations>()
                {
                    new SiteLocations()
                    {
                        Id = default,
                        SiteName ="-SELECT-"
                    }
                };
            }

            // A site from the previous customer is not in the new list, so the first site, or the
            // placeholder, is chosen instead.
            if (!customerSites.Any(s => s.Id == InOutwardDetailDTO.SiteLocationId))
            {
                InOutwardDetailDTO.SiteLocationId = customerSites.Any() ? customerSites.FirstOrDefault().Id : default;
                SelectedSiteLocationDetail = customerSites.FirstOrDefault();
            }

            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// A cleared selection stores 0 as the site id.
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
        /// Hidden for every type of material except "Pieces". OutSourceHidden follows the
        /// include/exclude setting and, during initialisation, also the monthly-bill flag.
        /// </summary>
        public bool FeetHidden { get; set; } = false;
        public bool OutSourceHidden { get; set; } = false;
        /// <summary>
        /// Anything other than "Pieces" turns off the monthly bill and hides Feet. The material
        /// list is rebuilt from the full list for the chosen type, and its first material becomes
        /// the selection with its rate, feet and extra JSON. Stock, Include and Exclude are not
        /// refreshed here. When no material has this type, the previous selection stays.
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
        /// Order matters: settings are fetched first because the mode setup, material filtering,
        /// stock check, outsource list and totals all read them. Materials must be loaded before
        /// the totals at the end, since both calculations look materials up by id.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isVisible = true;
            StateHasChanged();
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>($"api/Settings/GetAsync");
            if (!string.IsNullOrEmpty(type))
            {
                _breadcrumbItems.Add(new BreadcrumbItem("Bill Renewal", href: null, disabled: true,icon:Icons.Material.Filled.Autorenew));

                // Values stored under these keys before navigating to renewal.
                var renewalCustomerId = await _localStorage.GetStringAsync("RenewalCustomerId");
                var renewalSiteLocationId = await _localStorage.GetStringAsync("RenewalSiteLocationId");
                var outwardIds = await _localStorage.GetStringArrayAsync("RenewalOutwardIds");
                var _TypeOfMaterial = await _localStorage.GetStringAsync("RenewalTypeOfMaterial");

                InOutwardDetailDTO.Type = "OU";
                InOutwardDetailDTO.Prefix = settingsViewModel.OutwardPrefix;
                InOutwardDetailDTO.OutwardDate = DateTime.Now;
                // The due date is OutwardDueDateDays after now; for example, 30 gives a due date
                // thirty days from the current moment.
                InOutwardDetailDTO.DueDate = DateTime.Now.AddDays(settingsViewModel.OutwardDueDateDays);
                // Convert.ToInt64 turns a missing stored value into 0. A zero customer is then
                // replaced by the first customer further down.
                InOutwardDetailDTO.CustomerId = Convert.ToInt64(renewalCustomerId);
                InOutwardDetailDTO.SiteLocationId = Convert.ToInt64(renewalSiteLocationId);
                InOutwardDetailDTO.OutwardIds = outwardIds;
                InOutwardDetailDTO.TypeOfMaterial = _TypeOfMaterial;

                // The server builds the renewal item rows from the stored outward ids and the
                // header set above.
                var response =await httpContext.PostItem<InOutwardDetailDTO>(InOutwardDetailDTO, "api/OutwardTransaction/GetBulkRenewalData");
                _items = JsonConvert.DeserializeObject<List<InOutwardItemDTO>>(response.ToString());
            }
            else if (string.IsNullOrEmpty(id))
            {
                _breadcrumbItems.Add(new BreadcrumbItem("Create", href: null, disabled: true,icon:Icons.Material.Filled.Create));

                InOutwardDetailDTO.Type = "OU";
                InOutwardDetailDTO.Prefix = settingsViewModel.OutwardPrefix;
                InOutwardDetailDTO.OutwardDate = DateTime.Now;
                InOutwardDetailDTO.DueDate = DateTime.Now.AddDays(settingsViewModel.OutwardDueDateDays);
                
            }
            else
            {
                InOutwardDetailDTO = await httpContext.GetItem<InOutwardDetailDTO>(
                    $"api/OutwardTransaction/GetAsync/{{id}}".Replace("{id}", id));
                _items = InOutwardDetailDTO.InOutwardItemDTOs;
                // A record without ExtraInfoJson starts with an empty scaffolding list.
                _scaffoldingItems = InOutwardDetailDTO.ExtraInfoJson != null ? JsonConvert.DeserializeObject<List<ExtraInfoJsonDTO>>(InOutwardDetailDTO.ExtraInfoJson) : new List<ExtraInfoJsonDTO>();
                if (delete == "delete")
                {
                    _breadcrumbItems.Add(new BreadcrumbItem("Delete", href: null, disabled: true,icon:Icons.Material.Filled.Delete));

                    button = "Delete";
                    isReadOnly = true;
                }
                else
                {
                    _breadcrumbItems.Add(new BreadcrumbItem("Edit", href: null, disabled: true,icon:Icons.Material.Filled.Edit));

                    button = "Update";
                }
            }

            customerDetails =
                await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");
            meterialMasters = await httpContext.GetListItems<MeterialMaster>($"api/MaterialMasters/GetListAsync");
            // tempMeterialMasters keeps the full list. The filters below build new lists from it
            // with Where and ToList instead of changing it.
            tempMeterialMasters = meterialMasters;
            // With the type-of-material dropdown enabled, only materials of the header's type are
            // offered, and the first of them is preselected.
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

            // Outsource companies are needed only when stock is split into internal and outsourced
            // parts. The first company becomes the default when none is chosen.
            if (settingsViewModel.OutwardMaterialIncludeExcludeEligible)
            {
                outSourceDetails = await httpContext.GetListItems<OutSourceDetails>($"api/OutSourceDetails/GetListAsync");
                if (OutSourceId == 0)
                {
                    OutSourceId = outSourceDetails.FirstOrDefault()?.Id ?? 0;
                }
            }

            // Fallback selection when no filter chose a material. With the include/exclude setting
            // on, it runs the same stock check and Include/Exclude split as MaterialHasChage.
            if (SelectedMeterialMaster == null && meterialMasters.Any())
            {
                SelectedMeterialMaster = meterialMasters.FirstOrDefault();
                Qty = 1;
                Rate = meterialMasters.FirstOrDefault().Rate;
                Feet = meterialMasters.FirstOrDefault().Feet;
                additionalInfoJson = meterialMasters.FirstOrDefault().AdditionalInfoJson1;

                if (settingsViewModel.OutwardMaterialIncludeExcludeEligible)
                {
                    var stockDetails = await httpContext.PostItem<BalanceMaterialRequestcs>(new BalanceMaterialRequestcs() { MaterialId = SelectedMeterialMaster.Id }, "api/OutwardTransaction/GetStockDetailsAsync");
                    if (stockDetails != null)
                    {
                        var balanceMaterialList = JsonConvert.DeserializeObject<BalanceMaterialList>(stockDetails.ToString());
                        Stock = balanceMaterialList.Qty;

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


            // When no customer is set, as in create mode or a renewal without a stored id, the
            // first customer is chosen, or 0 when there are none.
            if (InOutwardDetailDTO.CustomerId == default || InOutwardDetailDTO.CustomerId == 0)
            {
                InOutwardDetailDTO.CustomerId = customerDetails.FirstOrDefault()?.Id ?? 0;
                SelectedCustomerDetail = customerDetails.FirstOrDefault();
            }

            // Loads the customer's sites, using a "-SELECT-" placeholder when there are none. An
            // unset site defaults to the first entry.
            if (InOutwardDetailDTO.CustomerId > 0)
            {
                var siteLocations =
                    await httpContext.GetListItems<SiteLocations>(
                        $"api/SiteLocations/GetListAsync/{{customerId}}".Replace("{customerId}", InOutwardDetailDTO.CustomerId.ToString()));
                                customerSites = siteLocations;
                if (!customerSites.Any())
                {
                    customerSites = new List<SiteLocations>()
                    {
                        new SiteLocations()
                        {
                            Id = default,
                            SiteName = "-SELECT-"
                        }
                    };
                }

                if (InOutwardDetailDTO.SiteLocationId == default || InOutwardDetailDTO.SiteLocationId == 0)
                {
                    InOutwardDetailDTO.SiteLocationId =
                        customerSites.Any() ? customerSites.FirstOrDefault().Id : default;
                }
            }

            // Selections for the pickers are set only when both ids are positive. The placeholder
            // site has the default id, so it never becomes the selected site here.
            if (InOutwardDetailDTO.CustomerId > 0 && InOutwardDetailDTO.SiteLocationId > 0)
            {
                SelectedCustomerDetail =
                    customerDetails.FirstOrDefault(x => x.Id == InOutwardDetailDTO.CustomerId);
                SelectedSiteLocationDetail =
                    customerSites.FirstOrDefault(x => x.Id == InOutwardDetailDTO.SiteLocationId);
            }

            isVisible = false;

            // Outsource inputs are hidden when the include/exclude setting is on or the bill is
            // monthly.
            if (settingsViewModel.OutwardMaterialIncludeExcludeEligible || InOutwardDetailDTO.IsMonthlyBill)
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
        /// Runs only when both the input-box and auto-calculate settings are on; otherwise
        /// EstimateValue is left as it was. It sums the material's EstimateValue times the row's
        /// Qty, counts a missing EstimateValue as 0, and skips rows whose material is not in the
        /// current list. For example, 100 × 3 plus a null value × 2 gives 300.
        /// </summary>
        public void AutoCalculateEstimateValue(List<InOutwardItemDTO> _items)
        {
            decimal estimateValue = 0;

            if (settingsViewModel.MaterialMasterEstimateValueInputBox && settingsViewModel.OutwardMaterialAutoCalculateEstimateValue)
            {
                foreach (var item in _items)
                {
                    var meterialMaster = meterialMasters.Where(x => x.Id == item.MaterialId).FirstOrDefault();
                    if (meterialMaster != null)
                    {
                        decimal decimalEstimateValue = meterialMaster.EstimateValue.GetValueOrDefault();
                        estimateValue += decimalEstimateValue * item.Qty;
                    }
                }
                InOutwardDetailDTO.EstimateValue = estimateValue;
                StateHasChanged();
            }
            
        }

        /// <summary>
        /// Needs both settings and the header's IsAutoCalculateLoadingCharges flag; otherwise a
        /// manually entered LoadingCharges is kept. It sums LoadingCharges times Qty over rows
        /// whose material is in the current list. For example, charges of 20 on a row with Qty 5
        /// add 100.
        /// </summary>
        public void AutoCalculateLoadingCharges(List<InOutwardItemDTO> _items)
        {
            decimal loadingCharges = 0;

            if (settingsViewModel.MaterialMasterLoadingChargesInputBox && settingsViewModel.OutwardMaterialAutoCalculateLoadingCharges)
            {
                if (InOutwardDetailDTO.IsAutoCalculateLoadingCharges)
                {
                    foreach (var item in _items)
                    {
                        var meterialMaster = meterialMasters.Where(x => x.Id == item.MaterialId).FirstOrDefault();
                        if (meterialMaster != null)
                        {
                            decimal decimalLoadingCharges = meterialMaster.LoadingCharges.GetValueOrDefault();
                            loadingCharges += decimalLoadingCharges * item.Qty;
                        }
                    }
                    InOutwardDetailDTO.LoadingCharges = loadingCharges;
                    StateHasChanged();
                }
            }
        }

        /// <summary>
        /// Asks the server for the current customer and site's balance materials, from a fixed
        /// early start date up to now. Each balance row becomes an item whose Qty and OriginalQty
        /// are the balance and whose rate is the per-day rate. A missing company name becomes
        /// "Internal Stock", and a null response gives an empty list.
        /// </summary>
        private async Task<List<InOutwardItemDTO>> InvoiceLoad(long outwardId = 0)
        {
            try
            {
                var stockDetails =
                    await httpContext.PostItem<BalanceMaterialRequestcs>(
                        new BalanceMaterialRequestcs()
                        {
                            CustomerId = InOutwardDetailDTO.CustomerId,
                            SiteLocationId = InOutwardDetailDTO.SiteLocationId,
                            FromDate = new DateTime(1990, 01, 01),
                            ToDate = DateTime.Now,
                            BalanceMaterial = true,
                            OutwardId = outwardId
                        },
                        "api/OutwardTransaction/GetBalanceListAsync");
                if (stockDetails != null)
                {
                    var list = JsonConvert.DeserializeObject<List<BalanceMaterialList>>(stockDetails.ToString());

                    return list.Select(x => new InOutwardItemDTO()
                    {
                        MaterialName = x.MaterialName,
                        MaterialId = x.MaterialId,
                        Qty = x.Qty,
                        OriginalQty = x.Qty,
                        ManualRate = x.PerDayRate,
                        OutSourceCompanyName = x.OutSourceCompanyName ?? "Internal Stock",
                        OutSourceId = x.OutSourceId
                    }).ToList();
                }

                return new List<InOutwardItemDTO>();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Clears both ids and shows "-SELECT-" placeholders in the customer and site pickers.
        /// customerSites still holds the previous customer's sites.
        /// </summary>
        private async Task ClearCustomerHasChanged()
        {
            isVisible = true;
            StateHasChanged();

            InOutwardDetailDTO.CustomerId = default;
            InOutwardDetailDTO.SiteLocationId = default;
            SelectedCustomerDetail = new CustomerDetail()
            {
                Id = default,
                CustomerName = "-SELECT-"
            };
            SelectedSiteLocationDetail = new SiteLocations()
            {
                Id = default,
                SiteName = "-SELECT-"
            };
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Clears only the site, leaving the customer and the loaded site list unchanged.
        /// </summary>
        private async Task ClearSiteLocationHasChanged()
        {
            InOutwardDetailDTO.SiteLocationId = default;
            SelectedSiteLocationDetail = new SiteLocations()
            {
                Id = default,
                SiteName = "-SELECT-"
            };
        }
    }
}
