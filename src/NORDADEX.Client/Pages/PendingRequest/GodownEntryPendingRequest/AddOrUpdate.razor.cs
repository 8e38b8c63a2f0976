/*
 * Renders a form for creating, editing or deleting a godown purchase entry request and sends it to
 * the server API. The route's id and delete segments choose the mode in OnInitializedAsync: no id
 * means create, with the current date and IsGodown set, while an id loads that request and its
 * items, and a delete segment of "delete" switches to delete mode. The chosen mode is stored as
 * the submit button's text, which OnValidSubmit later compares to pick a PUT, DELETE or POST call.
 * Material lines are gathered in _items through AddItem, which drops each added material from the
 * picker's choices, and they are copied onto the request only at submit time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client;
using NORDADEX.Client.Pages.PendingRequest.GodownEntryPendingRequest;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.PendingRequest.GodownEntryPendingRequest
{
    /// <summary>
    /// Requires an authenticated user; the six routes expose the same page under two path prefixes,
    /// each in a create, an edit and a delete form, where {delete} is a free segment that only
    /// means delete mode when its text is exactly "delete".
    /// </summary>
    [Authorize]
    [Route("/pendingrequest/godownpurchasentrypendingrequest/addorupdate/{id}")]
    [Route("/pendingrequest/godownpurchasentrypendingrequest/addorupdate")]
    [Route("/pendingrequest/godownpurchasentrypendingrequest/addorupdate/{delete}/{id}")]
    [Route("/master/godownpurchaseentryrequest/addorupdate/{id}")]
    [Route("/master/godownpurchaseentryrequest/addorupdate")]
    [Route("/master/godownpurchaseentryrequest/addorupdate/{delete}/{id}")]
    public class AddOrUpdate : ComponentBase
    {
        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private NavigationManager NavigationHelper { get; set; }
        /// <summary>
        /// Client used for every API call this page makes: the loads in OnInitializedAsync and the
        /// save, update or delete in OnValidSubmit.
        /// </summary>
        [Inject] private HttpClientBase httpContext { get; set; }

        [Inject] private HttpClientBase httpClient { get; set; }

        /// <summary>
        /// The request bound to the form; in edit and delete mode OnInitializedAsync replaces this
        /// instance with the one fetched by id, so a value passed in as a parameter does not
        /// survive there.
        /// </summary>
        [Parameter] public PurchaseEntryRequestDTO purchaseEntryRequestDTO { get; set; } = new PurchaseEntryRequestDTO();

        [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        /// <summary>
        /// Route segment with the request id; null or empty selects create mode, otherwise its text
        /// is placed as it stands into the Get and Delete URLs.
        /// </summary>
        [Parameter] public string id { get; set; }

        /// <summary>
        /// Only the exact lowercase value "delete" selects delete mode; any other text in this
        /// segment gives edit mode.
        /// </summary>
        [Parameter] public string delete { get; set; }

        // bool variable for mudpaper
        bool success;

        // dropdown define
        List<OutSourceDetails> outSourceDetails = new List<OutSourceDetails>();
        List<Vendor> vendor = new List<Vendor>();
        /// <summary>
        /// Materials still offered by the Material picker: the full list minus every material that
        /// already has a line in _items.
        /// </summary>
        List<MeterialMaster> meterialMasters = new List<MeterialMaster>();
        /// <summary>
        /// Full material list as loaded; each filter rebuilds meterialMasters from this list, so
        /// the available choices are always recomputed from all materials rather than from the last
        /// filtered result.
        /// </summary>
        List<MeterialMaster> TempMeterialMasters = new List<MeterialMaster>();

        /// <summary>
        /// Material lines shown by PartialViewItems and assigned to the request's Items on submit;
        /// in edit and delete mode it is the same list object as the fetched request's Items.
        /// </summary>
        List<PurchaseEntryItemDetailsDTO> _items = new List<PurchaseEntryItemDetailsDTO>();

        // breadcrumb
        List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>()
        {
            new BreadcrumbItem("Home", "#", false, Icons.Material.Filled.Home),
            new BreadcrumbItem("GodownPurchasEntry PendingRequest", "#", false, "<g><rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M17,12c-2.76,0-5,2.24-5,5s2.24,5,5,5c2.76,0,5-2.24,5-5S19.76,12,17,12z M18.65,19.35l-2.15-2.15V14h1v2.79l1.85,1.85 L18.65,19.35z M18,3h-3.18C14.4,1.84,13.3,1,12,1S9.6,1.84,9.18,3H6C4.9,3,4,3.9,4,5v15c0,1.1,0.9,2,2,2h6.11 c-0.59-0.57-1.07-1.25-1.42-2H6V5h2v3h8V5h2v5.08c0.71,0.1,1.38,0.31,2,0.6V5C20,3.9,19.1,3,18,3z M12,5c-0.55,0-1-0.45-1-1 c0-0.55,0.45-1,1-1c0.55,0,1,0.45,1,1C13,4.55,12.55,5,12,5z\"/></g>")
        };

        // edit for readonly
        private bool ReadOnly { get; set; }

        // button
        private string button = "Save";

        bool accountTypeDisable = false;

        // page layout
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Shared CSS classes so the overlay and each row of fields wrap and centre the same
            // way.
            const string columnClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1";

            // Sequence numbers are fixed literals, one per source position, so Blazor's diffing
            // can match frames between renders; a new component needs its own unique numbers
            // rather than numbers computed at run time.
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudBreadcrumbs>(2);
                paper.AddAttribute(3, "Items", _breadcrumbItems);
                paper.CloseComponent();

                paper.OpenComponent<EditForm>(4);
                paper.AddAttribute(5, "Model", purchaseEntryRequestDTO);
                // DataAnnotationsValidator runs on submit and OnValidSubmit is called only when
                // the model passes, so the Required flags below gate saving.
                paper.AddAttribute(6, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, new Action<EditContext>(OnValidSubmit)));
                paper.AddAttribute(7, "ChildContent", (RenderFragment<EditContext>)(context => (RenderFragment)(form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(8);
                    form.CloseComponent();

                    form.OpenComponent<MudGrid>(9);
                    form.AddAttribute(10, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(11);
                        grid.AddAttribute(12, "xs", 12);
                        grid.AddAttribute(13, "sm", 12);
                        grid.AddAttribute(14, "md", 12);
                        grid.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
                        {
                            // loading overlay
                            content.OpenComponent<MudOverlay>(16);
                            // Covers the form with a spinner while isVisible is true, which
                            // OnInitializedAsync keeps on while it waits on its API loads.
                            content.AddAttribute(17, "Visible", isVisible);
                            content.AddAttribute(18, "Class", columnClass);
                            content.AddAttribute(19, "DarkBackground", true);
                            content.AddAttribute(20, "Absolute", true);
                            content.AddAttribute(21, "ChildContent", (RenderFragment)(overlay =>
                            {
                                overlay.OpenComponent<MudProgressCircular>(22);
                                overlay.AddAttribute(23, "Color", Color.Secondary);
                                overlay.AddAttribute(24, "Indeterminate", true);
                                overlay.CloseComponent();
                            }));
                            content.CloseComponent();

                            // header fields
                            content.OpenComponent<MudItem>(25);
                            content.AddAttribute(26, "Class", columnClass);
                            content.AddAttribute(27, "xs", 12);
                            content.AddAttribute(28, "sm", 12);
                            content.AddAttribute(29, "md", 12);
                            content.AddAttribute(30, "ChildContent", (RenderFragment)(header =>
                            {
                                header.OpenComponent<MudHidden>(31);
                                // Carries the request Id inside the form; the handler writes any
                                // change back to the DTO so the Id stays with the model through an
                                // update.
                                header.AddAttribute(32, "Value", purchaseEntryRequestDTO.Id);
                                header.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<long>(this, new Action<long>(value =>
                                {
                                    purchaseEntryRequestDTO.Id = value;
                                })));
                                header.CloseComponent();

                                header.OpenComponent<MudAutocomplete<OutSourceDetails>>(34);
                                header.AddAttribute(35, "Required", true);
                                header.AddAttribute(36, "MaxItems", (int?)null);
                                header.AddAttribute(37, "Variant", Variant.Outlined);
                                header.AddAttribute(38, "Adornment", Adornment.End);
                                header.AddAttribute(39, "AnchorOrigin", Origin.BottomCenter);
                                header.AddAttribute(40, "Margin", Margin.Dense);
                                header.AddAttribute(41, "Label", "Select Godown");
                                // Shows SelectedOutSourceDetail, which is set by
                                // OutSourceHasChanged on a pick or by ClearOutSourceChanged to a
                                // placeholder.
                                header.AddAttribute(42, "Value", purchaseEntryRequestDTO.SelectedOutSourceDetail);
                                header.AddAttribute(43, "ValueChanged", EventCallback.Factory.Create<OutSourceDetails>(this, new Func<OutSourceDetails, Task>(OutSourceHasChanged)));
                                header.AddAttribute(44, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<OutSourceDetails>>>(OutSourceSearch));
                                // Null shows as no text, and a godown without a company name as an
                                // empty string.
                                header.AddAttribute(45, "ToStringFunc", new Func<OutSourceDetails, string>(e => e == null ? null : e.CompanyName ?? ""));
                                header.AddAttribute(46, "Strict", false);
                                header.AddAttribute(47, "Clearable", true);
                                // The clear button goes to ClearOutSourceChanged instead of
                                // ValueChanged, so clearing shows the placeholder rather than an
                                // empty box.
                                header.AddAttribute(48, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ClearOutSourceChanged)));
                                header.CloseComponent();

                                header.OpenComponent<MudDatePicker>(49);
                                header.AddAttribute(50, "Required", true);
                                header.AddAttribute(51, "PickerVariant", PickerVariant.Dialog);
                                header.AddAttribute(52, "Margin", Margin.Dense);
                                header.AddAttribute(53, "Variant", Variant.Outlined);
                                header.AddAttribute(54, "Adornment", Adornment.End);
                                header.AddAttribute(55, "AdornmentIcon", "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>");
                                header.AddAttribute(56, "Label", "Entry Date");
                                header.AddAttribute(57, "Editable", true);
                                header.AddAttribute(58, "DateFormat", "dd/MM/yyyy");
                                // Shows PurchaseDate, set to the current time in create mode;
                                // typed text goes through DateChanged, which keeps the old date
                                // until the text parses.
                                header.AddAttribute(59, "Date", (DateTime?)purchaseEntryRequestDTO.PurchaseDate);
                                header.AddAttribute(60, "TextChanged", EventCallback.Factory.Create<string>(this, new Action<string>(DateChanged)));
                                header.AddAttribute(61, "Color", Color.Warning);
                                // This reads the ReadOnly property, not the isReadOnly field that
                                // delete mode sets for the item list.
                                header.AddAttribute(62, "ReadOnly", ReadOnly);
                                header.CloseComponent();

                                header.OpenComponent<MudAutocomplete<Vendor>>(63);
                                header.AddAttribute(64, "Required", true);
                                header.AddAttribute(65, "MaxItems", (int?)null);
                                header.AddAttribute(66, "Variant", Variant.Outlined);
                                header.AddAttribute(67, "Adornment", Adornment.End);
                                header.AddAttribute(68, "AnchorOrigin", Origin.BottomCenter);
                                header.AddAttribute(69, "Margin", Margin.Dense);
                                header.AddAttribute(70, "Label", "Select Vendor");
                                // Shows SelectedVendorDetail, set by VendorHasChanged on a pick or
                                // by ClearVendorChanged to a placeholder.
                                header.AddAttribute(71, "Value", purchaseEntryRequestDTO.SelectedVendorDetail);
                                header.AddAttribute(72, "ValueChanged", EventCallback.Factory.Create<Vendor>(this, new Func<Vendor, Task>(VendorHasChanged)));
                                header.AddAttribute(73, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<Vendor>>>(VendorSearch));
                                // Null shows as no text, and a vendor without a name as an empty
                                // string.
                                header.AddAttribute(74, "ToStringFunc", new Func<Vendor, string>(e => e == null ? null : e.Name ?? ""));
                                header.AddAttribute(75, "Strict", false);
                                header.AddAttribute(76, "Clearable", true);
                                header.AddAttribute(77, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ClearVendorChanged)));
                                header.CloseComponent();

                                header.OpenComponent<MudTextField<string>>(78);
                                header.AddAttribute(79, "Margin", Margin.Dense);
                                header.AddAttribute(80, "Label", "Notes");
                                header.AddAttribute(81, "Variant", Variant.Outlined);
                                header.AddAttribute(82, "Value", purchaseEntryRequestDTO.Notes);
                                header.AddAttribute(83, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value =>
                                {
                                    purchaseEntryRequestDTO.Notes = value;
                                })));
                                header.CloseComponent();
                            }));
                            content.CloseComponent();

                            // item entry
                            content.OpenComponent<MudItem>(84);
                            content.AddAttribute(85, "Class", columnClass);
                            content.AddAttribute(86, "xs", 12);
                            content.AddAttribute(87, "sm", 12);
                            content.AddAttribute(88, "md", 12);
                            content.AddAttribute(89, "ChildContent", (RenderFragment)(entry =>
                            {
                                // Not marked Required, because this picker only feeds AddItem and
                                // does not hold a field of the request.
                                entry.OpenComponent<MudAutocomplete<MeterialMaster>>(90);
                                entry.AddAttribute(91, "MaxItems", (int?)null);
                                entry.AddAttribute(92, "Variant", Variant.Outlined);
                                entry.AddAttribute(93, "Adornment", Adornment.End);
                                entry.AddAttribute(94, "AnchorOrigin", Origin.BottomCenter);
                                entry.AddAttribute(95, "Margin", Margin.Dense);
                                entry.AddAttribute(96, "Label", "Material (s)");
                                // Preselected with the first available material after loading and
                                // after each AddItem, so Add works without picking.
                                entry.AddAttribute(97, "Value", SelectedMeterialMaster);
                                entry.AddAttribute(98, "ValueChanged", EventCallback.Factory.Create<MeterialMaster>(this, new Func<MeterialMaster, Task>(MaterialHasChage)));
                                entry.AddAttribute(99, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<MeterialMaster>>>(MeterialSearch));
                                entry.AddAttribute(100, "ToStringFunc", new Func<MeterialMaster, string>(e => e == null ? null : e.MaterialName ?? ""));
                                entry.AddAttribute(101, "Strict", false);
                                entry.CloseComponent();

                                entry.OpenComponent<MudTextField<decimal>>(102);
                                entry.AddAttribute(103, "Variant", Variant.Outlined);
                                entry.AddAttribute(104, "Adornment", Adornment.End);
                                entry.AddAttribute(105, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 8h2v8H5zm7 0H9c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4zm7-6h-3c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4z\"/><path d=\"M4 6h16v12H4z\" fill=\"none\"/><path d=\"M2 4v16h20V4H2zm2 14V6h16v12H4z\"/>");
                                entry.AddAttribute(106, "Label", "Qty");
                                entry.AddAttribute(107, "Margin", Margin.Dense);
                                // Qty keeps its last value after AddItem, so the next line starts
                                // with the same quantity until it is changed.
                                entry.AddAttribute(108, "Value", Qty);
                                entry.AddAttribute(109, "ValueChanged", EventCallback.Factory.Create<decimal>(this, new Action<decimal>(value =>
                                {
                                    Qty = value;
                                })));
                                entry.CloseComponent();

                                entry.OpenComponent<MudIconButton>(110);
                                entry.AddAttribute(111, "Size", Size.Small);
                                entry.AddAttribute(112, "Variant", Variant.Filled);
                                entry.AddAttribute(113, "Icon", Icons.Material.Filled.Add);
                                // Each click adds one line from the current material and Qty, then
                                // moves the picker on to the next available material.
                                entry.AddAttribute(114, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(AddItem)));
                                entry.AddAttribute(115, "Color", Color.Secondary);
                                entry.CloseComponent();
                            }));
                            content.CloseComponent();

                            // item list
                            content.OpenComponent<MudItem>(116);
                            content.AddAttribute(117, "Class", columnClass);
                            content.AddAttribute(118, "xs", 12);
                            content.AddAttribute(119, "sm", 12);
                            content.AddAttribute(120, "md", 12);
                            content.AddAttribute(121, "ChildContent", (RenderFragment)(list =>
                            {
                                list.OpenComponent<PartialViewItems>(122);
                                // Passes the same list object that AddItem changes, so new lines
                                // appear after its StateHasChanged re-render; isReadOnly is true
                                // only in delete mode.
                                list.AddAttribute(123, "LoadDatas", _items);
                                list.AddAttribute(124, "ReadOnly", isReadOnly);
                                list.CloseComponent();
                            }));
                            content.CloseComponent();

                            // buttons
                            content.OpenComponent<MudItem>(125);
                            content.AddAttribute(126, "xs", 12);
                            content.AddAttribute(127, "sm", 12);
                            content.AddAttribute(128, "md", 12);
                            content.AddAttribute(129, "Class", "d-flex justify-center mb-2");
                            content.AddAttribute(130, "ChildContent", (RenderFragment)(buttons =>
                            {
                                buttons.OpenComponent<MudButton>(131);
                                buttons.AddAttribute(132, "Size", Size.Small);
                                buttons.AddAttribute(133, "Variant", Variant.Filled);
                                buttons.AddAttribute(134, "Color", Color.Secondary);
                                // Leaves without saving anything.
                                buttons.AddAttribute(135, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Cancel)));
                                buttons.AddAttribute(136, "ChildContent", (RenderFragment)(text => text.AddContent(137, "Cancel")));
                                buttons.CloseComponent();

                                buttons.OpenComponent<MudButton>(138);
                                buttons.AddAttribute(139, "Size", Size.Small);
                                buttons.AddAttribute(140, "Variant", Variant.Filled);
                                buttons.AddAttribute(141, "Color", Color.Primary);
                                // Submits the EditForm; its label is the mode text that
                                // OnValidSubmit compares.
                                buttons.AddAttribute(142, "ButtonType", ButtonType.Submit);
                                buttons.AddAttribute(143, "ChildContent", (RenderFragment)(text => text.AddContent(144, button)));
                                buttons.CloseComponent();
                            }));
                            content.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();
                })));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        // redirect
        private void Cancel()
        {
            // Returns to the pending request list; OnValidSubmit also ends here after each of its
            // three calls.
            NavigationHelper.NavigateTo("/pendingrequest/godownpurchasentrypendingrequest/index");
        }

        // below page
        // submit the form
        private async void OnValidSubmit(EditContext context)
        {

            //For Adding List View under the Parent
            purchaseEntryRequestDTO.Items = _items;

            success = true;

            // Items were copied from _items just above, so lines added on the page go with the
            // request. "Update" sends the whole request by PUT, "Delete" sends only the route id,
            // and any other label, normally "Save", posts a new request. For id 42 in delete mode
            // the URL becomes api/PurchaseEntryRequest/DeleteAsync/42.
            if (button == "Update")
            {
                await httpContext.PutItem<PurchaseEntryRequestDTO>(purchaseEntryRequestDTO, "api/PurchaseEntryRequest/UpdateAsync");
                snackbar.Add("Updated Successfully.!", Severity.Success);
            }
            else if (button == "Delete")
            {
                await httpContext.DeleteItem("api/PurchaseEntryRequest/DeleteAsync/{id}".Replace("{id}", id));
                snackbar.Add("Deleted Successfully.!", Severity.Success);
            }
            else
            {
                await httpContext.PostItem<PurchaseEntryRequestDTO>(purchaseEntryRequestDTO, "api/PurchaseEntryRequest/AddAsync");
                snackbar.Add("Added Successfully.!", Severity.Success);
            }
            // Each branch shows its message once its awaited call returns; then the page
            // re-renders and Cancel navigates back to the list.
            StateHasChanged();
            Cancel();
        }

        // button suffix for list view inside
        private void AddItem()
        {
            // Nothing to add without a selected material, which is the state once every material
            // already has a line.
            if (SelectedMeterialMaster == null)
            {
                return;
            }

            // The name is looked up by Id in the available list so PartialViewItems can show it;
            // Qty is stored as entered, including zero.
            _items.Add(new PurchaseEntryItemDetailsDTO()
            {
                MaterialId = SelectedMeterialMaster.Id,
                Quantity = Qty,
                MaterialName = meterialMasters.Where(x => x.Id == SelectedMeterialMaster.Id).FirstOrDefault()?.MaterialName
            });
            // Rebuilds the choices from the full list, leaving out each material id already in
            // _items. Example: with materials 1, 2 and 3 and a line for 1, only 2 and 3 remain;
            // adding 2 leaves only 3.
            meterialMasters = TempMeterialMasters.Where(x => !_items.Select(c => c.MaterialId).Contains(x.Id)).ToList();


            // Moves the picker to the first remaining material; when none remain it becomes null
            // and further clicks on Add do nothing.
            if (meterialMasters.Any())
            {
                SelectedMeterialMaster = meterialMasters.FirstOrDefault();
            }
            else
            {
                SelectedMeterialMaster = null;
            }


            StateHasChanged();
            snackbar.Add("Items added.!", Severity.Success);
        }


        // page load starting 
        protected override async Task OnInitializedAsync()
        {
            // load page visible to true
            isVisible = true;
            // Vendors and then godowns are awaited one after the other while the overlay is
            // visible.
            vendor = await httpContext.GetListItems<Vendor>("api/Vendor/GetListAsync");
            outSourceDetails = await httpContext.GetListItems<OutSourceDetails>("api/OutSourceDetails/GetGoDownListAsync");
            // Keeps only entries flagged IsGoDown, so the Godown picker and its search offer only
            // those.
            outSourceDetails = outSourceDetails.Where(x => x.IsGoDown == true).ToList();




            // edit for autocomplete
            if (purchaseEntryRequestDTO.OutSourceDetailsId > 0)
            {
                // FirstOrDefault leaves the selection null when no entry in the filtered godown
                // list has this Id.
                purchaseEntryRequestDTO.SelectedOutSourceDetail = outSourceDetails.FirstOrDefault(x => x.Id == purchaseEntryRequestDTO.OutSourceDetailsId);
            }
            // edit for autocomplete
            if (purchaseEntryRequestDTO.VendorId > 0)
            {
                // FirstOrDefault leaves the selection null when no loaded vendor has this Id.
                purchaseEntryRequestDTO.SelectedVendorDetail = vendor.FirstOrDefault(x => x.Id == purchaseEntryRequestDTO.VendorId);
            }



            // No id means create mode: a Create breadcrumb, today's date and the godown flag; the
            // button keeps its "Save" label.
            if (string.IsNullOrEmpty(id))
            {
                // add page
                // This split process occurs below Home 
                _breadcrumbItems.Add(new BreadcrumbItem("Create", href: null, disabled: true, icon: Icons.Material.Filled.Edit));


                // for add default date on picker
                purchaseEntryRequestDTO.PurchaseDate = DateTime.Now;

                // Marks the new request as a godown entry before it is posted.
                purchaseEntryRequestDTO.IsGodown = true;

            }
            else
            {
                // update page
                purchaseEntryRequestDTO = await httpContext.GetItem<PurchaseEntryRequestDTO>("api/PurchaseEntryRequest/GetAsync/{id}".Replace("{id}", id));
                // The loaded request's lines become the page's working list, so edits through
                // AddItem change that same list.
                _items = purchaseEntryRequestDTO.Items;
                if (delete == "delete")
                {
                    _breadcrumbItems.Add(new BreadcrumbItem("Delete", href: null, disabled: true, icon: Icons.Material.Filled.Delete));
                    // This label makes OnValidSubmit send a DELETE for the route id instead of
                    // saving the form.
                    button = "Delete";
                    // to change all fields readonly
                    isReadOnly = true;
                }
                else
                {
                    _breadcrumbItems.Add(new BreadcrumbItem("Edit", href: null, disabled: true, icon: Icons.Material.Filled.Edit));
                    // This label makes OnValidSubmit send the edited request by PUT.
                    button = "Update";
                }
            }

            // Materials are loaded after the request so the filter below can leave out materials
            // that already have lines.
            meterialMasters = await httpContext.GetListItems<MeterialMaster>("api/MaterialMasters/GetListAsync");
            // Both fields point to one list for now; the filter below and AddItem assign new lists
            // to meterialMasters, so this one stays the full list.
            TempMeterialMasters = meterialMasters;
            if (_items.Any())
            {
                // Example: if the loaded request has lines for materials 2 and 5, the picker
                // starts with every material except 2 and 5.
                meterialMasters = TempMeterialMasters.Where(x => !_items.Select(c => c.MaterialId).Contains(x.Id)).ToList();
            }

            // select dropdown on load
            if (SelectedMeterialMaster == null && meterialMasters.Any())
            {
                // Preselects the first available material so the Add button works straight away;
                // it stays null when all materials are used.
                SelectedMeterialMaster = meterialMasters.FirstOrDefault();
            }

            // after page load visible is false

            isVisible = false;
            // Re-renders once loading is done so the overlay goes away and the loaded values show.
            StateHasChanged();
        }

        private MeterialMaster SelectedMeterialMaster { get; set; }

        // for dropdown search
        private async Task<IEnumerable<MeterialMaster>> MeterialSearch(string value, CancellationToken token)
        {
            // if text is null or empty, show complete list
            if (string.IsNullOrWhiteSpace(value))
                return meterialMasters.OrderBy(x => x.MaterialName).ToList();
            // Case-insensitive substring match on the material name, sorted by name; typing "bolt"
            // matches both "Steel Bolt" and "BOLT M8".
            return meterialMasters.Where(x => x.MaterialName.Contains(value, StringComparison.InvariantCultureIgnoreCase))
                .OrderBy(x => x.MaterialName)
                .ToList();
        }

        /// <summary>
        /// Only stores the pick; AddItem reads it when the Add button is clicked.
        /// </summary>
        public async Task MaterialHasChage(MeterialMaster meterialMaster)
        {
            SelectedMeterialMaster = meterialMaster;
        }

        // for bind date
        public void DateChanged(string value)
        {
            // Only text that matches one of the shared DateFormats exactly, read with the
            // invariant culture, is stored; partial or invalid typing leaves PurchaseDate
            // unchanged.
            if (DateTime.TryParseExact(value, NORDADEX.Shared.Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var val))
            {
                purchaseEntryRequestDTO.PurchaseDate = val;
            }
        }


        private async Task OutSourceHasChanged(OutSourceDetails outSourceDetails)
        {
            // A null pick gives Id 0, so the request holds no godown until a new one is chosen.
            purchaseEntryRequestDTO.OutSourceDetailsId = outSourceDetails?.Id ?? 0;
            purchaseEntryRequestDTO.SelectedOutSourceDetail = outSourceDetails;
            StateHasChanged();
        }

        /// <summary>
        /// Typed text filters by company name case-insensitively and keeps the loaded order; only
        /// the full list shown for empty text is sorted by name.
        /// </summary>
        private async Task<IEnumerable<OutSourceDetails>> OutSourceSearch(string value, CancellationToken token)
        {
            // if text is null or empty, show complete list
            if (!string.IsNullOrWhiteSpace(value))
                return outSourceDetails.Where(x => x.CompanyName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return outSourceDetails.OrderBy(x => x.CompanyName).ToList();
        }



        private async Task ClearOutSourceChanged()
        {
            purchaseEntryRequestDTO.OutSourceDetailsId = 0;
            // A placeholder with Id 0 and the text "-SELECT-" keeps the picker showing that label
            // while OutSourceDetailsId is 0.
            purchaseEntryRequestDTO.SelectedOutSourceDetail =
                new OutSourceDetails()
                {
                    Id = 0,
                    CompanyName = "-SELECT-"
            };
            StateHasChanged();
        }

        
        /// <summary>
        /// A null pick gives Id 0, so the request holds no vendor until a new one is chosen.
        /// </summary>
        private async Task VendorHasChanged(Vendor vendor)
        {
            purchaseEntryRequestDTO.VendorId = vendor?.Id ?? 0;
            purchaseEntryRequestDTO.SelectedVendorDetail = vendor;
            StateHasChanged();
        }

        /// <summary>
        /// Typed text filters by vendor name case-insensitively and keeps the loaded order; only
        /// the full list shown for empty text is sorted by name.
        /// </summary>
        private async Task<IEnumerable<Vendor>> VendorSearch(string value, CancellationToken token)
        {
            // if text is null or empty, show complete list
            if (!string.IsNullOrWhiteSpace(value))
                return vendor.Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return vendor.OrderBy(x => x.Name).ToList();
        }

        private async Task ClearVendorChanged()
        {
            purchaseEntryRequestDTO.VendorId = 0;
            // A placeholder with Id 0 and the text "-SELECT-" keeps the picker showing that label
            // while VendorId is 0.
            purchaseEntryRequestDTO.SelectedVendorDetail =
                new Vendor()
                {
                    Id = 0,
                    Name = "-SELECT-"
                };
            StateHasChanged();
        }

        /// <summary>
        /// Drives the loading overlay; true only while OnInitializedAsync is fetching data.
        /// </summary>
        bool isVisible = false;
        /// <summary>
        /// Set only in delete mode and passed to PartialViewItems as its ReadOnly value.
        /// </summary>
        bool isReadOnly = false;

        /// <summary>
        /// Quantity for the next material line; bound to the Qty field and copied into each line by
        /// AddItem.
        /// </summary>
        decimal Qty = 0;
        decimal Rate = 0;
    }
}
