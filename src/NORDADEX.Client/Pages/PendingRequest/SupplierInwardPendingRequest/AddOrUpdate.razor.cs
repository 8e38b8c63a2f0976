/*
 * A Blazor page for creating, editing or deleting a supplier inward pending request.
 * OnInitializedAsync loads vendors, rental outsource details and material masters. When an id is
 * given, it also fetches the existing request and picks Update or Delete mode from the delete
 * route segment. AddItem appends the selected material and quantity to the shared _items list and
 * narrows the selectable materials to those not yet added. OnValidSubmit attaches _items to the
 * DTO, calls the API matching the button label, then returns to the index page.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.PendingRequest.SupplierInwardPendingRequest
{
    [Authorize]
    [Route("/pendingrequest/supplierinwardpendingrequest/addorupdate/{id}")]
    [Route("/pendingrequest/supplierinwardpendingrequest/addorupdate")]
    [Route("/pendingrequest/supplierinwardpendingrequest/addorupdate/{delete}/{id}")]
    public partial class AddOrUpdate : ComponentBase
    {
        [Inject]
        private ISnackbar snackbar { get; set; }

        [Inject]
        private NavigationManager NavigationHelper { get; set; }

        [Inject]
        private HttpClientBase httpContext { get; set; }

        [Inject]
        private HttpClientBase httpClient { get; set; }

        [Parameter]
        public string id { get; set; }

        /// <summary>
        /// Filled only by the third route; only the literal value "delete" switches the page to
        /// delete mode, and any other value leads to edit.
        /// </summary>
        [Parameter]
        public string delete { get; set; }

        [Parameter]
        public PurchaseEntryRequestDTO purchaseEntryRequestDTO { get; set; } = new PurchaseEntryRequestDTO();

        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new();

        private List<OutSourceDetails> outSourceDetails = new List<OutSourceDetails>();
        private List<Vendor> vendor = new List<Vendor>();

        private List<MeterialMaster> meterialMasters = new List<MeterialMaster>();

        /// <summary>
        /// Keeps the full material list from the API, while meterialMasters is rebuilt from it as
        /// the materials not yet present in _items.
        /// </summary>
        private List<MeterialMaster> TempMeterialMasters = new List<MeterialMaster>();
        private List<PurchaseEntryItemDetailsDTO> _items = new List<PurchaseEntryItemDetailsDTO>();
        private List<BreadcrumbItem> _breadcrumbItems = new()
        {
            new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
           new BreadcrumbItem("SupplierInward PendingRequest", href: "#", icon: Icons.Material.Filled.PendingActions)
        };

        bool success;
        /// <summary>
        /// The label doubles as the mode: "Update" sends a PUT, "Delete" sends a DELETE, and
        /// anything else, including the default "Save", sends a POST.
        /// </summary>
        string button = "Save";
        bool accountTypeDisable;

        bool isVisible = false;
        bool isReadOnly = false;
        bool ReadOnly { get; set; }

        private void Cancel() => NavigationHelper.NavigateTo("/pendingrequest/supplierinwardpendingrequest/index");

        private async void OnValidSubmit(EditContext context)
        {
            // Rows live in _items while the form is edited and are attached to the DTO only here,
            // so the request carries every row added by AddItem or loaded for editing.
            purchaseEntryRequestDTO.Items = _items;

            success = true;
            if (button == "Update")
            {
                await httpContext.PutItem<PurchaseEntryRequestDTO>(purchaseEntryRequestDTO, "api/PurchaseEntryRequest/UpdateAsync");
                snackbar.Add("Updated Successfully.!", Severity.Success);
            }
            else if (button == "Delete")
            {
                // The doubled braces produce a literal "{id}" in the interpolated string, which
                // Replace then swaps for the route id.
                await httpContext.DeleteItem($"api/PurchaseEntryRequest/DeleteAsync/{{id}}".Replace("{id}", id));
                snackbar.Add("Deleted Successfully.!", Severity.Success);
            }
            else
            {
                await httpContext.PostItem<PurchaseEntryRequestDTO>(purchaseEntryRequestDTO, "api/PurchaseEntryRequest/AddAsync");
                snackbar.Add("Added Successfully.!", Severity.Success);
            }
            StateHasChanged();
            Cancel();
        }

        /// <summary>
        /// Qty is copied into each new row by AddItem and is not reset afterwards, so the next row
        /// starts with the same quantity.
        /// </summary>
        decimal Qty = 0;
        decimal Rate = 0;
        private void AddItem()
        {
            // Nothing is added when no material is selected, which is the state once every
            // material is already in the list.
            if (SelectedMeterialMaster == null)
            {
                return;
            }
            _items.Add(new PurchaseEntryItemDetailsDTO()
            {
                MaterialId = SelectedMeterialMaster.Id,
                Quantity = Qty,
                MaterialName = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id).FirstOrDefault()?.MaterialName,
            });
            // Example: with materials 1, 2 and 3 and items holding 1 and 3, the list becomes just
            // material 2, which is then preselected; once all are added, the selection becomes
            // null.
            meterialMasters = TempMeterialMasters.Where(x => !_items.Select(c => c.MaterialId).Contains(x.Id)).ToList();
            if (meterialMasters.Any())
            {
                SelectedMeterialMaster = meterialMasters.FirstOrDefault();
            }
            else
            {
                SelectedMeterialMaster = null;
            }
            StateHasChanged();
            snackbar.Add("Items added.!", Severity.Success);
        }

        protected override async Task OnInitializedAsync()
        {
            isVisible = true;

            vendor = await httpContext.GetListItems<Vendor>("api/Vendor/GetListAsync");

            outSourceDetails = await httpContext.GetListItems<OutSourceDetails>("api/OutSourceDetails/GetListAsync");
            // Only outsource entries whose IsRental is true are offered in the picker.
            outSourceDetails = outSourceDetails.Where(x => x.IsRental == true).ToList();

            // Matches an id already present on the parameter DTO to its object so the picker can
            // show it.
            if (purchaseEntryRequestDTO.OutSourceDetailsId > 0)
            {
                purchaseEntryRequestDTO.SelectedOutSourceDetail = outSourceDetails.FirstOrDefault(x => x.Id == purchaseEntryRequestDTO.OutSourceDetailsId);
            }
            if (string.IsNullOrEmpty(id))
            {
                _breadcrumbItems.Add(new BreadcrumbItem("Create", href: null, disabled: true, icon: Icons.Material.Filled.Create));
                // New requests default to the current local time and to rental.
                purchaseEntryRequestDTO.PurchaseDate = DateTime.Now;
                purchaseEntryRequestDTO.IsRental = true;
            }
            else
            {
                // The fetched DTO replaces the parameter instance, and its Items list becomes
                // _items, so later added rows go into that same list.
                purchaseEntryRequestDTO = await httpContext.GetItem<PurchaseEntryRequestDTO>($"api/PurchaseEntryRequest/GetAsync/{{id}}".Replace("{id}", id));
                _items = purchaseEntryRequestDTO.Items;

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

            meterialMasters = await httpContext.GetListItems<MeterialMaster>("api/MaterialMasters/GetListAsync");
            // Both fields point to the same list at this point; the filters below and in AddItem
            // assign new lists, so TempMeterialMasters keeps all materials.
            TempMeterialMasters = meterialMasters;

            if (_items.Any())
            {
                meterialMasters = TempMeterialMasters.Where(x => !_items.Select(c => c.MaterialId).Contains(x.Id)).ToList();
            }

            if (SelectedMeterialMaster == null && meterialMasters.Any())
            {
                SelectedMeterialMaster = meterialMasters.FirstOrDefault();
            }
            // Set true at the start and false here, so it brackets the loading calls.
            isVisible = false;

            StateHasChanged();
        }

        private MeterialMaster SelectedMeterialMaster { get; set; }

        private async Task<IEnumerable<MeterialMaster>> MeterialSearch(string value, CancellationToken token)
        {
            // Matches the text anywhere in the name, ignoring case, and sorts by name; a blank
            // value returns all remaining materials sorted.
            if (!string.IsNullOrWhiteSpace(value))
                return meterialMasters.Where(x => x.MaterialName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.MaterialName).ToList();
            return meterialMasters.OrderBy(x => x.MaterialName).ToList();
        }
        public async Task MaterialHasChage(MeterialMaster meterialMaster)
        {
            SelectedMeterialMaster = meterialMaster;
        }
        public void DateChanged(string value)
        {
            // The text is accepted only if it exactly matches one of Constants.DateFormats;
            // otherwise PurchaseDate keeps its previous value.
            if (DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime dateTime))
            {
                purchaseEntryRequestDTO.PurchaseDate = dateTime;
            }
        }
        private async Task OutSourceHasChanged(OutSourceDetails outSourceDetails)
        {
            // A null selection, as when the picker is cleared, stores id 0.
            purchaseEntryRequestDTO.OutSourceDetailsId = outSourceDetails?.Id ?? 0;
            purchaseEntryRequestDTO.SelectedOutSourceDetail = outSourceDetails;
            StateHasChanged();
        }
        private async Task<IEnumerable<OutSourceDetails>> OutSourceSearch(string value, CancellationToken token)
        {
            // Filtered results keep list order and are not sorted, unlike the unfiltered branch.
            if (!string.IsNullOrWhiteSpace(value))
                return outSourceDetails.Where(x => x.CompanyName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return outSourceDetails.OrderBy(x => x.CompanyName).ToList();
        }
        private async Task ClearOutSourceChanged()
        {
            purchaseEntryRequestDTO.OutSourceDetailsId = 0;
            // Instead of null, a placeholder with id 0 and the text "-SELECT-" is assigned, so the
            // picker shows that label.
            purchaseEntryRequestDTO.SelectedOutSourceDetail = new OutSourceDetails()
            {
                Id = 0,
                CompanyName = "-SELECT-"
            };
            StateHasChanged();
        }
    }
}
