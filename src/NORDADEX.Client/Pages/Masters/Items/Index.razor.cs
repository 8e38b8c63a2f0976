/*
 * Shows the material master records as a permission-aware MudBlazor data grid whose markup is
 * built in code by BuildRenderTree. On initialization it loads role permissions, then settings,
 * then the material list through the injected HttpClientBase. The Add and Edit actions fill the
 * shared MaterialDto and open one of two temporary drawers, which host the Create or Edit
 * component with that DTO and the settings; opening either drawer clears the other's flag. Delete
 * asks for confirmation, calls the API and reloads the list. The Status switch sends an update for
 * its row as soon as it is toggled.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading.Tasks;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Masters.Items
{
    /// <summary>
    /// All markup for this page comes from the BuildRenderTree override below, not from a Razor
    /// template. Any rendering change therefore means editing builder calls and their sequence
    /// numbers by hand.
    /// </summary>
    [Authorize]
    [Route("/masters/items/index")]
    public class Index : ComponentBase
    {
        #region Injection
        /// <summary>
        /// Shows the success message after a confirmed delete completes.
        /// </summary>
        [Inject] private ISnackbar snackbar { get; set; }
        /// <summary>
        /// This is the application's own HTTP wrapper, not ASP.NET's HttpContext. Every load,
        /// update and delete on this page goes through it, using relative API paths.
        /// </summary>
        [Inject] private NORDADEX.Client.Services.HttpClientBase httpContext { get; set; }
        /// <summary>
        /// Used only for the delete confirmation message box in DeleteAsync.
        /// </summary>
        [Inject] private IDialogService _dialogService { get; set; }
        #endregion

        #region Layout
        /// <summary>
        /// Converted to a new array on every render when passed to BlazePage. Each icon string is
        /// passed through unchanged as SVG markup, and each href is "#".
        /// </summary>
        List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
    {
        new BreadcrumbItem("Home", href: "#",icon:"<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
        new BreadcrumbItem("Masters", href: "#",icon:"<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
        new BreadcrumbItem("Items", href: "#",icon:"<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 4H4v2h16V4zm1 10v-2l-1-5H4l-1 5v2h1v6h10v-6h4v6h2v-6h1zm-9 4H6v-4h6v4z\"/>"),
    };
        /// <summary>
        /// Controls the Create drawer. BuildRenderTree emits that drawer only while this is true,
        /// and the drawer's OpenChanged callback writes the new state back here when the user
        /// dismisses it.
        /// </summary>
        bool open;
        /// <summary>
        /// Stores the requested anchor for the Create drawer. It sets a size only for Anchor.End,
        /// which gives 50% width and full height; any other anchor keeps whatever width and height
        /// were last set, which are null before any drawer has been opened.
        /// </summary>
        private void OpenDrawer(Anchor anchor)
        {
            open = true;
            this.anchor = anchor;
            if (anchor == Anchor.End)
            {
                width = "50%";
                height = "100%";
            }
        }
        #endregion


        /// <summary>
        /// Starts as an empty list, so the grid renders with zero rows before the first load
        /// finishes. The "Loading Data" branch appears only if LoadData leaves this null.
        /// </summary>
        IEnumerable<MeterialMaster> Elements = new List<MeterialMaster>();

        /// <summary>
        /// A single DTO shared by both drawers and passed to Create or Edit as their model.
        /// CreateAsync and UpdateAsync each replace it with a new instance, so a drawer never
        /// reuses the previous record's object.
        /// </summary>
        MaterialDto MaterialDto { get; set; }


        /// <summary>
        /// Prepares a blank record and opens the Create drawer. The edit flag is cleared first, so
        /// at most one of the two drawers is in the render tree. The four empty
        /// ColumnBoxDetailsModel rows match the default that UpdateAsync uses for records without
        /// stored details.
        /// </summary>
        private async Task CreateAsync()
        {
            openv2 = false;
            MaterialDto = new MaterialDto
            {
                OrderDetails = new List<ColumnBoxDetailsModel>() { new ColumnBoxDetailsModel(), new ColumnBoxDetailsModel(), new ColumnBoxDetailsModel(), new ColumnBoxDetailsModel() }
            };
            // Always anchors at the end, so the drawer gets 50% width and full height.
            OpenDrawer(Anchor.End);
            // Needed because this also runs from a button callback whose re-render happens only
            // after the method completes; calling it here ensures the drawer appears with the new
            // model.
            StateHasChanged();
        }
        /// <summary>
        /// Controls the Edit drawer, in the same way that open controls the Create drawer.
        /// </summary>
        bool openv2;
        Anchor anchor;
        Anchor anchorv2;
        /// <summary>
        /// Both drawers read width and height, so whichever drawer opened last decides the size for
        /// both.
        /// </summary>
        string width;
        string height;
        /// <summary>
        /// The Edit-drawer counterpart of OpenDrawer, with the same sizing rule for Anchor.End.
        /// </summary>
        private void OpenDrawerv2(Anchor anchor)
        {
            openv2 = true;
            anchorv2 = anchor;

            if (anchor == Anchor.End)
            {
                width = "50%";
                height = "100%";
            }
        }
        /// <summary>
        /// Copies the row's fields into a new DTO and opens the Edit drawer. Because the DTO is a
        /// separate object, changing its properties inside the drawer does not change the grid row
        /// m. The Create flag is cleared first so the two drawers never render together.
        /// </summary>
        public async Task UpdateAsync(MeterialMaster m)
        {
            open = false;
            // This local variable shadows the MaterialDto property until it is assigned to
            // this.MaterialDto below. OrderDetails is parsed from AdditionalInfoJson1 when
            // present, so a stored JSON array of two objects yields two rows. When the field is
            // null, it gets the same four blank rows that CreateAsync uses.
            MaterialDto MaterialDto = new MaterialDto
            {
                Id = m.Id,
                MaterialName = m.MaterialName,
                Rate = m.Rate,
                FixedDays=m.FixedDays,
                IsFixedDays=m.IsFixedDays,
                IsActive=m.IsActive,
                IsDeleted=m.IsDeleted,
                Feet=m.Feet,
                GroupMaterial=m.GroupMaterial,
                EstimateValue=m.EstimateValue,
                TypeOfMaterial=m.TypeOfMaterial,
                InwardEnd=m.InwardEnd,
                InwardNextDay=m.InwardNextDay,
                OutwardStart=m.OutwardStart,
                IsColumnBox=m.IsColumnBox,
                LoadingCharges=m.LoadingCharges,
                UnLoadingCharges=m.UnLoadingCharges,
                PerPieceRate =m.PerPieceRate,
                PerPieceWeight=m.PerPieceWeight,
                FixedRate=m.FixedRate,
                OrderDetails = m.AdditionalInfoJson1==null? new List<ColumnBoxDetailsModel>() { new ColumnBoxDetailsModel(), new ColumnBoxDetailsModel(), new ColumnBoxDetailsModel(), new ColumnBoxDetailsModel() } : JsonConvert.DeserializeObject<List<ColumnBoxDetailsModel>>(m.AdditionalInfoJson1),
                HSNCode=m.HSNCode,
                TaxId=m.TaxId,
                IsAllBranch=m.IsAllBranch,
            };
            // Only after this assignment does BuildRenderTree pass the new DTO to the Edit
            // component.
            this.MaterialDto = MaterialDto;
            OpenDrawerv2(Anchor.End);
            StateHasChanged();
        }
        /// <summary>
        /// The message box returns a nullable bool. Only an explicit true proceeds, so pressing
        /// Cancel or dismissing the box any other way leaves the record untouched.
        /// </summary>
        private async Task DeleteAsync(MeterialMaster m)
        {
            var result = await _dialogService.ShowMessageBox(
           "Delete Confirmation",
            "Deleting can not be undone!",
            yesText: "Delete!",
            cancelText: "Cancel");
            if (result == true)
            {
                // The id placeholder is replaced textually; for example, Id 42 becomes
                // "api/MaterialMasters/DeleteAsync/42".
                await httpContext.DeleteItem("api/MaterialMasters/DeleteAsync/{id}".Replace("{id}", m.Id.ToString()));
                // The list is refetched from the server instead of removing the row locally, so
                // the grid and the title count show the server's current state. If the delete call
                // throws, the reload and the snackbar are skipped.
                await LoadData();
                snackbar.Add("Record Deleted", Severity.Success);
            }
        }

        #region Filter UI
        /// <summary>
        /// Bound to the search box with Immediate, so it changes on every keystroke and the grid
        /// reapplies _quickFilter on the next render.
        /// </summary>
        private string _searchString;
        private int _searchInt;
        // custom sort by name
        private bool _sortNameByLength;
        /// <summary>
        /// Projects a record to its sort key: the name length when _sortNameByLength is set,
        /// otherwise the name itself. For example, "Steel" sorts as 5 by length.
        /// </summary>
        private Func<MaterialDto, object> _sortBy =>
            new Func<MaterialDto, object>(x =>
            {
                if (_sortNameByLength)
                    return x.MaterialName.Length;
                else
                    return x.MaterialName;
            });
        /// <summary>
        /// A blank or whitespace-only search keeps every row. Otherwise a row stays only if
        /// MaterialName contains the search text, ignoring case; for example, "rod" matches "Steel
        /// Rod". A null name is treated as empty, so such rows never match a non-blank search.
        /// </summary>
        private Func<MeterialMaster, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;
            if ((x.MaterialName ?? "").Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            if ((x.MaterialName ?? "").Contains(_searchString))
                return true;
            return false;
        };
        #endregion

        /// <summary>
        /// Replaced by the server's permissions during initialization. Rendering reads its ItemAdd,
        /// ItemEdit and ItemDelete flags to decide whether the Add, Edit and Delete buttons appear.
        /// </summary>
        public RolePermission rolePermission = new RolePermission();
        /// <summary>
        /// Passed to both drawer components, and its MaterialMasterShowTypeOfMaterialDropDown flag
        /// decides whether the Type Of Material column is hidden.
        /// </summary>
        SettingsViewModel settingsViewModel = new SettingsViewModel();
        /// <summary>
        /// The three calls run one after another in this order, so the list loads only after
        /// permissions and settings have arrived. Blazor renders once at the first incomplete
        /// await, so the first render uses the default permissions, the default settings and the
        /// empty list.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            rolePermission = await httpContext.LoadPermissionData();
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();
        }
        /// <summary>
        /// Serializing and deserializing through Newtonsoft produces a fresh set of objects,
        /// detached from whatever the service returned. If the service returns null, the round trip
        /// yields null and the panel shows its loading state. This method does not call
        /// StateHasChanged itself; its callers rely on the lifecycle or the event callback to
        /// re-render.
        /// </summary>
        protected async Task LoadData()
        {
            var materialMaster = await httpContext.GetListItems<MeterialMaster>("api/MaterialMasters/GetListAsync");
            Elements = JsonConvert.DeserializeObject<IEnumerable<MeterialMaster>>(JsonConvert.SerializeObject(materialMaster));
        }


        /// <summary>
        /// A log that keeps the newest entry first, because each handler inserts at index 0.
        /// </summary>
        private List<string> _events = new();
        /// <summary>
        /// Records the clicked row's index and the row serialized with System.Text.Json.
        /// </summary>
        void RowClicked(DataGridRowClickEventArgs<MeterialMaster> args)
        {
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }
        /// <summary>
        /// Records the whole selected set as a single JSON entry.
        /// </summary>
        void SelectedItemsChanged(HashSet<MeterialMaster> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
        }

        #region Markup
        /// <summary>
        /// The sequence numbers passed to the builder are constants that Blazor uses to diff
        /// renders. Each call site must keep its number stable and unique, and gaps in the
        /// numbering are harmless. Both drawers are emitted before the page, and each is omitted
        /// entirely while its flag is false.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (open)
            {
                // Uses sequence numbers 0 to 12.
                builder.OpenComponent<MudDrawer>(0);
                builder.AddAttribute(1, "Style", "background-color:white");
                builder.AddAttribute(2, "Width", width);
                builder.AddAttribute(3, "Height", height);
                builder.AddAttribute(4, "Anchor", anchor);
                builder.AddAttribute(5, "Elevation", 1);
                builder.AddAttribute(6, "Variant", DrawerVariant.Temporary);
                builder.AddAttribute(7, "Open", open);
                // Only updates the flag. Blazor re-renders after the callback completes, and
                // because open is then false, this drawer block is skipped.
                builder.AddAttribute(8, "OpenChanged", EventCallback.Factory.Create<bool>(this, value => { open = value; }));
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(drawer =>
                {
                    // The parameter names are plain strings matched to Create's parameters at
                    // runtime, so renaming a parameter there is not caught by the compiler.
                    drawer.OpenComponent<Create>(10);
                    drawer.AddAttribute(11, "settingsViewModel", settingsViewModel);
                    drawer.AddAttribute(12, "model", MaterialDto);
                    drawer.CloseComponent();
                }));
                builder.CloseComponent();
            }
            if (openv2)
            {
                // Mirrors the Create drawer using sequence numbers 13 to 25, but reads openv2 and
                // anchorv2 and hosts Edit.
                builder.OpenComponent<MudDrawer>(13);
                builder.AddAttribute(14, "Style", "background-color:white");
                builder.AddAttribute(15, "Width", width);
                builder.AddAttribute(16, "Height", height);
                builder.AddAttribute(17, "Anchor", anchorv2);
                builder.AddAttribute(18, "Elevation", 1);
                builder.AddAttribute(19, "Variant", DrawerVariant.Temporary);
                builder.AddAttribute(20, "Open", openv2);
                builder.AddAttribute(21, "OpenChanged", EventCallback.Factory.Create<bool>(this, value => { openv2 = value; }));
                builder.AddAttribute(22, "ChildContent", (RenderFragment)(drawer =>
                {
                    // Receives the DTO built by UpdateAsync through the same string-named
                    // parameters as Create.
                    drawer.OpenComponent<Edit>(23);
                    drawer.AddAttribute(24, "settingsViewModel", settingsViewModel);
                    drawer.AddAttribute(25, "model", MaterialDto);
                    drawer.CloseComponent();
                }));
                builder.CloseComponent();
            }

            builder.OpenComponent<BlazePage>(26);
            builder.AddAttribute(27, "Title", "Items");
            builder.AddAttribute(28, "Breadcrumbs", _breadcrumbItems.ToArray());
            builder.AddAttribute(29, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<MudGrid>(30);
                page.AddAttribute(31, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(32);
                    grid.AddAttribute(33, "sm", 12);
                    grid.AddAttribute(34, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<BlazePanel>(35);
                        // Counts all loaded records, not the filtered ones, and shows 0 when
                        // Elements is null; for example, 12 loaded records give "Items (12)".
                        item.AddAttribute(36, "Title", $"Items ({(Elements == null ? 0 : Elements.Count())})");
                        item.AddAttribute(37, "PanelActionsSpacing", 4);
                        item.AddAttribute(38, "PanelActionsTemplate", (RenderFragment)(actions =>
                        {
                            actions.OpenComponent<MudInput<string>>(39);
                            // Makes the input raise ValueChanged on each keystroke instead of on
                            // blur, which is what makes the quick filter react while the user
                            // types.
                            actions.AddAttribute(40, "Immediate", true);
                            actions.AddAttribute(41, "Variant", Variant.Outlined);
                            actions.AddAttribute(42, "Placeholder", "Type to search");
                            actions.AddAttribute(43, "Margin", Margin.Dense);
                            actions.AddAttribute(44, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
                            actions.AddAttribute(45, "Value", _searchString);
                            // Together with Value, this forms a manual two-way binding; the
                            // callback's re-render is what causes the grid to refilter.
                            actions.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _searchString = value; }));
                            actions.CloseComponent();
                            // The Add button is emitted only when the user has ItemAdd permission;
                            // clicking it runs CreateAsync.
                            if (rolePermission.ItemAdd)
                            {
                                actions.OpenComponent<BlazeButton>(47);
                                actions.AddAttribute(48, "Color", Color.Info);
                                actions.AddAttribute(49, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>");
                                actions.AddAttribute(50, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
                                actions.AddAttribute(51, "Text", "Add");
                                actions.CloseComponent();
                            }
                        }));
                        item.AddAttribute(52, "ChildContent", (RenderFragment)(panel =>
                        {
                            // Shows a spinner and the "Loading Data" text instead of the grid
                            // while the list is null; the return skips the grid markup below.
                            if (Elements == null)
                            {
                                panel.OpenComponent<MudStack>(53);
                                panel.AddAttribute(54, "Class", "flex mx-auto opacity-60");
                                panel.AddAttribute(55, "Row", true);
                                panel.AddAttribute(56, "ChildContent", (RenderFragment)(loading =>
                                {
                                    loading.AddMarkupContent(57, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                                    loading.OpenComponent<MudText>(58);
                                    loading.AddAttribute(59, "Class", "my-auto");
                                    loading.AddAttribute(60, "ChildContent", (RenderFragment)(text => text.AddContent(61, "Loading Data")));
                                    loading.CloseComponent();
                                }));
                                panel.CloseComponent();
                                return;
                            }

                            // The grid works directly on the MeterialMaster objects in Elements,
                            // so edits made in cell callbacks change those objects in place.
                            panel.OpenComponent<MudDataGrid<MeterialMaster>>(62);
                            panel.AddAttribute(63, "Elevation", 0);
                            panel.AddAttribute(64, "Items", Elements);
                            panel.AddAttribute(65, "Filterable", false);
                            // The grid applies this predicate to each row before paging.
                            panel.AddAttribute(66, "QuickFilter", _quickFilter);
                            panel.AddAttribute(67, "SortMode", SortMode.Multiple);
                            panel.AddAttribute(68, "Groupable", false);
                            panel.AddAttribute(69, "Dense", true);
                            panel.AddAttribute(70, "Columns", (RenderFragment)(columns =>
                            {
                                // The "No" column shows the record's Id, not its position in the
                                // list.
                                Expression<Func<MeterialMaster, long>> idProperty = x => x.Id;
                                columns.OpenComponent<PropertyColumn<MeterialMaster, long>>(71);
                                columns.AddAttribute(72, "Property", idProperty);
                                columns.AddAttribute(73, "Title", "No");
                                columns.AddAttribute(74, "Sortable", false);
                                columns.AddAttribute(75, "Filterable", false);
                                columns.CloseComponent();

                                Expression<Func<MeterialMaster, string>> nameProperty = x => x.MaterialName;
                                columns.OpenComponent<PropertyColumn<MeterialMaster, string>>(79);
                                columns.AddAttribute(80, "Property", nameProperty);
                                columns.AddAttribute(81, "Title", "Material Name");
                                columns.AddAttribute(82, "Sortable", true);
                                columns.AddAttribute(83, "Filterable", true);
                                columns.CloseComponent();

                                Expression<Func<MeterialMaster, string>> typeProperty = x => x.TypeOfMaterial;
                                columns.OpenComponent<PropertyColumn<MeterialMaster, string>>(85);
                                columns.AddAttribute(86, "Property", typeProperty);
                                columns.AddAttribute(87, "Title", "Type Of Material");
                                columns.AddAttribute(88, "Sortable", true);
                                columns.AddAttribute(89, "Filterable", true);
                                // The column is hidden whenever the settings flag is false, which
                                // includes the default settings shown before they are loaded.
                                columns.AddAttribute(90, "Hidden", !settingsViewModel.MaterialMasterShowTypeOfMaterialDropDown);
                                columns.CloseComponent();

                                Expression<Func<MeterialMaster, decimal>> rateProperty = x => x.Rate;
                                columns.OpenComponent<PropertyColumn<MeterialMaster, decimal>>(92);
                                columns.AddAttribute(93, "Property", rateProperty);
                                columns.AddAttribute(94, "Title", "Rate");
                                columns.AddAttribute(95, "Sortable", true);
                                columns.AddAttribute(96, "Filterable", true);
                                columns.CloseComponent();

                                columns.OpenComponent<TemplateColumn<MeterialMaster>>(98);
                                columns.AddAttribute(99, "Title", "Is Fixed Days");
                                columns.AddAttribute(100, "Sortable", false);
                                columns.AddAttribute(101, "Filterable", false);
                                // A read-only switch that shows IsFixedDays for display only.
                                columns.AddAttribute(102, "CellTemplate", (RenderFragment<CellContext<MeterialMaster>>)(context => cell =>
                                {
                                    cell.OpenComponent<MudSwitch<bool>>(103);
                                    cell.AddAttribute(104, "Color", Color.Success);
                                    cell.AddAttribute(105, "UncheckedColor", Color.Error);
                                    cell.AddAttribute(106, "ReadOnly", true);
                                    cell.AddAttribute(107, "Value", context.Item.IsFixedDays);
                                    cell.AddAttribute(108, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { context.Item.IsFixedDays = value; }));
                                    cell.CloseComponent();
                                }));
                                columns.CloseComponent();

                                columns.OpenComponent<TemplateColumn<MeterialMaster>>(110);
                                columns.AddAttribute(111, "Title", "Status");
                                columns.AddAttribute(112, "Sortable", false);
                                columns.AddAttribute(113, "Filterable", false);
                                // Unlike the other switches, this one is editable and saves
                                // immediately.
                                columns.AddAttribute(114, "CellTemplate", (RenderFragment<CellContext<MeterialMaster>>)(context => cell =>
                                {
                                    cell.OpenComponent<MudSwitch<bool>>(115);
                                    cell.AddAttribute(116, "Color", Color.Success);
                                    cell.AddAttribute(117, "UncheckedColor", Color.Error);
                                    cell.AddAttribute(118, "Value", context.Item.IsActive);
                                    cell.AddAttribute(119, "ValueChanged", EventCallback.Factory.Create<bool>(this, async value =>
                                    {
                                        // The row is updated locally before the request, and the
                                        // list is not reloaded afterward, so the grid keeps
                                        // showing this value.
                                        context.Item.IsActive = value;
                                        // Rebuilds the full DTO from the row, with the same
                                        // OrderDetails rule as UpdateAsync, and sends it to the
                                        // update endpoint. IsActive is taken from the new value.
                                        await httpContext.PutItem(new MaterialDto { Id = context.Item.Id, MaterialName = context.Item.MaterialName, Rate = context.Item.Rate, FixedDays = context.Item.FixedDays, IsFixedDays = context.Item.IsFixedDays, IsActive = value, IsDeleted = context.Item.IsDeleted, Feet = context.Item.Feet, GroupMaterial = context.Item.GroupMaterial, EstimateValue = context.Item.EstimateValue, TypeOfMaterial = context.Item.TypeOfMaterial, InwardEnd = context.Item.InwardEnd, InwardNextDay = context.Item.InwardNextDay, OutwardStart = context.Item.OutwardStart, IsColumnBox = context.Item.IsColumnBox, LoadingCharges = context.Item.LoadingCharges, UnLoadingCharges = context.Item.UnLoadingCharges, PerPieceRate = context.Item.PerPieceRate, PerPieceWeight = context.Item.PerPieceWeight, FixedRate = context.Item.FixedRate, OrderDetails = context.Item.AdditionalInfoJson1 == null ? new List<ColumnBoxDetailsModel>() { new ColumnBoxDetailsModel(), new ColumnBoxDetailsModel(), new ColumnBoxDetailsModel(), new ColumnBoxDetailsModel() } : JsonConvert.DeserializeObject<List<ColumnBoxDetailsModel>>(context.Item.AdditionalInfoJson1), HSNCode = context.Item.HSNCode, TaxId = context.Item.TaxId, IsAllBranch = context.Item.IsAllBranch }, "api/MaterialMasters/UpdateAsync");
                                    }));
                                    cell.CloseComponent();
                                }));
                                columns.CloseComponent();

                                columns.OpenComponent<TemplateColumn<MeterialMaster>>(121);
                                columns.AddAttribute(122, "Title", "All Branch");
                                columns.AddAttribute(123, "Sortable", false);
                                columns.AddAttribute(124, "Filterable", false);
                                columns.AddAttribute(125, "CellTemplate", (RenderFragment<CellContext<MeterialMaster>>)(context => cell =>
                                {
                                    // A read-only switch that shows IsAllBranch.
                                    cell.OpenComponent<MudSwitch<bool>>(126);
                                    cell.AddAttribute(127, "Color", Color.Success);
                                    cell.AddAttribute(128, "UncheckedColor", Color.Error);
                                    cell.AddAttribute(129, "ReadOnly", true);
                                    cell.AddAttribute(130, "Value", context.Item.IsAllBranch);
                                    cell.AddAttribute(131, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { context.Item.IsAllBranch = value; }));
                                    cell.CloseComponent();
                                }));
                                columns.CloseComponent();

                                columns.OpenComponent<TemplateColumn<MeterialMaster>>(133);
                                columns.AddAttribute(134, "Title", "Actions");
                                columns.AddAttribute(135, "Sortable", false);
                                // Replaces the plain header text so the "Actions" title can be
                                // centered over the buttons.
                                columns.AddAttribute(136, "HeaderTemplate", (RenderFragment<HeaderContext<MeterialMaster>>)(context => header =>
                                {
                                    header.OpenComponent<MudStack>(137);
                                    header.AddAttribute(138, "Class", "mx-auto");
                                    header.AddAttribute(139, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(140, "Actions")));
                                    header.CloseComponent();
                                }));
                                columns.AddAttribute(141, "CellTemplate", (RenderFragment<CellContext<MeterialMaster>>)(context => cell =>
                                {
                                    cell.OpenComponent<MudStack>(142);
                                    cell.AddAttribute(143, "ChildContent", (RenderFragment)(outer =>
                                    {
                                        outer.OpenComponent<MudStack>(144);
                                        outer.AddAttribute(145, "Class", "mx-auto");
                                        outer.AddAttribute(146, "Row", true);
                                        outer.AddAttribute(147, "ChildContent", (RenderFragment)(buttons =>
                                        {
                                            // The Edit button is rendered only when the user has
                                            // ItemEdit permission.
                                            if (rolePermission.ItemEdit)
                                            {
                                                buttons.OpenComponent<MudIconButton>(148);
                                                buttons.AddAttribute(149, "Size", Size.Small);
                                                buttons.AddAttribute(150, "Variant", Variant.Filled);
                                                buttons.AddAttribute(151, "Color", Color.Success);
                                                buttons.AddAttribute(152, "DropShadow", false);
                                                buttons.AddAttribute(153, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14.06 9.02l.92.92L5.92 19H5v-.92l9.06-9.06M17.66 3c-.25 0-.51.1-.7.29l-1.83 1.83 3.75 3.75 1.83-1.83c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.2-.2-.45-.29-.71-.29zm-3.6 3.19L3 17.25V21h3.75L17.81 9.94l-3.75-3.75z\"/>");
                                                // The lambda captures this row's item, so each
                                                // button opens the Edit drawer for its own record.
                                                buttons.AddAttribute(154, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                                                buttons.AddAttribute(155, "Class", "my-auto");
                                                buttons.CloseComponent();
                                            }
                                            // The Delete button is rendered only when the user has
                                            // ItemDelete permission, and its confirmation and
                                            // reload happen in DeleteAsync.
                                            if (rolePermission.ItemDelete)
                                            {
                                                buttons.OpenComponent<MudIconButton>(156);
                                                buttons.AddAttribute(157, "Size", Size.Small);
                                                buttons.AddAttribute(158, "Variant", Variant.Filled);
                                                buttons.AddAttribute(159, "Color", Color.Error);
                                                buttons.AddAttribute(160, "DropShadow", false);
                                                buttons.AddAttribute(161, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16 9v10H8V9h8m-1.5-6h-5l-1 1H5v2h14V4h-3.5l-1-1zM18 7H6v12c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7z\"/>");
                                                buttons.AddAttribute(162, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                                                buttons.AddAttribute(163, "Class", "my-auto");
                                                buttons.CloseComponent();
                                            }
                                        }));
                                        outer.CloseComponent();
                                    }));
                                    cell.CloseComponent();
                                }));
                                columns.CloseComponent();
                            }));
                            panel.AddAttribute(164, "PagerContent", (RenderFragment)(pager =>
                            {
                                // The pager pages through the rows left after the quick filter.
                                pager.OpenComponent<MudDataGridPager<MeterialMaster>>(165);
                                pager.CloseComponent();
                            }));
                            panel.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }
        #endregion
    }
}
