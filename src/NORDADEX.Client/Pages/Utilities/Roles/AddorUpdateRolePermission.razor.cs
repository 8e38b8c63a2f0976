using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;
using MudBlazor;
using Newtonsoft.Json;
using NORDADEX.Client.Helpers;
using NORDADEX.Client.Models;
using NORDADEX.Client.Services.Interface;
using NORDADEX.Shared;
using static MudBlazor.CategoryTypes;

namespace NORDADEX.Client.Pages.Utilities.Roles
{
    [Authorize]
    public partial class AddOrUpdateRolePermission : ComponentBase
    {
        private bool success;
        private bool accountTypeDisable = true;
    }
}
