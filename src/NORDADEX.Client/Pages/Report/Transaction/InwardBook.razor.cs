/*
 * Holds the fixed breadcrumb trail shown on the inward book report page.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace NORDADEX.Client.Pages.Report.Transaction;
public partial class InwardBook
{
    /// <summary>
    /// Items appear in list order; each href is "#", and the Report entry passes raw SVG markup
    /// instead of a built-in icon constant.
    /// </summary>
    List<BreadcrumbItem> _breadcrumbItems = new()
    {
        new("Home", href: "#", icon: Icons.Material.Filled.Home, disabled: false),
        new("Report", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>", disabled: false),
        new("Transaction", href: "#", icon: Icons.Material.Filled.Book, disabled: false),
        new("Inward book", href: "#", icon: Icons.Material.Filled.ViewDay, disabled: false)
        };

}
