/*
 * Backs a Blazor page that creates, edits or deletes a quotation record through the
 * outward-transaction API. OnInitializedAsync loads settings first, then the existing record when
 * an id is routed in, then customers, materials and the chosen customer's sites, and fills in
 * defaults. The material fields feed AddItem, which appends line items to _items, while
 * AddScaffoldingItem collects extra entries that OnValidSubmit serializes into ExtraInfoJson. The
 * button value set during initialization decides whether submit updates, deletes or adds. When the
 * settings enable include/exclude, the stock fetched for the selected material splits each
 * quantity into an included part and an excluded part.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

using Newtonsoft.Json;
using NORDADEX.Client.Pages.Masters.Customers;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Transactions.Quotation
{
    [Authorize]
    [Route("/transactions/quotation/addorupdate/{id}")]
    [Route("/transactions/quotation/addorupdate")]
    [Route("/transactions/quotation/addorupdate/{delete}/{id}")]
    public partial class AddOrUpdate
    {
        [Inject]
        private ISnackbar? snackbar { get; set; }

        [Inject]
        private IDialogService _dialogService { get; set; }

        /// <summary>
        /// Route value: empty or missing means create mode; otherwise it loads the record in
        /// OnInitializedAsync and builds the delete URL in OnValidSubmit.
        /// </summary>
        [Parameter]
        public string? id { get; set; }
        /// <summary>
        /// Only the exact text "delete" switches to read-only delete mode; any other value in this
        /// route segment falls through to edit mode.
        /// </summary>
        [Parameter]
        public string? delete { get; set; }

        [Inject]
        NavigationManager NavigationHelper { get; set; }
        /// <summary>
        /// Target of Cancel, which OnValidSubmit also calls after a submit while either item list
        /// is non-empty.
        /// </summary>
        public string redirectURL { get; set; } = "/transactions/quotation/index";

        [Inject]
        private HttpClientBase? httpContext { get; set; }

        [Parameter]
        public InOutwardDetailDTO InOutwardDetailDTO { get; set; } = new InOutwardDetailDTO();
        /// <summary>
        /// Bound input for one scaffolding entry; AddScaffoldingItem copies its values and then
        /// swaps in a fresh instance, so the list never holds the object the form is editing.
        /// </summary>
        private ExtraInfoJsonDTO extraInfoJsonDTO = new ExtraInfoJsonDTO();
        private bool success;
        /// <summary>
        /// Set true before async or list work and false after, with StateHasChanged at each step so
        /// the page re-renders in both states.
        /// </summary>
        private bool isVisible;
        private bool isReadOnly;

        private List<CustomerDetail> customerDetails = new List<CustomerDetail>();
        private List<SiteLocations> customerSites = new List<SiteLocations>();
        private List<MeterialMaster> meterialMasters = new List<MeterialMaster>();

        /// <summary>
        /// In edit mode this becomes the same list instance as the loaded DTO's InOutwardItemDTOs,
        /// and OnValidSubmit assigns it back before sending.
        /// </summary>
        private List<InOutwardItemDTO> _items = new();

        private List<ExtraInfoJsonDTO> _scaffoldingItems = new List<ExtraInfoJsonDTO>();
        private SettingsViewModel settingsViewModel = new SettingsViewModel();


        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>()
    {
        new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
        new BreadcrumbItem("Quotation", href: "#", icon: Icons.Material.Filled.ArrowCircleRight)
    };

        /// <summary>
        /// Holds "Save", "Update" or "Delete", set in OnInitializedAsync and compared as plain text
        /// in OnValidSubmit, so these exact strings select the action.
        /// </summary>
        private string button = "Save";

        /// <summary>
        /// Entry state shared by MaterialHasChage, QtyChange and AddItem: Stock is the last fetched
        /// balance, and Include and Exclude are Qty split against it.
        /// </summary>
        long MaterialId;
        decimal Qty;
        decimal Rate;
        decimal Feet;
        decimal Stock;
        decimal Include;
        decimal Exclude;

        public void FormClick()
        {

        }

        public async Task CreateAsync()
        {
            DialogParameters keyValuePairs = new DialogParameters();
            keyValuePairs.Add("siteLocation", new SiteLocations());
            // The dialog starts with an empty SiteLocations; a null Data result means it was
            // closed without saving, so nothing is posted.
            var dialogResult = await _dialogService.Show<AddSiteLocationDialog>("New Site Location", keyValuePairs).Result;
            if (dialogResult.Data != null)
            {
                await httpContext.PostItem<SiteLocations>(dialogResult.Data as SiteLocations, "api/SiteLocations/AddAsync");
                // LoadData replaces customerSites with the list from
                // api/SiteLocations/GetListAsync, which is called without a customer id.
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }

        public async Task CreateCustomerAsync()
        {
            var keyValues = new DialogParameters();
            // Prefills the required customer fields with "NA" and a default state, so the dialog
            // opens already complete.
            keyValues.Add("customerDetailsDto", new CustomerDetailsDto { Address1 = "NA", Address2 = "NA", ContactPerson = "NA", ContactNumber = "NA", CustomerSiteWiseBillGenerator = true, Gst = "NA", ReferralAddress = "NA", ReferralName = "NA", ReferralNumber = "NA", State = "Tamil Nadu", BookPageNo = "NA" });
            var dialogResult = await _dialogService.Show<Masters.Customers.AddOrUpdate>("Create", keyValues).Result;
            if (dialogResult.Data != null)
            {
                await httpContext.PostItem<CustomerDetailsDto>(dialogResult.Data as CustomerDetailsDto, "api/CustomerDetails/AddAsync");
                // Reloads the customer list so the new customer can be selected at once.
                customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }

        protected async Task LoadData()
        {
            customerSites = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync");
        }

        /// <summary>
        /// Input that fails to parse with Constants.DateFormats is ignored silently. The outward
        /// date is accepted only if it is not after DueDate, so equal dates pass: with DueDate on
        /// the 10th, the 10th is stored and the 11th raises an error.
        /// </summary>
        public void DateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime dueDate))
            {
                if (!(dueDate > InOutwardDetailDTO.DueDate))
                {
                    InOutwardDetailDTO.OutwardDate = dueDate;
                }
                else
                {
                    snackbar.Add("Outward Date and DueDate Range wrong.!", Severity.Error);
                }
            }
        }

        public void DueDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime dueDate))
            {
                // Mirror of DateChanged: the due date is accepted only when it is on or after
                // OutwardDate.
                if (InOutwardDetailDTO.OutwardDate <= dueDate)
                {
                    InOutwardDetailDTO.DueDate = dueDate;
                }
                else
                {
                    snackbar.Add("Outward Date and DueDate Range wrong.!", Severity.Error);
                }
            }
        }

        /// <summary>
        /// async void, so callers can't await it, and Stock, Feet and Rate change only after the
        /// stock request returns. With include/exclude on, it re-splits the current Qty against the
        /// new stock. Otherwise it resets Qty to 1.
        /// </summary>
        public async void MaterialHasChage(long materialId)
        {
            MaterialId = materialId;
            var meterial = meterialMasters.Where(x => x.Id == materialId).FirstOrDefault();

            if (settingsViewModel.OutwardMaterialIncludeExcludeEligible)
            {
                var stock = await httpContext.PostItem<BalanceMaterialRequestcs>(new BalanceMaterialRequestcs { MaterialId = materialId }, "api/OutwardTransaction/GetStockDetailsAsync");
                if (stock != null)
                {
                    // The returned object is turned into text and deserialized as
                    // BalanceMaterialList to read the available quantity.
                    BalanceMaterialList data = JsonConvert.DeserializeObject<BalanceMaterialList>(stock.ToString());
                    Stock = data.Qty;
                    QtyChange(Qty);

                    StateHasChanged();
                }
            }
            else
            {
                Qty = 1;
            }

            Feet = meterial.Feet;
            Rate = meterial.Rate;
        }
        /// <summary>
        /// Splits qty against Stock. With Stock 10, qty 4 gives Include 4 and Exclude 0, and qty 15
        /// gives Include 10 and Exclude 5. The Stock &lt; 0 branch is reached only when qty exceeds
        /// Stock: with Stock -2 and qty 3, it gives Include 0 and Exclude 3.
        /// </summary>
        public void QtyChange(decimal qty)
        {
            Qty = qty;
            if (qty <= Stock)
            {
                Include = qty;
                Exclude = 0;
            }
            else if (Stock < 0)
            {
                Include = 0;
                Exclude = Qty;
            }
            else
            {
                Include = Stock;
                Exclude = Qty - Stock;
            }
            StateHasChanged();
        }

        void Cancel() => NavigationHelper.NavigateTo(redirectURL, false, false);

        /// <summary>
        /// async void event handler. ExtraInfoJson is cleared before it is rebuilt, so removing
        /// every scaffolding entry or unchecking IsScaffolding drops JSON left from the loaded
        /// record.
        /// </summary>
        private async void OnValidSubmit(EditContext context)
        {
            isVisible = true;
            StateHasChanged();
            InOutwardDetailDTO.InOutwardItemDTOs = _items;

            InOutwardDetailDTO.ExtraInfoJson = null;
            if (InOutwardDetailDTO.IsScaffolding && _scaffoldingItems.Any())
            {
                InOutwardDetailDTO.ExtraInfoJson = JsonConvert.SerializeObject(_scaffoldingItems);
            }

            success = true;
            // Update and Add both refuse to send when both lists are empty. Delete sends
            // regardless, using the routed id.
            if (button == "Update")
            {
                if (_items.Any() || _scaffoldingItems.Any())
                {
                    await httpContext.PutItem<InOutwardDetailDTO>(InOutwardDetailDTO, "api/OutwardTransaction/UpdateAsync");
                    snackbar.Add("Updated Successfully.!", Severity.Success);
                }
                else
                {
                    snackbar.Add("Empty data not updated.! please check properly", Severity.Error);
                }
            }
            else if (button == "Delete")
            {
                await httpContext.DeleteItem("api/OutwardTransaction/DeleteAsync/{id}".Replace("{id}", id));
                snackbar.Add("Deleted Successfully.!", Severity.Success);
            }
            else if (_items.Any() || _scaffoldingItems.Any())
            {
                await httpContext.PostItem<InOutwardDetailDTO>(InOutwardDetailDTO, "api/OutwardTransaction/AddAsync");
                snackbar.Add("Added Successfully.!", Severity.Success);
            }
            else
            {
                snackbar.Add("Empty data not allow to submit.! please check properly", Severity.Error);
            }

            isVisible = false;
            StateHasChanged();
            // Navigates away only when an item list is non-empty, so a rejected empty submit
            // leaves the user on the page with the error shown.
            if (_items.Any() || _scaffoldingItems.Any())
            {
                Cancel();
            }
        }

        /// <summary>
        /// Without include/exclude, adds one editable, deletable line with Qty as entered. With it,
        /// adds up to two locked lines: the included part, and the excluded part flagged IsExclude.
        /// For Include 10 and Exclude 5 that is two lines of 10 and 5.
        /// </summary>
        private void AddItem()
        {
            if (!settingsViewModel.OutwardMaterialIncludeExcludeEligible)
            {
                isVisible = true;
                StateHasChanged();

                _items.Add(new InOutwardItemDTO
                {
                    MaterialId = MaterialId,
                    Qty = Qty,
                    ManualRate = Rate,
                    MaterialName = meterialMasters.Where(x => x.Id == MaterialId).FirstOrDefault()?.MaterialName,
                    Feet = Feet,
                    IsEdit = true,
                    IsDelete = true,
                    IsExclude = false
                });
                // Resets Feet and Qty to 1 rather than to the material's values; MaterialId and
                // Rate carry over to the next entry.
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
                    _items.Add(new InOutwardItemDTO
                    {
                        MaterialId = MaterialId,
                        OriginalQty = Include,
                        Qty = Include,
                        ManualRate = Rate,
                        MaterialName = meterialMasters.Where(x => x.Id == MaterialId).FirstOrDefault()?.MaterialName,
                        Feet = Feet,
                        IsDelete = false,
                        IsEdit = false,
                    });
                }

                if (Exclude > 0)
                {
                    _items.Add(new InOutwardItemDTO
                    {
                        MaterialId = MaterialId,
                        OriginalQty = Exclude,
                        Qty = Exclude,
                        ManualRate = Rate,
                        MaterialName = meterialMasters.Where(x => x.Id == MaterialId).FirstOrDefault()?.MaterialName,
                        Feet = Feet,
                        IsExclude = true,
                        IsDelete = true,
                        IsEdit = false
                    });
                }


                Feet = 1;
                Qty = 1;
                // Zeroing Include and Exclude means another AddItem adds nothing until QtyChange
                // or MaterialHasChage recomputes the split.
                Include = 0;
                Exclude = 0;
                isVisible = false;
                StateHasChanged();
                snackbar.Add("Items added.!", Severity.Success);
            }
        }

        private void AddScaffoldingItem()
        {
            isVisible = true;
            StateHasChanged();
            // Info1 must be non-null and Amount positive; Info2 and Info3 may be empty.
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

        /// <summary>
        /// Loads the sites of the chosen customer. When there are none, it shows a single
        /// "-SELECT-" placeholder with Id 0. The current site is then kept only if it is in the new
        /// list; otherwise it becomes the first entry. For example, site 7 with a new list of sites
        /// 3 and 4 becomes 3.
        /// </summary>
        private async Task CustomerHasChanged(long customerId)
        {
            isVisible = true;
            StateHasChanged();
            InOutwardDetailDTO.CustomerId = customerId;
            var sites = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync/{customerId}".Replace("{customerId}", customerId.ToString()));

            if (sites.Any())
            {
                customerSites = sites;
                if (!customerSites.Any())
                {
                    InOutwardDetailDTO.SiteLocationId = 0;
                }
            }
            else
            {
                customerSites = new List<SiteLocations>() { new SiteLocations { Id = 0, SiteName = "-SELECT-" } };
            }

            if (!customerSites.Any(s => s.Id == InOutwardDetailDTO.SiteLocationId))
            {
                InOutwardDetailDTO.SiteLocationId = customerSites.Any() ? customerSites.FirstOrDefault().Id : 0;

            }
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Settings load first because the due-date offset and the include/exclude flag used below
        /// come from them.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isVisible = true;
            StateHasChanged();
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");

            #region "Title based on passed variable"
            if (String.IsNullOrEmpty(id))
            {
                _breadcrumbItems.Add(new BreadcrumbItem("Create", href: null, disabled: true, icon: Icons.Material.Filled.Edit));
                InOutwardDetailDTO.Type = "QU";
                InOutwardDetailDTO.OutwardDate = DateTime.Now;
                // The default due date is the current time plus OutwardDueDateDays.
                InOutwardDetailDTO.DueDate = DateTime.Now.AddDays(settingsViewModel.OutwardDueDateDays);
            }
            else
            {
                InOutwardDetailDTO = await httpContext.GetItem<InOutwardDetailDTO>("api/OutwardTransaction/GetAsync/{id}".Replace("{id}", id));
                _items = InOutwardDetailDTO.InOutwardItemDTOs;
                // A null ExtraInfoJson gives an empty list, so the Any checks on submit still
                // work.
                _scaffoldingItems = InOutwardDetailDTO.ExtraInfoJson != null ? JsonConvert.DeserializeObject<List<ExtraInfoJsonDTO>>(InOutwardDetailDTO.ExtraInfoJson) : new List<ExtraInfoJsonDTO>();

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
            #endregion

            customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");
            meterialMasters = await httpContext.GetListItems<MeterialMaster>("api/MaterialMasters/GetListAsync");

            // MaterialId starts at 0, so the first material becomes the default entry. Stock is
            // fetched here without QtyChange, so Include and Exclude stay 0 until the quantity or
            // material changes.
            if (MaterialId == 0 && meterialMasters.Any())
            {
                MaterialId = meterialMasters.FirstOrDefault().Id;
                Qty = 1;
                Rate = meterialMasters.FirstOrDefault().Rate;
                Feet = meterialMasters.FirstOrDefault().Feet;

                if (settingsViewModel.OutwardMaterialIncludeExcludeEligible)
                {
                    var stock = await httpContext.PostItem<BalanceMaterialRequestcs>(new BalanceMaterialRequestcs { MaterialId = MaterialId }, "api/OutwardTransaction/GetStockDetailsAsync");
                    if (stock != null)
                    {
                        BalanceMaterialList data = JsonConvert.DeserializeObject<BalanceMaterialList>(stock.ToString());
                        Stock = data.Qty;
                        StateHasChanged();
                    }

                }

            }

            // Defaults to the first customer, or 0 when there are none; sites are loaded only for
            // a positive customer id.
            if (InOutwardDetailDTO.CustomerId == 0)
            {
                InOutwardDetailDTO.CustomerId = customerDetails.FirstOrDefault()?.Id ?? 0;
            }
            if (InOutwardDetailDTO.CustomerId > 0)
            {
                customerSites = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync/{customerId}".Replace("{customerId}", InOutwardDetailDTO.CustomerId.ToString()));

                if (!customerSites.Any())
                {
                    customerSites = new List<SiteLocations>() { new SiteLocations { Id = 0, SiteName = "-SELECT-" } };
                }

                // A site id from a loaded record is kept as it is; only 0 is replaced with the
                // first listed site.
                if (InOutwardDetailDTO.SiteLocationId == 0)
                {
                    InOutwardDetailDTO.SiteLocationId = customerSites.Any() ? customerSites.FirstOrDefault().Id : 0;

                }
            }
            isVisible = false;
            StateHasChanged();
        }
    }
}
