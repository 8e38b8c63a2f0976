using NORDADEX.Shared.SharedModels;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Components.Authorization;
using NORDADEX.Client.Shared.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System.ComponentModel.DataAnnotations;
using System.Numerics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace NORDADEX.Client.Pages.Transactions.Outward
{
    [Authorize]
    [Route("/transactions/outward/addorupdate/{id}")]
    [Route("/transactions/outward/addorupdate")]
    [Route("/transactions/outward/addorupdate/{delete}/{id}")]
    [Route("/transactions/outward/addorupdaterenewal/{type}")]
    public partial class AddOrUpdate : ComponentBase
    {
        bool success;
        bool isVisible = false;
        bool isReadOnly = false;
        bool IncludeEligible = false;
        bool IncludeDisable = false;
        decimal Qty;
        decimal Rate;
        decimal Feet;
        decimal Stock;
        decimal BookingStock;
        decimal Include;
        decimal Exclude;
    }
}
