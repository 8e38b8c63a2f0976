/*
 * Adds a read-only flag, initially false, to the shared state of the AddOrUpdate Blazor
 * component's partial class.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using MudBlazor;
using System.ComponentModel.DataAnnotations;
using System.Numerics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace NORDADEX.Client.Pages.Transactions.Outward
{
    public partial class AddOrUpdate : ComponentBase
    {
        /// <summary>
        /// Private by default, so each component instance keeps its own copy.
        /// </summary>
        bool isReadOnly = false;
    }
}
