/*
 * Holds the injected services, the bound transaction parameter and the page state for the outward
 * transaction add/update form, plus helpers that reset selections and load material prices.
 * Clearing the customer also clears the site, and MaterialLoad only fetches prices when both a
 * customer and a site id are set. Fetched prices are kept whole and also filtered by the DTO's
 * material type, and the entry fields are reset after every call. The two style functions colour
 * stock grid cells by available stock and italicise rows.
 */
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Net.Http;
using NORDADEX.Client.Services;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using MudBlazor.Charts;

namespace NORDADEX.Client.Pages.Transactions.Outward
{
    public partial class AddOrUpdate
    {
        [Inject]
        private ILocalStorage _localStorage { get; set; }

        [Inject]
        private ISnackbar snackbar { get; set; }

        [Inject]
        private IDialogService _dialogService { get; set; }

        [Inject]
        private NavigationManager NavigationHelper { get; set; }

        /// <summary>
        /// Defaults to a new DTO so the form has an object to bind to before a caller supplies one.
        /// </summary>
        [Parameter]
        public InOutwardDetailDTO InOutwardDetailDTO { get; set; } = new InOutwardDetailDTO();

        [Inject]
        private HttpClientBase httpContext { get; set; }

        public string redirectURL { get; set; } = "/transactions/outward/index";

        ExtraInfoJsonDTO extraInfoJsonDTO = new ExtraInfoJsonDTO();
        private List<DropDownDTO> customerDetails = new();
        private List<DropDownDTO> customerSites = new();
        private List<DropDownDTO> userList = new();

        private List<MaterialPriceDTO> meterialMasters = new List<MaterialPriceDTO>();
        private List<MaterialPriceDTO> tempMeterialMasters = new List<MaterialPriceDTO>();
        private List<DropDownDTO> outSourceDetails = new();

        List<InOutwardItemDTO> _items = new List<InOutwardItemDTO>();

        List<ExtraInfoJsonDTO> _scaffoldingItems = new List<ExtraInfoJsonDTO>();

        List<StockDetailDTO> stockDetailDTOs = new List<StockDetailDTO>();

        SettingsViewModel settingsViewModel = new SettingsViewModel();
        RolePermission rolePermission = new RolePermission();
        //References for date and time picker

        private MudTimePicker TimePicket { get; set; } = new MudTimePicker();
        private MudTimePicker TimePicketDD { get; set; } = new MudTimePicker();

        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
        {
                new BreadcrumbItem("Home", href: "#",icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
                new BreadcrumbItem("Outwards", href: "#",icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,12c0-5.52-4.48-10-10-10S2,6.48,2,12c0,5.52,4.48,10,10,10S22,17.52,22,12z M12,13l-4,0v-2l4,0V8l4,4l-4,4V13z\"/></g>"),
        };

        private string button = "Save";
        /// <summary>
        /// isVisible is set and rendered before the reset and unset with a second render after it,
        /// so the component draws once with isVisible true before showing the cleared customer and
        /// site.
        /// </summary>
        private void ClearCustomerHasChanged()
        {
            isVisible = true;
            this.StateHasChanged();
            InOutwardDetailDTO.CustomerId = 0;
            InOutwardDetailDTO.SiteLocationId = 0;
            SelectedCustomerDetail = null;
            SelectedSiteLocationDetail = null;
            isVisible = false;
            this.StateHasChanged();
        }

        private void ClearSiteLocationHasChanged()
        {
            InOutwardDetailDTO.SiteLocationId = 0;
            SelectedSiteLocationDetail = null;

        }

        public async Task MaterialLoad()
        {
            // Zero is the "nothing selected" value the Clear methods write; if either id is 0 no
            // request is sent and the lists keep their old contents, but the entry fields below
            // are still reset.
            if (InOutwardDetailDTO.CustomerId > 0
                && InOutwardDetailDTO.SiteLocationId > 0)
            {
                // The placeholders are swapped for the id strings, e.g. customer 12 and site 3
                // give api/MaterialMasters/GetPriceListAsync/12/3.
                var data = await httpContext.GetListItems<MaterialPriceDTO>(
                    "api/MaterialMasters/GetPriceListAsync/{customerId}/{siteLocationId}"
                    .Replace("{customerId}", InOutwardDetailDTO.CustomerId.ToString())
                    .Replace("{siteLocationId}", InOutwardDetailDTO.SiteLocationId.ToString()));
                // The full response stays in tempMeterialMasters, while meterialMasters holds only
                // the entries whose TypeOfMaterial equals the DTO's.
                tempMeterialMasters = data;
                meterialMasters = tempMeterialMasters.Where(x => x.TypeOfMaterial == InOutwardDetailDTO.TypeOfMaterial).ToList();
            }
            SelectedMeterialMaster = null;
            Qty = 0;
            Rate = 0;
            Feet = 1;
            additionalInfoJson = null;
            StateHasChanged();
        }

        string additionalInfoJson = "";

        /// <summary>
        /// Positive stock gives green, negative gives pink and zero gives yellow, e.g.
        /// AvailableStock 5 returns "background-color:#8CED8C".
        /// </summary>
        private Func<StockDetailDTO, string> _cellStyleFunc => x =>
        {
            string css = ""; // default.
            if (x.AvailableStock > 0)
                css += "background-color:#8CED8C";
            else if (x.AvailableStock < 0)
                css += "background-color:#E5BDE5";
            else if (x.AvailableStock == 0)
                css += "background-color:#EACE5D";
            return css;
        };

        /// <summary>
        /// Both the row item and its index are ignored, so every row gets the same italic style.
        /// </summary>
        private Func<StockDetailDTO, int, string> _rowStyleFunc => (x, i) =>
        {
            return "font-style:italic";
        };

    }
}
