/*
 * Renders a form page, built by hand in BuildRenderTree, for creating, editing or deleting a
 * supplier inward stock request. During initialization it loads rental suppliers and materials
 * from the API. When the route carries an id, it also fetches the existing request and picks
 * Update or Delete mode from the route's delete segment. Materials are added one at a time into
 * _items, and the material choices are kept as the full list minus the materials already added. On
 * valid submit the items are attached to the DTO and sent by POST, PUT or DELETE according to the
 * mode, and the page then returns to the index.
 */
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Globalization;
using NORDADEX.Shared.Models;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared;
using NORDADEX.Client.Services;
using Microsoft.AspNetCore.Authorization;
using NORDADEX.Client.Pages.PendingRequest.SupplierInwardPendingRequest;

namespace NORDADEX.Client.Pages.Request.SupplierInwardRequest
{
    /// <summary>
    /// There are three routes: no parameters means create, {id} means edit, and {delete}/{id} means
    /// delete only when the first segment equals "delete". Any other first segment falls through to
    /// edit mode in OnInitializedAsync.
    /// </summary>
    [Authorize]
    [Route("/master/supplierinwardrequest/addorupdate")]
    [Route("/master/supplierinwardrequest/addorupdate/{id}")]
    [Route("/master/supplierinwardrequest/addorupdate/{delete}/{id}")]
    public class AddOrUpdate : ComponentBase
    {
        /// <summary>
        /// Shared class string for the loading overlay and each form row, so every row lays out as
        /// a centered, wrapping flex row.
        /// </summary>
        private const string ItemClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1";

        [Inject]
        private ISnackbar snackbar { get; set; }

        [Inject]
        private NavigationManager NavigationHelper { get; set; }
        /// <summary>
        /// Bound as the EditForm model. In edit or delete mode OnInitializedAsync replaces it with
        /// the fetched request. Its OutSourceDetailsId is read to preselect a supplier before that
        /// fetch happens.
        /// </summary>
        [Parameter]
        public PurchaseEntryRequestDTO purchaseEntryRequestDTO { get; set; } = new PurchaseEntryRequestDTO();

        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        [Parameter]
        public string id { get; set; }
        [Parameter]
        public string delete { get; set; }
        /// <summary>
        /// Holds the suppliers offered by the autocomplete, trimmed during initialization to those
        /// with IsRental set. OutSourceSearch filters this in-memory list, so typing causes no
        /// further API calls.
        /// </summary>
        private List<OutSourceDetails> outSourceDetails = new();

        private bool ReadOnly { get; set; }

        /// <summary>
        /// Holds the quantity typed for the next material. AddItem copies it into the new item and
        /// leaves it unchanged, so the next item starts with the same quantity.
        /// </summary>
        private decimal Qty;
        private decimal Rate;

        /// <summary>
        /// The sequence numbers passed to each builder call are fixed literals, which lets Blazor's
        /// diff match frames between renders. When editing this markup, keep them constant and
        /// unique within each fragment rather than computed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudBreadcrumbs>(2);
                paper.AddAttribute(3, "Items", _breadcrumbItems);
                paper.CloseComponent();

