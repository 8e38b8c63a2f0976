/*
 * Loads the outward transactions of type "OU" for a data grid page, sorts them by draft code in
 * descending order and filters them against a search string. OnInitializedAsync fetches the
 * settings first and then the list, setting isVisible to true before both requests and back to
 * false after them. The quick filter reads _searchString each time it runs. The row-click and
 * selection handlers record event text in _events.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System.Text.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using static System.Net.Mime.MediaTypeNames;
using static MudBlazor.CategoryTypes;

namespace NORDADEX.Client.Pages.Transactions.OutwardsOrder
{
    [Authorize()]
    [Route("/transactions/outwardorder/index")]
    public partial class Index
    {
        [Inject]
        private IJSRuntime JS { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // isVisible stays true while both requests and the sort run, and is cleared only after
            // all of them finish.
            isVisible = true;
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");


            // The {type} placeholder is replaced with "OU", so the request path becomes
            // api/OutwardTransaction/GetListAsync/OU.
            Elements = await httpContext.GetListItems<InOutwardDetailDTO>("api/OutwardTransaction/GetListAsync/{type}".Replace("{type}", "OU"));

            // DraftCode is sorted as text, not as a number, so in this descending order "D9" comes
            // before "D10".
            Elements = Elements.OrderByDescending(x => x.DraftCode).ToList();
            isVisible = false;
            StateHasChanged();

        }

        private List<string> _events = new();

        private bool _sortNameByLength;

        private bool isVisible;


        private string _searchString;

        private void RowClicked(DataGridRowClickEventArgs<InOutwardDetailDTO> args)
        {
            
            // Inserting at index 0 keeps the newest event first, and the row item is serialized to
            // JSON inside the event text.
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
        }

        private void SelectedItemsChanged(HashSet<InOutwardDetailDTO> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {JsonSerializer.Serialize(items)}");
        }
        IEnumerable<InOutwardDetailDTO> Elements = new List<InOutwardDetailDTO>();

        private Func<InOutwardDetailDTO, bool> _quickFilter => x =>
        {
            // An empty or whitespace-only search matches every row.
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

          

            // Fields are checked in order by case-insensitive substring match, and the first hit
            // returns true; for example, "north" matches a SiteName of "North Yard".
            if (x.DraftCode.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            if (x.SiteName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            if (x.CustomerName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            if (x.CustomerPhoneNumber.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            
            // No checked field contains the search text, so the row is excluded.
            return false;
        };


        [Inject]
        private NavigationManager NavigationHelper { get; set; }

        [Inject]
        private ISnackbar snackbar { get; set; }

        [Inject]
        private HttpClientBase httpContext { get; set; }

  

        [Inject] private IDialogService _dialogService { get; set; }
        /// <summary>
        /// OnInitializedAsync replaces this default instance with the settings it fetches.
        /// </summary>
        SettingsViewModel settingsViewModel = new SettingsViewModel();

        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
    {
        new BreadcrumbItem("Home", href: "#",icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
        new BreadcrumbItem("Inward", href: "#",icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,12c0-5.52-4.48-10-10-10S2,6.48,2,12c0,5.52,4.48,10,10,10S22,17.52,22,12z M12,13l-4,0v-2l4,0V8l4,4l-4,4V13z\"/></g>"),
        new BreadcrumbItem("Index", href: "#",icon: "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M3,14h4v-4H3V14z M3,19h4v-4H3V19z M3,9h4V5H3V9z M8,14h13v-4H8V14z M8,19h13v-4H8V19z M8,5v4h13V5H8z\"/>"),
    };
    }
}
