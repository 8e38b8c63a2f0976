/*
 * Loads a customer site's material price list from the API into Elements when the page
 * initializes, and backs an inline-editable table of those rows. Starting an edit backs up the
 * row's rate, and cancelling restores it. Committing stamps the route's customer and site ids onto
 * the row, sends it with a PUT, then fetches the whole list again. Each of these three handlers
 * appends a message to editEvents and rerenders the page.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Newtonsoft.Json;
using NORDADEX.Client.Components;
using NORDADEX.Shared.DTO;
using NORDADEX.Client.Services;
using NORDADEX.Shared.Models;
using System.Reflection.Emit;
using System.ComponentModel.Design;
using Microsoft.AspNetCore.Authorization;

namespace NORDADEX.Client.Pages.Masters.Customers;
[Authorize]
[Route("/masters/sites/pricelist/{customerid}/{sitelocationid}")]
public partial class PriceList
{
    /// <summary>
    /// Both ids arrive as route text and are converted with Convert.ToInt64 only on commit, so
    /// non-numeric text makes the commit throw before the PUT.
    /// </summary>
    [Parameter] public string customerid { get; set; }
    [Parameter] public string sitelocationid { get; set; }

    [Inject] private HttpClientBase httpContext { get; set; }
    [Inject] private ISnackbar snackbar { get; set; }
    [Inject] private HttpClientBase httpClient { get; set; }

    public IEnumerable<MaterialPriceDTO> Elements = new List<MaterialPriceDTO>();


    protected override async Task OnInitializedAsync()
    {
        // The placeholders are filled from the route values, e.g. customerid "12" and
        // sitelocationid "3" give api/MaterialMasters/GetPriceListAsync/12/3.
        Elements = await httpContext.GetListItems<MaterialPriceDTO>("api/MaterialMasters/GetPriceListAsync/{customerId}/{siteLocationId}".Replace("{customerId}", customerid).Replace("{siteLocationId}", sitelocationid));

    }

    private List<string> editEvents = new();
    private bool dense = true;
    private bool hover = true;
    private bool canCancelEdit = true;
    private bool blockSwitch = true;
    private bool ronly;
    string searchString = "";
    private string _searchString;
    private HashSet<MaterialPriceDTO> selectedItems1 = new HashSet<MaterialPriceDTO>();
    private TableApplyButtonPosition applyButtonPosition = TableApplyButtonPosition.End;
    private TableEditButtonPosition editButtonPosition = TableEditButtonPosition.End;
    private TableEditTrigger editTrigger = TableEditTrigger.EditButton;

    private MaterialPriceDTO selectedItem1 = null;
    /// <summary>
    /// Holds only PriceListId and Rate, and the cancel handler restores just Rate from it.
    /// </summary>
    private MaterialPriceDTO elementBeforeEdit;

    private void ClearEventLog()
    {
        editEvents.Clear();
    }

    private void AddEditionEvent(string message)
    {
        editEvents.Add(message);
        // The rerender is requested here so that a new log entry shows at once.
        StateHasChanged();
    }
    private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>()
    {
        new BreadcrumbItem("Home", href: "#",icon:Icons.Material.Filled.Home),
        new BreadcrumbItem("Customer", href: "#",icon:"<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
          new BreadcrumbItem("Sites", href: "#",icon:Icons.Material.Filled.People),
    };

    #region TableEvents
    void BackupItem(object element)
    {
        var customer = (MaterialPriceDTO)element;

        // A separate object is needed because the cancel handler copies Rate back onto the same
        // element that the edit changed.
        elementBeforeEdit = new()
        {
            PriceListId = customer.PriceListId,
            Rate = customer.Rate,

        };
        AddEditionEvent($"RowEditPreview event: made a backup of Element {((MaterialPriceDTO)element).Rate}");
    }

    async void ItemHasBeenCommitted(object element)
    {
        AddEditionEvent($"RowEditCommit event: Changes to Element {((MaterialPriceDTO)element).Rate} committed");

        var customer = (MaterialPriceDTO)element;
        customer.CustomerId = Convert.ToInt64(customerid);
        customer.SiteLocationId = Convert.ToInt64(sitelocationid);

        await httpContext.PutItem<MaterialPriceDTO>(customer, "api/MaterialMasters/UpdatePriceListAsync");

        var prices = await httpContext.GetListItems<MaterialPriceDTO>("api/MaterialMasters/GetPriceListAsync/{customerId}/{siteLocationId}".Replace("{customerId}", customerid).Replace("{siteLocationId}", sitelocationid));
        Elements = prices;
        // The reload completes after awaits inside an async void handler, so a rerender is
        // requested explicitly.
        StateHasChanged();


    }

    /// <summary>
    /// Requires BackupItem to have run for this edit; if elementBeforeEdit is still null, this
    /// throws.
    /// </summary>
    void ResetItemToOriginalValues(object element)
    {

        ((MaterialPriceDTO)element).Rate = elementBeforeEdit.Rate;
        AddEditionEvent($"RowEditCancel event: Editing of Element {((MaterialPriceDTO)element).Rate} canceled");
    }
    #endregion



    /// <summary>
    /// Keeps a row only while searchString is null, empty or whitespace; any other text returns
    /// false for every element, whatever its fields.
    /// </summary>
    private bool FilterFunc(MaterialPriceDTO element)
    {
        if (string.IsNullOrWhiteSpace(searchString))
            return true;
        return false;
    }

}