                // OnValidSubmit runs only after DataAnnotationsValidator finds the DTO's
                // annotation rules satisfied. The Required flags on the fields below are MudBlazor
                // field settings.
                paper.OpenComponent<EditForm>(5);
                paper.AddAttribute(6, "Model", purchaseEntryRequestDTO);
                paper.AddAttribute(7, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                paper.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(9);
                    form.CloseComponent();

                    form.OpenComponent<MudGrid>(11);
                    form.AddAttribute(12, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(13);
                        grid.AddAttribute(14, "xs", 12);
                        grid.AddAttribute(15, "sm", 12);
                        grid.AddAttribute(16, "md", 12);
                        grid.AddAttribute(17, "ChildContent", (RenderFragment)(outer =>
                        {
                            // Covers the form with a spinner while isVisible is true, which
                            // OnInitializedAsync keeps set during its API loads.
                            outer.OpenComponent<MudOverlay>(18);
                            outer.AddAttribute(19, "Visible", isVisible);
                            outer.AddAttribute(20, "Class", ItemClass);
                            outer.AddAttribute(21, "DarkBackground", true);
                            outer.AddAttribute(22, "Absolute", true);
                            outer.AddAttribute(23, "ChildContent", (RenderFragment)(overlay =>
                            {
                                overlay.OpenComponent<MudProgressCircular>(24);
                                overlay.AddAttribute(25, "Color", Color.Secondary);
                                overlay.AddAttribute(26, "Indeterminate", true);
                                overlay.CloseComponent();
                            }));
                            outer.CloseComponent();

                            outer.OpenComponent<MudItem>(28);
                            outer.AddAttribute(29, "Class", ItemClass);
                            outer.AddAttribute(30, "xs", 12);
                            outer.AddAttribute(31, "sm", 12);
                            outer.AddAttribute(32, "md", 12);
                            outer.AddAttribute(33, "ChildContent", (RenderFragment)(header =>
                            {
                                header.OpenComponent<MudHidden>(34);
                                // Keeps the request Id on the model through a hidden component.
                                // The whole DTO, Id included, is what PUT sends in Update mode.
                                header.AddAttribute(35, "Value", purchaseEntryRequestDTO.Id);
                                header.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<long>(this, value => purchaseEntryRequestDTO.Id = value));
                                header.CloseComponent();

                                header.OpenComponent<MudAutocomplete<OutSourceDetails>>(38);
                                header.AddAttribute(39, "Required", true);
                                header.AddAttribute(40, "MaxItems", (int?)null);
                                header.AddAttribute(41, "Variant", Variant.Outlined);
                                header.AddAttribute(42, "Adornment", Adornment.End);
                                header.AddAttribute(43, "AnchorOrigin", Origin.BottomCenter);
                                header.AddAttribute(44, "Margin", Margin.Dense);
                                header.AddAttribute(45, "Label", "Select Supplier");
                                // Displays SelectedOutSourceDetail. A new choice goes through
                                // OutSourceHasChanged, which keeps the numeric OutSourceDetailsId
                                // in step with the object.
                                header.AddAttribute(46, "Value", purchaseEntryRequestDTO.SelectedOutSourceDetail);
                                header.AddAttribute(47, "ValueChanged", EventCallback.Factory.Create<OutSourceDetails>(this, OutSourceHasChanged));
                                header.AddAttribute(48, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<OutSourceDetails>>>(OutSourceSearch));
                                header.AddAttribute(49, "ToStringFunc", new Func<OutSourceDetails, string>(e => e == null ? null : $"{e.CompanyName}"));
                                header.AddAttribute(50, "Strict", false);
                                header.AddAttribute(51, "Clearable", true);
                                // Clearing goes to ClearOutSourceChanged, which sets a placeholder
                                // supplier instead of leaving the value null.
                                header.AddAttribute(52, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearOutSourceChanged));
                                header.CloseComponent();

                                header.OpenComponent<MudDatePicker>(54);
                                header.AddAttribute(55, "Required", true);
                                header.AddAttribute(56, "PickerVariant", PickerVariant.Dialog);
                                header.AddAttribute(57, "Margin", Margin.Dense);
                                header.AddAttribute(58, "Variant", Variant.Outlined);
                                header.AddAttribute(59, "Adornment", Adornment.End);
                                header.AddAttribute(60, "AdornmentIcon",
@"<g><path d=""M0,0h24v24H0V0z"" fill=""none""/></g><g><path d=""M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z""/></g>");
                                header.AddAttribute(61, "Label", "Entry Date");
                                header.AddAttribute(62, "Editable", true);
                                header.AddAttribute(63, "DateFormat", "dd/MM/yyyy");
                                // The date is pushed into the picker one way. Edits come back as
                                // text through TextChanged, and only text that DateChanged can
                                // parse updates PurchaseDate.
                                header.AddAttribute(64, "Date", (DateTime?)purchaseEntryRequestDTO.PurchaseDate);
                                header.AddAttribute(65, "TextChanged", EventCallback.Factory.Create<string>(this, DateChanged));
                                header.AddAttribute(66, "Color", Color.Warning);
                                header.AddAttribute(67, "ReadOnly", ReadOnly);
                                header.CloseComponent();

                                header.OpenComponent<MudTextField<string>>(69);
                                header.AddAttribute(70, "Margin", Margin.Dense);
                                header.AddAttribute(71, "Label", "Notes");
                                header.AddAttribute(72, "Variant", Variant.Outlined);
                                header.AddAttribute(73, "Value", purchaseEntryRequestDTO.Notes);
                                header.AddAttribute(74, "ValueChanged", EventCallback.Factory.Create<string>(this, value => purchaseEntryRequestDTO.Notes = value));
                                header.CloseComponent();
                            }));
                            outer.CloseComponent();

                            outer.OpenComponent<MudItem>(76);
                            outer.AddAttribute(77, "Class", ItemClass);
                            outer.AddAttribute(78, "xs", 12);
                            outer.AddAttribute(79, "sm", 12);
                            outer.AddAttribute(80, "md", 12);
                            outer.AddAttribute(81, "ChildContent", (RenderFragment)(material =>
                            {
                                material.OpenComponent<MudAutocomplete<MeterialMaster>>(82);
                                material.AddAttribute(83, "MaxItems", (int?)null);
                                material.AddAttribute(84, "Variant", Variant.Outlined);
                                material.AddAttribute(85, "Adornment", Adornment.End);
                                material.AddAttribute(86, "AnchorOrigin", Origin.BottomCenter);
                                material.AddAttribute(87, "Margin", Margin.Dense);
                                material.AddAttribute(88, "Label", "Material (s)");
                                // SelectedMeterialMaster is preselected to the first remaining
                                // material during initialization and after each add. The add
                                // button therefore works without the user picking a material
                                // first.
                                material.AddAttribute(89, "Value", SelectedMeterialMaster);
                                material.AddAttribute(90, "ValueChanged", EventCallback.Factory.Create<MeterialMaster>(this, MaterialHasChage));
                                material.AddAttribute(91, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<MeterialMaster>>>(MeterialSearch));
                                material.AddAttribute(92, "ToStringFunc", new Func<MeterialMaster, string>(e => e == null ? null : $"{e.MaterialName}"));
                                material.AddAttribute(93, "Strict", false);
                                material.CloseComponent();

                                material.OpenComponent<MudTextField<decimal>>(95);
                                material.AddAttribute(96, "Variant", Variant.Outlined);
                                material.AddAttribute(97, "Adornment", Adornment.End);
                                material.AddAttribute(98, "AdornmentIcon",
@"<path d=""M0 0h24v24H0V0z"" fill=""none""/><path d=""M5 8h2v8H5zm7 0H9c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4zm7-6h-3c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4z""/><path d=""M4 6h16v12H4z"" fill=""none""/><path d=""M2 4v16h20V4H2zm2 14V6h16v12H4z""/>");
                                material.AddAttribute(99, "Label", "Qty");
                                material.AddAttribute(100, "Margin", Margin.Dense);
                                material.AddAttribute(101, "Value", Qty);
                                material.AddAttribute(102, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Qty = value));
                                material.CloseComponent();

                                material.OpenComponent<MudIconButton>(104);
                                material.AddAttribute(105, "Size", Size.Small);
                                material.AddAttribute(106, "Variant", Variant.Filled);
                                material.AddAttribute(107, "Icon",
@"<path d=""M0 0h24v24H0z"" fill=""none""/><path d=""M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z""/>");
                                // Appends the selected material with the current Qty to _items.
                                // The call does nothing when no material is selected.
                                material.AddAttribute(108, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddItem));
                                material.AddAttribute(109, "Color", Color.Secondary);
                                material.CloseComponent();
                            }));
                            outer.CloseComponent();

                            outer.OpenComponent<MudItem>(111);
                            outer.AddAttribute(112, "Class", ItemClass);
                            outer.AddAttribute(113, "xs", 12);
                            outer.AddAttribute(114, "sm", 12);
                            outer.AddAttribute(115, "md", 12);
                            outer.AddAttribute(116, "ChildContent", (RenderFragment)(items =>
                            {
                                // Receives the same _items list instance that AddItem appends to
                                // and that OnValidSubmit attaches to the DTO. It is set read-only
                                // in delete mode.
                                items.OpenComponent<PartialViewItems>(117);
                                items.AddAttribute(118, "LoadDatas", _items);
                                items.AddAttribute(119, "ReadOnly", isReadOnly);
                                items.CloseComponent();
                            }));
                            outer.CloseComponent();

                            outer.OpenComponent<MudItem>(121);
                            outer.AddAttribute(122, "xs", 12);
                            outer.AddAttribute(123, "sm", 12);
                            outer.AddAttribute(124, "md", 12);
                            outer.AddAttribute(125, "Class", "d-flex justify-center mb-2");
                            outer.AddAttribute(126, "ChildContent", (RenderFragment)(buttons =>
                            {
                                buttons.OpenComponent<MudButton>(127);
                                buttons.AddAttribute(128, "Size", Size.Small);
                                buttons.AddAttribute(129, "Variant", Variant.Filled);
                                buttons.AddAttribute(130, "Color", Color.Secondary);
                                buttons.AddAttribute(131, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                                buttons.AddAttribute(132, "ChildContent", (RenderFragment)(text => text.AddContent(133, "Cancel")));
                                buttons.CloseComponent();

                                buttons.OpenComponent<MudButton>(135);
                                buttons.AddAttribute(136, "Size", Size.Small);
                                buttons.AddAttribute(137, "Variant", Variant.Filled);
                                buttons.AddAttribute(138, "Color", Color.Primary);
                                buttons.AddAttribute(139, "ButtonType", ButtonType.Submit);
                                // The submit caption is the mode string, Save, Update or Delete.
                                // OnValidSubmit compares the same string to choose which request
                                // to send.
                                buttons.AddAttribute(140, "ChildContent", (RenderFragment)(text => text.AddContent(141, button)));
                                buttons.CloseComponent();
                            }));
                            outer.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns to the request index. It is used both by the Cancel button and at the end of
        /// OnValidSubmit.
        /// </summary>
        private void Cancel()
        {
            NavigationHelper.NavigateTo("/master/supplierinwardrequest/index");
        }

        [Inject] HttpClientBase httpContext { get; set; }

        [Inject] HttpClientBase httpClient { get; set; }

        List<Vendor> vendor = new List<Vendor>();

        /// <summary>
        /// Picks the call from the mode string set in OnInitializedAsync: "Update" sends PUT with
        /// the DTO, "Delete" sends DELETE by route id, and anything else, including the default
        /// "Save", sends POST. For example, the route addorupdate/delete/7 sets "Delete", which
        /// calls DeleteAsync/7. Each branch awaits its call before showing the snackbar and
        /// navigating away.
        /// </summary>
        private async void OnValidSubmit(EditContext context)
        {
            // Attaches the page's item list so items added here travel with the request. In edit
            // mode this is the same list loaded from the fetched DTO.
            purchaseEntryRequestDTO.Items = _items;
            success = true;

            if (button == "Update")
            {
                await httpContext.PutItem<PurchaseEntryRequestDTO>(purchaseEntryRequestDTO,
        "api/PurchaseEntryRequest/UpdateAsync");
                snackbar.Add("Updated Successfully.!", Severity.Success);
            }
            else if (button == "Delete")
            {
                // Builds the delete URL by substituting the route id into the template text.
                await httpContext.DeleteItem("api/PurchaseEntryRequest/DeleteAsync/{id}".Replace("{id}", id));
                snackbar.Add("Deleted Successfully.!", Severity.Success);
            }
            else
            {
                await httpContext.PostItem<PurchaseEntryRequestDTO>(purchaseEntryRequestDTO,
               "api/PurchaseEntryRequest/AddAsync");
                snackbar.Add("Added Successfully.!", Severity.Success);
            }

            StateHasChanged();
            // Navigation happens after the awaited call and the snackbar, so the message is queued
            // before the page leaves.
            Cancel();
        }

        /// <summary>
        /// Adds one line for the selected material and then shrinks the choices. For example, with
        /// materials A(1), B(2), C(3), picking B with Qty 5 adds {MaterialId 2, Quantity 5,
        /// MaterialName "B"}. The choices become [A, C] and A is selected. Once every material has
        /// been added the selection becomes null and further clicks return early.
        /// </summary>
        private void AddItem()
        {
            if (SelectedMeterialMaster == null)
            {
                return;
            }

            // MaterialName is looked up by Id in the current choices. If no match is found, the
            // null-conditional operator leaves the name null instead of throwing.
            _items.Add(new PurchaseEntryItemDetailsDTO
            {
                MaterialId = SelectedMeterialMaster.Id,
                Quantity = Qty,
                MaterialName = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id).FirstOrDefault()?.MaterialName
            });

            // Rebuilds the choices from the full TempMeterialMasters list, minus every MaterialId
            // already in _items. Filtering the shrunk list instead would lose nothing now, but
            // recomputing from the full list keeps the rule "all materials minus added ones"
            // explicit.
            meterialMasters = TempMeterialMasters.Where(x => !_items.Select(c => c.MaterialId).Contains(x.Id)).ToList();

            if (meterialMasters.Any())
            {
                SelectedMeterialMaster = meterialMasters.FirstOrDefault();
            } else
            {
                SelectedMeterialMaster = null;
            }
            StateHasChanged();
            snackbar.Add("Items added.!", Severity.Success);
        }
        bool success;
        bool accountTypeDisable;
        bool isVisible;
        bool isReadOnly;
        /// <summary>
        /// The order matters. Suppliers load first, then the mode and the request, then materials,
        /// which are filtered against the loaded items. The overlay flag brackets all of these
        /// steps, and the final StateHasChanged redraws once loading is done.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isVisible = true;
            vendor = await httpContext.GetListItems<Vendor>("api/Vendor/GetListAsync");
            outSourceDetails = await httpContext.GetListItems<OutSourceDetails>("api/OutSourceDetails/GetListAsync");
            // Only suppliers flagged IsRental remain selectable. A stored supplier outside that
            // set finds no match in the preselection below and stays null.
            outSourceDetails = outSourceDetails.Where(x => x.IsRental).ToList();
            // Preselects the supplier object from the DTO's stored Id. It runs against the DTO as
            // it stands at this point, before the edit-mode fetch further down.
            if (purchaseEntryRequestDTO.OutSourceDetailsId > 0)
            {
                purchaseEntryRequestDTO.SelectedOutSourceDetail =
                    outSourceDetails.FirstOrDefault(x => x.Id == purchaseEntryRequestDTO.OutSourceDetailsId);
            }
            // An empty id means create mode. The button keeps its default "Save", and the new
            // request gets the current date and IsRental set to true.
            if (string.IsNullOrEmpty(id))
            {
                _breadcrumbItems.Add(new BreadcrumbItem("Create", null, true,
  @"<path d=""M0 0h24v24H0z"" fill=""none""/><path d=""M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z""/>"));
                purchaseEntryRequestDTO.PurchaseDate = DateTime.Now;
                purchaseEntryRequestDTO.IsRental = true;
            }
            else
            {
                // Replaces the model with the stored request. Its Items list then becomes _items,
                // so edits to the page list change the DTO's list directly.
                purchaseEntryRequestDTO = await httpContext.GetItem<PurchaseEntryRequestDTO>("api/PurchaseEntryRequest/GetAsync/{id}".Replace("{id}", id));
                _items = purchaseEntryRequestDTO.Items;
                // Only the literal segment "delete" selects delete mode. That mode also makes the
                // item list read-only.
                if (delete == "delete")
                {
                    _breadcrumbItems.Add(new BreadcrumbItem("Delete", null, true,
@"<path d=""M0 0h24v24H0z"" fill=""none""/><path d=""M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z""/>"));
                    button = "Delete";
                    isReadOnly = true;
                }
                else
                {
                    _breadcrumbItems.Add(new BreadcrumbItem("Edit", null, true,
 @"<path d=""M0 0h24v24H0z"" fill=""none""/><path d=""M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z""/>"));
                    button = "Update";
                }
            }
            meterialMasters = await httpContext.GetListItems<MeterialMaster>("api/MaterialMasters/GetListAsync");
            // Keeps the complete material list so AddItem and the filter below can always
            // recompute choices from every material.
            TempMeterialMasters = meterialMasters;
            // In edit or delete mode, materials already present on the request are removed from
            // the choices, the same as after AddItem.
            if (_items.Any())
            {
                meterialMasters = TempMeterialMasters.Where(x => !_items.Select(c => c.MaterialId).Contains(x.Id)).ToList();
            }
            // Picks a default material only if none is selected yet and at least one choice
            // remains.
            if(SelectedMeterialMaster == null && meterialMasters.Any())
            {
                SelectedMeterialMaster = meterialMasters.FirstOrDefault();
            }
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Filters the current choices by case-insensitive substring on MaterialName and sorts them
        /// by name. Blank input returns all remaining choices sorted. Materials already added are
        /// never offered, because only meterialMasters is searched.
        /// </summary>
        private async Task<IEnumerable<MeterialMaster>> MeterialSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return meterialMasters
                    .Where(x => x.MaterialName.Contains(value, StringComparison.InvariantCultureIgnoreCase))
                    .OrderBy(x => x.MaterialName).ToList();
            }

