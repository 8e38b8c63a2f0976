/*
 * Fetches the ledger entries of the vendor named by the Id parameter once at page initialization
 * and keeps them for the markup to render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Caching.Memory;
using MudBlazor;
using System.Security.Claims;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Masters.Vendor
{
    public partial class VendorLedger
    {
        [Inject]
        HttpClientBase httpClient { get; set; }
        List<VendorLedgerDTO> vendorLedgerDTOs { get; set; } = new();
        [Parameter] public string Id { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // Id is substituted into the route text; until the request completes, the list stays
            // empty from its initializer.
            vendorLedgerDTOs = await httpClient.GetListItems<VendorLedgerDTO>($"{"api/Vendor/VendorLedger/{id}".Replace("{id}", Id)}");
        }
    }
}
