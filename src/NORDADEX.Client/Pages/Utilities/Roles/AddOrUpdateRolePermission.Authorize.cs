/*
 * Requires an authenticated user for the role permission component through the Authorize
 * attribute, and adds one private flag that starts set to true.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;
using MudBlazor;
using Newtonsoft.Json;
using NORDADEX.Shared;

namespace NORDADEX.Client.Pages.Utilities.Roles
{
    [Authorize]
    public partial class AddOrUpdateRolePermission : ComponentBase
    {
        private bool accountTypeDisable = true;
    }
}
