/*
 * Code-behind for the purchase list page. At start it loads settings and purchase rows over HTTP,
 * and _quickFilter filters rows by vendor name. Add and edit route to the add-or-update page, and
 * delete confirms before calling the API and reloading. ReportAsync fetches a report and opens it
 * through JavaScript. AddPayment builds a PurhcaseDTO from the chosen row and opens a drawer by
 * setting openv3, anchorv3, width and height.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Purchase.Purchase
{
    public partial class Index
    {
        private bool openv3;
        private Anchor anchorv3;
        private string width;
        private string height;
        private string _searchString;
        public bool isVisible;

        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        /// <summary>
        /// Starts empty and is replaced wholesale by LoadData.
        /// </summary>
        private IEnumerable<PurchaseListDTO> Elements = new List<PurchaseListDTO>();
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
        {
                    new BreadcrumbItem("Home", "#", false,icon:Icons.Material.Filled.Home),
                    new BreadcrumbItem("Purchase", "#", false,icon:Icons.Material.Filled.Inventory2)
        };
        /// <summary>
        /// Built by AddPayment from the selected row for the drawer.
        /// </summary>
        PurhcaseDTO MaterialDto { get; set; }
        
        private async Task DeleteAsync(PurchaseListDTO e)
        {
            var result = await _dialogService.ShowMessageBox
            (
                "Delete Confirmation",
                "Deleting can not be undone!",
                yesText: "Delete!",
                cancelText: "Cancel"
            );
            // A dismissed box gives null, which counts as cancel here.
            if (result.GetValueOrDefault())
            {
                await httpContext.DeleteItem("api/Purchase/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));
                await LoadData();
                snackbar.Add($"Record Deleted", Severity.Success);
            }
        }

        public async Task UpdateCustomerSiteAsync(Vendor e)
        {
        }

        /// <summary>
        /// Empty or whitespace search keeps every row; otherwise a case-insensitive substring match
        /// on VendorName decides.
        /// </summary>
        private Func<PurchaseListDTO, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;
            if (x.VendorName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            return false;
        };
        /// <summary>
        /// The row id goes into PurchaseDetailId and the row's SalesDate becomes DueDate. The
        /// totals are copied, and the payment date is today with the time part zeroed.
        /// </summary>
        public async Task AddPayment(PurchaseListDTO m)
        {
            openv3 = true;
            MaterialDto = new PurhcaseDTO() { PurchaseDetailId =  m.Id,DueDate = m.SalesDate, TotalAmount = m.TotalAmount, AmountPayable = m.AmountPayable, PaymentMethodDTO = new PaymentMethodDTO() { PaymentDate = System.DateTime.Now.Date } };
            OpenDrawerv3(Anchor.End);
            StateHasChanged();
        }
     
       
        /// <summary>
        /// Only the End anchor sets the drawer to half width and full height.
        /// </summary>
        private void OpenDrawerv3(Anchor anchor)
        {
            openv3 = true;
            anchorv3 = anchor;
            if (anchor == Anchor.End)
            {
                width = "50%";
                height = "100%";
            }
        }

        protected override async Task OnInitializedAsync()
        {
            isVisible = true;
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();
            isVisible = false;
            this.StateHasChanged();
        }
        protected async Task LoadData()
        {
            Elements = await httpContext.GetListItems<PurchaseListDTO>("api/Purchase/GetListAsync");
        }

        private async Task CreateSalesAsync()
        {
            NavigationHelper.NavigateTo($"/purchase/purchase/addorupdate");
        }

        public async Task UpdateSalesAsync(PurchaseListDTO ee)
        {
            // The id is interpolated directly as the last route segment.
            NavigationHelper.NavigateTo($"/purchase/purchase/addorupdate/{ee.Id}");
        }


        [Inject] private Microsoft.JSInterop.IJSRuntime JS { get; set; }

        [Inject] private NavigationManager NavigationHelper { get; set; }

        [Inject] private HttpClientBase httpContext { get; set; }

        [Inject] private ISnackbar snackbar { get; set; }

        [Inject] private IDialogService _dialogService { get; set; }

        public async Task ReportAsync(PurchaseListDTO e)
        {
            isVisible = true;
            // The doubled braces emit a literal {id} in the interpolated string, which Replace
            // then swaps for the row id.
            var file = await httpContext.GetItem<HttpFileDTO>($"api/Purchase/ReportAsync/{{id}}".Replace("{id}", e.Id.ToString()));
            isVisible = false;
            StateHasChanged();
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", file.FileName, Convert.ToBase64String(file.FileData));
        }
    }
}
