/*
 * Lists purchase entry requests for either the godown flow or the supplier inward flow, choosing
 * between them by whether the current URI contains "supplierinward". On start it subscribes to
 * navigation changes and loads the permissions and the list, and each later location change
 * reloads and re-renders it. Dispose removes that subscription. Create, update and delete only
 * navigate to the matching addorupdate page. The grid uses a quick filter on the outsource company
 * name and a sort key built from the company name.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using MudBlazor;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using static MudBlazor.CategoryTypes;

namespace NORDADEX.Client.Pages.Request.GodownEntryRequest
{
    [Authorize]
    [Microsoft.AspNetCore.Components.Route("/master/godownpurchaseentryrequest/index")]
    [Microsoft.AspNetCore.Components.Route("/pendingrequest/godownpurchasentrypendingrequest/index")]
    [Microsoft.AspNetCore.Components.Route("/pendingrequest/supplierinwardpendingrequest/index")]
    [Microsoft.AspNetCore.Components.Route("/master/supplierinwardrequest/index")]
    public partial class Index : IDisposable
    {
        [Inject] private NavigationManager? NavigationHelper { get; set; }

        [Inject] private ISnackbar? snackbar { get; set; }
        [Inject] private Services.HttpClientBase httpContext { get; set; }

        [Inject] private IDialogService _dialogService { get; set; }
        DialogOptions dialogOptions = new()
        {
            MaxWidth = MaxWidth.Large, CloseOnEscapeKey = true,BackdropClick = false,
           CloseButton = true 
        };
        // breadcrumb items
        List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>  {
            new BreadcrumbItem("Home", "#", false, "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
             new BreadcrumbItem("Request", "#", false, "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M11.99,2C6.47,2,2,6.48,2,12s4.47,10,9.99,10C17.52,22,22,17.52,22,12S17.52,2,11.99,2z M15.29,16.71L11,12.41V7h2v4.59 l3.71,3.71L15.29,16.71z\"/></g>"),
             new BreadcrumbItem("Godown", "#", false, "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,21V7L12,3L2,7v14h5v-9h10v9H22z M11,19H9v2h2V19z M13,16h-2v2h2V16z M15,19h-2v2h2V19z\"/></g>")
        };
       

        IEnumerable<PurchaseEntryRequestDTO> Elements = new List<PurchaseEntryRequestDTO>();
        private List<string> _events = new();
        /// <summary>
        /// Replaced with the server's result on every LoadData.
        /// </summary>
        private RolePermission rolePermission = new RolePermission();

        // The supplier inward routes list supplier inward requests, and open their own page.
        private bool supplier => NavigationHelper.Uri.Contains("supplierinward", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// For example, the URI ".../pendingrequest/supplierinwardpendingrequest/index" makes
        /// supplier true, so this gives "/master/supplierinwardrequest", and pending routes open
        /// the master edit page.
        /// </summary>
        private string page => supplier ? "/master/supplierinwardrequest" : "/master/godownpurchaseentryrequest";

        protected override async Task OnInitializedAsync()
        {
            // Subscribing here lets a switch between this page's routes reload the same instance;
            // Dispose must remove the handler, or the event would keep this component alive and
            // keep reloading it.
            NavigationHelper.LocationChanged += Reload;
            await LoadData();
        }

        // Another of this list's routes keeps the page: read the list of that route.
        private async void Reload(object sender, Microsoft.AspNetCore.Components.Routing.LocationChangedEventArgs e)
        {
            await LoadData();
            // The navigation event is raised outside the render cycle, so StateHasChanged is
            // marshalled through InvokeAsync onto the renderer's dispatcher.
            await InvokeAsync(StateHasChanged);
        }

        public void Dispose() => NavigationHelper.LocationChanged -= Reload;
        private void CreateAsync()
        {
            NavigationHelper.NavigateTo(page + "/addorupdate");
        }
        public void UpdateAsync(PurchaseEntryRequestDTO e)
        {
            // For example, Id 5 on a godown route navigates to
            // "/master/godownpurchaseentryrequest/addorupdate/5".
            NavigationHelper.NavigateTo(page + "/addorupdate/" + e.Id);
        }
         public void DeleteAsync(PurchaseEntryRequestDTO e)
        {
            // No deletion happens here; the addorupdate page receives a "delete" segment before
            // the id.
            NavigationHelper.NavigateTo(page + "/addorupdate/delete/" + e.Id);
        }
       
       protected async Task LoadData()
        {
            rolePermission = await httpContext.LoadPermissionData();
            // Permissions are awaited first, then the list; the {isrental} placeholder becomes
            // "true" on supplier routes and "false" otherwise.
            Elements = await httpContext.GetListItems<PurchaseEntryRequestDTO>("api/PurchaseEntryRequest/GetListAsync/{isrental}".Replace("{isrental}", supplier ? "true" : "false"));
        }
        

     #region search filter
        private string _searchString;

        private bool _sortNameByLength;
        private HubConnection? hubConnection;

        /// <summary>
        /// Sorts by name length when _sortNameByLength is set, else by name; a row without
        /// SelectedOutSourceDetail yields null.
        /// </summary>
        private Func<PurchaseEntryRequestDTO, object> _sortBy => x =>
        {
            if (_sortNameByLength)
                return x?.SelectedOutSourceDetail?.CompanyName.Length;
            else
                return x?.SelectedOutSourceDetail?.CompanyName;
        };

        // quick filter - filter gobally across multiple columns with the same input
        private Func<PurchaseEntryRequestDTO, bool> _quickFilter => x =>
        {


            // An empty or whitespace search keeps every row.
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            // A case-insensitive substring match, so "trad" matches "Traders Ltd".
            if (x.OutSourceCompanyName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;


            return false;
        };

        #endregion search filter
        #region events
       
        private void RowClicked(DataGridRowClickEventArgs<PurchaseEntryRequest> args)
        {
         
            // Newest event goes first, with the clicked item serialized to JSON.
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
        }

        private void SelectedItemsChanged(HashSet<PurchaseEntryRequest> items)
        {
            // Records the whole current selection set, serialized to JSON, at the front of the
            // log.
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {JsonSerializer.Serialize(items)}");
        } 
    }
    #endregion
}
