/*
 * Creates, edits or deletes one company stock record, an InOutwardDetailDTO, on a full page,
 * choosing the mode from the route. No id means create, an id means edit, and {delete}/{id} with
 * delete equal to "delete" means a read-only delete. OnInitializedAsync loads the record or starts
 * a new one, appends a breadcrumb for the mode, sets the button text and loads materials, hiding
 * any already on the record from the picker. The add button appends the chosen material and
 * quantity to _items. Submit copies _items onto the record, sends it by POST, PUT or DELETE as the
 * button text dictates, and navigates back to the index page.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Pages.Masters.Customers;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using static System.Net.Mime.MediaTypeNames;

namespace NORDADEX.Client.Pages.Transactions.CompanyStock
{
    /// <summary>
    /// With the third template, any segment other than "delete" still loads the record and falls
    /// into edit mode, so /transactions/companystock/addorupdate/x/5 edits record 5.
    /// </summary>
    [Route("/transactions/companystock/addorupdate/{id}")]
    [Route("/transactions/companystock/addorupdate")]
    [Route("/transactions/companystock/addorupdate/{delete}/{id}")]
    [Authorize]
    public class AddOrUpdate : ComponentBase
    {
        [Inject]
        private ISnackbar snackbar { get; set; }
        [Inject] 
        private IDialogService _dialogService { get; set; }
        [Inject]
        private NavigationManager NavigationHelper { get; set; }
        [Inject] 
        private HttpClientBase httpContext { get; set; }
        private bool success;

        private List<CustomerDetail> customerDetails = new List<CustomerDetail>();
        private List<SiteLocations> customerSites = new List<SiteLocations>();

        /// <summary>
        /// In edit and delete modes this is replaced wholesale by the fetched record, so anything
        /// set on the default instance before initialization is discarded.
        /// </summary>
        [Parameter]
        public InOutwardDetailDTO InOutwardDetailDTO { get; set; } = new InOutwardDetailDTO();
        /// <summary>
        /// Drives the loading overlay: true from the start of OnInitializedAsync until the
        /// materials are loaded.
        /// </summary>
        private bool isVisible;
        
        /// <summary>
        /// Materials still offered in the picker: TempMeterialMasters minus any whose Id already
        /// appears in _items.
        /// </summary>
        private List<MeterialMaster> meterialMasters = new List<MeterialMaster>();
        /// <summary>
        /// The full material list as loaded. The filters rebuild meterialMasters from it, so the
        /// offered choices can be recomputed after each add.
        /// </summary>
        private List<MeterialMaster> TempMeterialMasters = new List<MeterialMaster>();
        /// <summary>
        /// The record's lines. The same list is given to PartialViewItems and attached to the DTO
        /// on submit.
        /// </summary>
        private List<InOutwardItemDTO> _items = new List<InOutwardItemDTO>();
        /// <summary>
        /// Home and Company Stock are fixed; OnInitializedAsync appends a third, disabled item
        /// naming the mode.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Home", href: "#", icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
            new BreadcrumbItem("Company Stock", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,12c0-5.52-4.48-10-10-10S2,6.48,2,12c0,5.52,4.48,10,10,10S22,17.52,22,12z M12,13l-4,0v-2l4,0V8l4,4l-4,4V13z\"/></g>"),
        };

        [Parameter]
        public string id { get; set; }

        [Parameter]
        public string delete { get; set; }

        /// <summary>
        /// Doubles as the mode flag. OnValidSubmit compares it to "Update" and "Delete", and any
        /// other value, including the initial "Save", posts a new record. Changing the visible
        /// wording therefore changes behaviour.
        /// </summary>
        private string button = "Save";
        /// <summary>
        /// Set only in delete mode and passed to PartialViewItems as ReadOnly.
        /// </summary>
        private bool isReadOnly;
        /// <summary>
        /// The material currently selected in the picker; 0 means nothing is selected.
        /// </summary>
        private long MaterialId;
        private decimal Qty;
        private decimal Rate;

        /// <summary>
        /// Shared by the overlay and the three row containers.
        /// </summary>
        private const string ItemClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1";
        private const string TitleIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><g><path d=\"M2.5,4v3h5v12h3V7h5V4H2.5z M21.5,9h-9v3h3v7h3v-7h3V9z\"/></g></g></g>";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudBreadcrumbs>(2);
                paper.AddAttribute(3, "Items", _breadcrumbItems);
                paper.CloseComponent();

                paper.OpenComponent<EditForm>(4);
                paper.AddAttribute(5, "Model", InOutwardDetailDTO);
                paper.AddAttribute(6, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                // Two-level lambda because EditForm's ChildContent is a
                // RenderFragment<EditContext>.
                paper.AddAttribute(7, "ChildContent", (RenderFragment<EditContext>)(context => form =>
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
                        grid.AddAttribute(15, "ChildContent", (RenderFragment)(outer =>
                        {
                            // An absolutely positioned overlay with a spinner covers the form
                            // while isVisible is true.
                            outer.OpenComponent<MudOverlay>(16);
                            outer.AddAttribute(17, "Visible", isVisible);
                            outer.AddAttribute(18, "Class", ItemClass);
                            outer.AddAttribute(19, "DarkBackground", true);
                            outer.AddAttribute(20, "Absolute", true);
                            outer.AddAttribute(21, "ChildContent", (RenderFragment)(overlay =>
                            {
                                overlay.OpenComponent<MudProgressCircular>(22);
                                overlay.AddAttribute(23, "Color", Color.Secondary);
                                overlay.AddAttribute(24, "Indeterminate", true);
                                overlay.CloseComponent();
                            }));
                            outer.CloseComponent();

                            outer.OpenComponent<MudItem>(25);
                            outer.AddAttribute(26, "Class", ItemClass);
                            outer.AddAttribute(27, "xs", 12);
                            outer.AddAttribute(28, "sm", 12);
                            outer.AddAttribute(29, "md", 12);
                            outer.AddAttribute(30, "ChildContent", (RenderFragment)(header =>
                            {
                                // Keeps OutwardDetailId bound to the model without a visible
                                // field.
                                header.OpenComponent<MudHidden>(31);
                                header.AddAttribute(32, "Value", InOutwardDetailDTO.OutwardDetailId);
                                header.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<long>(this, value => InOutwardDetailDTO.OutwardDetailId = value));
                                header.CloseComponent();

                                // DCode is shown read-only and has no ValueChanged, so the page
                                // never edits it.
                                header.OpenComponent<MudTextField<string>>(34);
                                header.AddAttribute(35, "Margin", Margin.Dense);
                                header.AddAttribute(36, "Variant", Variant.Outlined);
                                header.AddAttribute(37, "Adornment", Adornment.End);
                                header.AddAttribute(38, "AdornmentIcon", TitleIcon);
                                header.AddAttribute(39, "Label", "No");
                                header.AddAttribute(40, "Value", InOutwardDetailDTO.DCode);
                                header.AddAttribute(41, "ReadOnly", true);
                                header.CloseComponent();

                                header.OpenComponent<MudTextField<string>>(42);
                                header.AddAttribute(43, "Margin", Margin.Dense);
                                header.AddAttribute(44, "Variant", Variant.Outlined);
                                header.AddAttribute(45, "Adornment", Adornment.End);
                                header.AddAttribute(46, "AdornmentIcon", TitleIcon);
                                header.AddAttribute(47, "Label", "Ref No");
                                header.AddAttribute(48, "Value", InOutwardDetailDTO.DcNo);
                                header.AddAttribute(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => InOutwardDetailDTO.DcNo = value));
                                header.CloseComponent();

                                // Date shows OutwardDate, but edits come back through TextChanged
                                // to DateChanged, which parses the typed or picked text. Editable
                                // lets the user type a date in the dd/MM/yyyy display format.
                                header.OpenComponent<MudDatePicker>(50);
                                header.AddAttribute(51, "PickerVariant", PickerVariant.Dialog);
                                header.AddAttribute(52, "Margin", Margin.Dense);
                                header.AddAttribute(53, "Variant", Variant.Outlined);
                                header.AddAttribute(54, "Adornment", Adornment.End);
                                header.AddAttribute(55, "AdornmentIcon", "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>");
                                header.AddAttribute(56, "Label", "Stock Date");
                                header.AddAttribute(57, "Editable", true);
                                header.AddAttribute(58, "DateFormat", "dd/MM/yyyy");
                                header.AddAttribute(59, "Date", (DateTime?)InOutwardDetailDTO.OutwardDate);
                                header.AddAttribute(60, "TextChanged", EventCallback.Factory.Create<string>(this, DateChanged));
                                header.CloseComponent();
                            }));
                            outer.CloseComponent();

                            outer.OpenComponent<MudItem>(61);
                            outer.AddAttribute(62, "Class", ItemClass);
                            outer.AddAttribute(63, "xs", 12);
                            outer.AddAttribute(64, "sm", 12);
                            outer.AddAttribute(65, "md", 12);
                            outer.AddAttribute(66, "ChildContent", (RenderFragment)(entry =>
                            {
                                // A single-choice picker bound to MaterialId. It lists
                                // meterialMasters, which leaves out materials already added.
                                entry.OpenComponent<MudSelect<long>>(67);
                                entry.AddAttribute(68, "Margin", Margin.Dense);
                                entry.AddAttribute(69, "Label", "Material (s)");
                                entry.AddAttribute(70, "MultiSelection", false);
                                entry.AddAttribute(71, "Variant", Variant.Outlined);
                                entry.AddAttribute(72, "Adornment", Adornment.End);
                                entry.AddAttribute(73, "AdornmentIcon", "<path d=\"M0 0h24v24H0zm0 0h24v24H0zm0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 0H4v2h16V0zM4 24h16v-2H4v2zM20 4H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zm-8 2.75c1.24 0 2.25 1.01 2.25 2.25s-1.01 2.25-2.25 2.25S9.75 10.24 9.75 9 10.76 6.75 12 6.75zM17 17H7v-1.5c0-1.67 3.33-2.5 5-2.5s5 .83 5 2.5V17z\"/>");
                                entry.AddAttribute(74, "Value", MaterialId);
                                entry.AddAttribute(75, "ValueChanged", EventCallback.Factory.Create<long>(this, value => MaterialId = value));
                                entry.AddAttribute(76, "ChildContent", (RenderFragment)(select =>
                                {
                                    // Each iteration reuses sequences 77–80, the usual Blazor
                                    // pattern for loops. The foreach variable is fresh in each
                                    // iteration, so each option's lambda shows its own
                                    // MaterialName.
                                    foreach (var meterialMaster in meterialMasters)
                                    {
                                        select.OpenComponent<MudSelectItem<long>>(77);
                                        select.AddAttribute(78, "Value", meterialMaster.Id);
                                        select.AddAttribute(79, "ChildContent", (RenderFragment)(option =>
                                        {
                                            option.AddContent(80, meterialMaster.MaterialName);
                                        }));
                                        select.CloseComponent();
                                    }
                                }));
                                entry.CloseComponent();

                                // Qty keeps its value after an add, so the next line starts with
                                // the previous quantity.
                                entry.OpenComponent<MudTextField<decimal>>(81);
                                entry.AddAttribute(82, "Variant", Variant.Outlined);
                                entry.AddAttribute(83, "Adornment", Adornment.End);
                                entry.AddAttribute(84, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 8h2v8H5zm7 0H9c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4zm7-6h-3c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4z\"/><path d=\"M4 6h16v12H4z\" fill=\"none\"/><path d=\"M2 4v16h20V4H2zm2 14V6h16v12H4z\"/>");
                                entry.AddAttribute(85, "Label", "Qty");
                                entry.AddAttribute(86, "Margin", Margin.Dense);
                                entry.AddAttribute(87, "Value", Qty);
                                entry.AddAttribute(88, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Qty = value));
                                entry.CloseComponent();

                                entry.OpenComponent<MudIconButton>(89);
                                entry.AddAttribute(90, "Size", Size.Small);
                                entry.AddAttribute(91, "Variant", Variant.Filled);
                                entry.AddAttribute(92, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
                                // Clicking adds the current MaterialId and Qty as a line; it does
                                // not submit the form.
                                entry.AddAttribute(93, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddItem));
                                entry.AddAttribute(94, "Color", Color.Secondary);
                                entry.CloseComponent();
                            }));
                            outer.CloseComponent();

                            outer.OpenComponent<MudItem>(95);
                            outer.AddAttribute(96, "Class", ItemClass);
                            outer.AddAttribute(97, "xs", 12);
                            outer.AddAttribute(98, "sm", 12);
                            outer.AddAttribute(99, "md", 12);
                            outer.AddAttribute(100, "ChildContent", (RenderFragment)(list =>
                            {
                                // _items is passed as the same list, so lines added by AddItem
                                // appear once the page re-renders.
                                list.OpenComponent<PartialViewItems>(101);
                                list.AddAttribute(102, "LoadDatas", _items);
                                list.AddAttribute(103, "ReadOnly", isReadOnly);
                                list.CloseComponent();
                            }));
                            outer.CloseComponent();

                            outer.OpenComponent<MudItem>(104);
                            outer.AddAttribute(105, "xs", 12);
                            outer.AddAttribute(106, "sm", 12);
                            outer.AddAttribute(107, "md", 12);
                            outer.AddAttribute(108, "Class", "d-flex justify-center mb-2");
                            outer.AddAttribute(109, "ChildContent", (RenderFragment)(actions =>
                            {
                                actions.OpenComponent<MudButton>(110);
                                actions.AddAttribute(111, "Size", Size.Small);
                                actions.AddAttribute(112, "Variant", Variant.Filled);
                                actions.AddAttribute(113, "Color", Color.Secondary);
                                actions.AddAttribute(114, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                                actions.AddAttribute(115, "ChildContent", (RenderFragment)(text =>
                                {
                                    text.AddContent(116, "Cancel");
                                }));
                                actions.CloseComponent();

                                actions.OpenComponent<MudButton>(117);
                                actions.AddAttribute(118, "Size", Size.Small);
                                actions.AddAttribute(119, "Variant", Variant.Filled);
                                actions.AddAttribute(120, "Color", Color.Primary);
                                // Submit runs validation and then OnValidSubmit. The label shows
                                // button, which is Save, Update or Delete for the current mode.
                                actions.AddAttribute(121, "ButtonType", ButtonType.Submit);
                                actions.AddAttribute(122, "ChildContent", (RenderFragment)(text =>
                                {
                                    text.AddContent(123, button);
                                }));
                                actions.CloseComponent();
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
        /// Opens the site location dialog with an empty SiteLocations. When the dialog returns
        /// data, the location is posted and the whole initialization runs again to reload the
        /// record and the material lists.
        /// </summary>
        public async Task CreateAsync()
        {
            DialogParameters parameters = new DialogParameters();
            parameters.Add("siteLocation", new SiteLocations());
            var dialog = _dialogService.Show<AddSiteLocationDialog>("New Site Location", parameters);
            var result = await dialog.Result;
            if (result.Data != null)
            {

                var model = await httpContext.PostItem<SiteLocations>(result.Data as SiteLocations, "api/SiteLocations/AddAsync");

                await OnInitializedAsync();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }
        /// <summary>
        /// Posts a new customer from the customers dialog; unlike CreateAsync, it reloads nothing
        /// afterwards.
        /// </summary>
        public async Task CreateCustomerAsync()
        {
            DialogParameters parameters = new DialogParameters();
            parameters.Add("customerDetailsDto", new CustomerDetailsDto());
            var dialog = _dialogService.Show<Masters.Customers.AddOrUpdate>("Create", parameters);
            var result = await dialog.Result;
            if (result.Data != null)
            {
                var model = await httpContext.PostItem<CustomerDetailsDto>(result.Data as CustomerDetailsDto, "api/CustomerDetails/AddAsync");
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }
        /// <summary>
        /// Tries each pattern in Constants.DateFormats under the invariant culture. Text that fits
        /// none of them, such as a half-typed date, leaves OutwardDate at its last good value.
        /// </summary>
        public void DateChanged(string value)
        {
            if (DateTime.TryParseExact(value, NORDADEX.Shared.Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime dateValue))
            {
                InOutwardDetailDTO.OutwardDate = dateValue;
            }
        }

        private void Cancel()
        {
            // Also called after a submit, so each save, update or delete ends on the index page.
            NavigationHelper.NavigateTo("/transactions/companystock/index");
        }
        /// <summary>
        /// Runs only after validation passes. The lines are attached first so the POST or PUT body
        /// includes them; in delete mode only the route id is sent.
        /// </summary>
        private async void OnValidSubmit(EditContext context)
        {
            InOutwardDetailDTO.InOutwardItemDTOs = _items;
            success = true;
            if (button == "Update")
            {
                await httpContext.PutItem<InOutwardDetailDTO>(InOutwardDetailDTO, "api/OutwardTransaction/UpdateAsync");
                snackbar.Add("Updated Successfully.!", Severity.Success);
            }
            else if (button == "Delete")
            {
                // id comes straight from the route, so id "14" becomes
                // api/OutwardTransaction/DeleteAsync/14.
                await httpContext.DeleteItem("api/OutwardTransaction/DeleteAsync/{id}".Replace("{id}", id));
                snackbar.Add("Deleted Successfully.!", Severity.Success);
            }
            else
            {
                await httpContext.PostItem<InOutwardDetailDTO>(
                    InOutwardDetailDTO, "api/OutwardTransaction/AddAsync");
                snackbar.Add("Added Successfully.!", Severity.Success);
            }

            StateHasChanged();
            Cancel();
        }
        private void AddItem()
        {
            // MaterialName is looked up in meterialMasters before that list is refiltered. When no
            // material matches, such as with MaterialId 0, FirstOrDefault gives null and ?. leaves
            // the name null.
            _items.Add(new InOutwardItemDTO
            {
                MaterialId = MaterialId,
                Qty = Qty,
                ManualRate = Rate,
                MaterialName = meterialMasters.Where(x=>x.Id == MaterialId).FirstOrDefault()?.MaterialName
            });
            
            // Removes every material now on a line from the picker. With materials 1, 2 and 3 and
            // lines for 2 and 3, only 1 remains and becomes the selection; when none remain,
            // MaterialId drops to 0.
            meterialMasters = TempMeterialMasters.Where(x => !_items.Select(c => c.MaterialId).Contains(x.Id)).ToList();
            if (meterialMasters.Any())
            {
                MaterialId = meterialMasters.FirstOrDefault().Id;
            }
            else
            {
                MaterialId = 0;
            }
            StateHasChanged();

            snackbar.Add("Items added.!", Severity.Success);
        }
        protected override async Task OnInitializedAsync()
        {
            // Shows the overlay while loading; it is cleared only at the end, after the materials
            // arrive.
            isVisible = true;


            // Create mode: Type is set to "COS" and the date to the current local time; other
            // fields keep the DTO's defaults.
            if (string.IsNullOrEmpty(id))
            {
                _breadcrumbItems.Add(new BreadcrumbItem("Create", href: null, disabled: true, icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>"));
                InOutwardDetailDTO.Type = "COS";
                InOutwardDetailDTO.OutwardDate = DateTime.Now;
            }
            else
            {
                
                // Edit and delete modes replace the whole DTO with the server copy and adopt its
                // item list as _items. Existing lines therefore show, and later adds extend them.
                InOutwardDetailDTO = await httpContext.GetItem<InOutwardDetailDTO>
                    ("api/OutwardTransaction/GetAsync/{id}".Replace("{id}", id));
                _items =InOutwardDetailDTO.InOutwardItemDTOs;
              
                // Only the exact lowercase "delete" route value selects delete mode.
                if (delete == "delete")
                {
                    _breadcrumbItems.Add(new BreadcrumbItem("Delete", href: null, disabled: true, icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>"));
                    button = "Delete";
                    isReadOnly = true;
                }
                else
                {
                    _breadcrumbItems.Add(new BreadcrumbItem("Edit", href: null, disabled: true, icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>"));
                    button = "Update";
                }
            }

          


             // TempMeterialMasters keeps this full list. The filter below builds a new list with
             // ToList, so the full one stays intact. In edit mode, materials already on the
             // record's lines are dropped from the picker.
             meterialMasters =await httpContext
            .GetListItems<MeterialMaster>(
                "api/MaterialMasters/GetListAsync");
            TempMeterialMasters = meterialMasters;
            if (_items.Any())
            {
                meterialMasters = TempMeterialMasters.Where(x => !_items.Select(c => c.MaterialId).Contains(x.Id)).ToList();

            }

            // Preselects the first offered material unless one is already chosen, for example when
            // CreateAsync reruns this method after a selection.
            if (MaterialId == 0 && meterialMasters.Any())
            {
                MaterialId = meterialMasters.FirstOrDefault().Id;
            }
           isVisible = false;
            // Re-renders with the overlay hidden and the lists filled, including when CreateAsync
            // calls this method outside the normal lifecycle.
            StateHasChanged();
        }
    }
}