            return meterialMasters.OrderBy(x => x.MaterialName).ToList();
        }

        /// <summary>
        /// The material that the add button will use. It is set by the autocomplete, by
        /// initialization and by AddItem.
        /// </summary>
        private MeterialMaster SelectedMeterialMaster { get; set; }
        /// <summary>
        /// The materials still selectable: every material minus those already present in _items.
        /// </summary>
        List<MeterialMaster> meterialMasters = new();

        /// <summary>
        /// The full material list as loaded from the API, used as the source whenever choices are
        /// recomputed.
        /// </summary>
        List<MeterialMaster> TempMeterialMasters = new();

        /// <summary>
        /// Only stores the picked material. Nothing is added until the add button runs AddItem.
        /// </summary>
        public async Task MaterialHasChage(MeterialMaster meterialMaster)
        {
            SelectedMeterialMaster = meterialMaster;
        }

        /// <summary>
        /// Parses the typed text against each pattern in Constants.DateFormats using the invariant
        /// culture. Text that matches none of them leaves PurchaseDate unchanged, so a half-typed
        /// date keeps the last valid value.
        /// </summary>
        public void DateChanged(string value)
        {
            DateTime _date = new DateTime();
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out _date))
            {
                purchaseEntryRequestDTO.PurchaseDate = _date;
            }
        }

        /// <summary>
        /// Keeps the Id and the object together. A null selection sets OutSourceDetailsId to 0.
        /// </summary>
        private async Task OutSourceHasChanged(OutSourceDetails outSourceDetails)
        {
            purchaseEntryRequestDTO.OutSourceDetailsId = outSourceDetails?.Id ?? 0;
            purchaseEntryRequestDTO.SelectedOutSourceDetail = outSourceDetails;
            StateHasChanged();
        }

        /// <summary>
        /// The two base crumbs are shared by all modes. OnInitializedAsync appends one more crumb,
        /// Create, Edit or Delete, once per component instance.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>() {

            new BreadcrumbItem("Home", "#", false,
@"<path d=""M0 0h24v24H0z"" fill=""none""/><path d=""M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z""/>"),

            new BreadcrumbItem("Supplier Inward Stock Request", "#", false,
@"<g><path d=""M0,0h24v24H0V0z"" fill=""none""/></g><g><path d=""M11.99,2C6.47,2,2,6.48,2,12s4.47,10,9.99,10C17.52,22,22,17.52,22,12S17.52,2,11.99,2z M15.29,16.71L11,12.41V7h2v4.59 l3.71,3.71L15.29,16.71z""/></g>"),
         };

        /// <summary>
        /// The mode string, set during initialization to "Update" or "Delete" and otherwise left as
        /// "Save". It serves both as the submit caption and as the selector in OnValidSubmit.
        /// </summary>
        private string button = "Save";

        #region Save Items
        /// <summary>
        /// Holds the lines of the request. This single list is shared by AddItem, PartialViewItems
        /// and the submitted DTO.
        /// </summary>
        List<PurchaseEntryItemDetailsDTO> _items = new();
        #endregion

        /// <summary>
        /// Matches supplier CompanyName by case-insensitive substring and keeps the loaded order
        /// for filtered results. Blank input returns every rental supplier sorted by CompanyName.
        /// </summary>
        private async Task<IEnumerable<OutSourceDetails>> OutSourceSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return outSourceDetails.Where(x => x.CompanyName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }

            return outSourceDetails.OrderBy(x => x.CompanyName).ToList();
        }

        /// <summary>
        /// Resets the Id to 0 and sets a placeholder supplier with Id 0. The autocomplete then
        /// shows the "-SELECT-" text through ToStringFunc rather than an empty value.
        /// </summary>
        private async Task ClearOutSourceChanged()
        {
            purchaseEntryRequestDTO.OutSourceDetailsId = 0;
            purchaseEntryRequestDTO.SelectedOutSourceDetail = new OutSourceDetails { Id = 0, CompanyName = "-SELECT-" };
            StateHasChanged();
        }
    }
}
