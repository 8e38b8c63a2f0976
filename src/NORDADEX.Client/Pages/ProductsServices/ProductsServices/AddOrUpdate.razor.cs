/*
 * Shows a dialog with a form for creating or editing one product or service item, with the whole
 * form built in code through RenderTreeBuilder. On initialization it fetches the tax, unit and
 * category lists over HTTP, then turns the ids already on the DTO into the matching selected
 * objects so the autocompletes show them. Every input writes straight into the itemDetailsDto
 * parameter, and the change, search and clear handlers keep each id and its selected object in
 * step. A valid submit closes the dialog with that same DTO as the result, and Cancel closes it
 * without one.
 */
using System.Net.Http.Json;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using System.Text.Json;
using Newtonsoft.Json;
using System.Net.Http.Headers;

namespace NORDADEX.Client.Pages.ProductsServices.ProductsServices
{
    [Authorize]
    public class AddOrUpdate : ComponentBase
    {
        /// <summary>
        /// The item being edited. Inputs mutate this instance as the user types, before Ok is
        /// pressed, and OnValidSubmit returns this same reference as the dialog result.
        /// </summary>
        [Parameter] public ItemDetailsDto itemDetailsDto { get; set; } = new();
        [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new();
        /// <summary>
        /// Used only in OnInitializedAsync, to load the three lookup lists.
        /// </summary>
        [Inject] HttpClientBase httpClient { get; set; }
        private bool success;
        /// <summary>
        /// Lookup lists start empty and are replaced once OnInitializedAsync finishes, so a search
        /// run before loading completes gets an empty result.
        /// </summary>
        private List<Taxs> taxs = new();
        private List<Units> units = new();
        private List<ItemCategory> itemCategory = new();
        private bool accountTypeDisable;
        /// <summary>
        /// Cascaded by the MudBlazor dialog host. Cancel and OnValidSubmit dereference it, so both
        /// throw NullReferenceException if the component is rendered outside a dialog.
        /// </summary>
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }
        IEnumerable<UserDetails> Elements = new List<UserDetails>();
        IEnumerable<BranchDetails> BranchesLists = new List<BranchDetails>();

        /// <summary>
        /// Each nested RenderFragment starts its own sequence numbering from 0. The numbers only
        /// need to be constant and unique within one builder so the diff can match frames between
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialogContent =>
            {
                dialogContent.OpenComponent<EditForm>(0);
                dialogContent.AddAttribute(1, "Model", itemDetailsDto);
                // EditForm invokes this only when the validator below reports no errors, so the
                // dialog cannot close with Ok while any data-annotation rule on the DTO fails.
                dialogContent.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                dialogContent.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    // Registers data-annotation validation on the EditContext. The
                    // ValidationMessage components added in BuildFields read the errors it
                    // produces.
                    form.OpenComponent<DataAnnotationsValidator>(0);
                    form.CloseComponent();
                    form.OpenComponent<MudGrid>(1);
                    form.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(0);
                        grid.AddAttribute(1, "xs", 12);
                        grid.AddAttribute(2, "sm", 12);
                        grid.AddAttribute(3, "md", 12);
                        grid.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudStack>(0);
                            item.AddAttribute(1, "Spacing", 0);
                            item.AddAttribute(2, "Class", "flex gap-1 flex-col mb-4");
                            item.AddAttribute(3, "ChildContent", (RenderFragment)BuildFields);
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();

                        grid.OpenComponent<MudItem>(5);
                        grid.AddAttribute(6, "xs", 12);
                        grid.AddAttribute(7, "sm", 12);
                        grid.AddAttribute(8, "md", 12);
                        grid.AddAttribute(9, "Class", "d-flex justify-center mb-2");
                        grid.AddAttribute(10, "ChildContent", (RenderFragment)BuildButtons);
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                dialogContent.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits the inputs in display order. Each helper wraps its component in a region, which is
        /// why the helpers can restart their inner sequences at 0 while the callers here pass
        /// unique outer numbers.
        /// </summary>
        private void BuildFields(RenderTreeBuilder fields)
        {
            fields.OpenComponent<MudHidden>(0);
            fields.AddAttribute(1, "T", "long");
            fields.AddAttribute(2, "Value", itemDetailsDto.Id);
            fields.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<long>(this, (long value) => itemDetailsDto.Id = value));
            fields.CloseComponent();

            // The group's value is the code "P" or "S", the Value strings given to AddRadio, not
            // the visible labels.
            fields.OpenComponent<MudRadioGroup<string>>(4);
            fields.AddAttribute(5, "Value", itemDetailsDto.ProductOrService);
            fields.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSelectedOptionChanged));
            fields.AddAttribute(7, "ChildContent", (RenderFragment)(radios =>
            {
                AddRadio(radios, 0, "P", Color.Primary, "Products");
                AddRadio(radios, 1, "S", Color.Info, "Services");
            }));
            fields.CloseComponent();

            // The display text is the name plus a trailing space, and a null selection shows no
            // text. The message below validates the selected object itself, not CategoryId.
            AddAutocomplete<ItemCategory>(fields, 8, "Category(s)", itemDetailsDto.SelectedCategoryDetail, CategoryHasChanged, ItemCategorySearch,
                e => e == null ? null : e.CategoryName + " ", ClearItemCategoryChanged);
            AddValidationMessage(fields, 9, () => itemDetailsDto.SelectedCategoryDetail);

            AddTextField<string>(fields, 10, "Item", itemDetailsDto.ItemName, value => itemDetailsDto.ItemName = value);
            AddValidationMessage(fields, 11, () => itemDetailsDto.ItemName);

            AddTextField<string>(fields, 12, "Description", itemDetailsDto.Description, value => itemDetailsDto.Description = value);
            AddValidationMessage(fields, 13, () => itemDetailsDto.Description);

            AddTextField<string>(fields, 14, "BarCode", itemDetailsDto.BarCode, value => itemDetailsDto.BarCode = value);
            AddValidationMessage(fields, 15, () => itemDetailsDto.BarCode);

            AddTextField<string>(fields, 16, "HSNSAC", itemDetailsDto.HSNSAC, value => itemDetailsDto.HSNSAC = value);
            AddValidationMessage(fields, 17, () => itemDetailsDto.HSNSAC);

            AddAutocomplete<Units>(fields, 18, "Unit(s)", itemDetailsDto.SelectedUnitDetail, UnitHasChanged, UnitSearch,
                e => e == null ? null : e.UnitName + " ", ClearUnitChanged);
            AddValidationMessage(fields, 19, () => itemDetailsDto.SelectedUnitDetail);

            AddAutocomplete<Taxs>(fields, 20, "Taxs(s)", itemDetailsDto.SelectedTaxDetail, TaxHasChanged, TaxSearch,
                e => e == null ? null : e.TaxName + " ", ClearTaxChanged);
            AddValidationMessage(fields, 21, () => itemDetailsDto.SelectedTaxDetail);

            // Groups each price with its tax-inclusion switch on one row, inside a raised paper.
            fields.OpenComponent<MudPaper>(22);
            fields.AddAttribute(23, "Elevation", 1);
            fields.AddAttribute(24, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudStack>(0);
                paper.AddAttribute(1, "Row", true);
                paper.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
                {
                    // Uses a decimal-typed field, so MudTextField parses the typed text into
                    // PurchasePrice.
                    AddTextField<decimal>(row, 0, "Purchase Price", itemDetailsDto.PurchasePrice, value => itemDetailsDto.PurchasePrice = value);
                    AddValidationMessage(row, 1, () => itemDetailsDto.PurchasePrice);
                    // The label follows the current flag: true shows "Include", false shows
                    // "Exclude", and it updates on the rerender after the switch changes.
                    AddSwitch(row, 2, itemDetailsDto.IsPurchasePriceWithTax ? "Include" : "Exclude", itemDetailsDto.IsPurchasePriceWithTax,
                        value => itemDetailsDto.IsPurchasePriceWithTax = value);
                }));
                paper.CloseComponent();

                paper.OpenComponent<MudStack>(3);
                paper.AddAttribute(4, "Row", true);
                paper.AddAttribute(5, "ChildContent", (RenderFragment)(row =>
                {
                    AddTextField<decimal>(row, 0, "Selling Price", itemDetailsDto.SellingPrice, value => itemDetailsDto.SellingPrice = value);
                    AddValidationMessage(row, 1, () => itemDetailsDto.SellingPrice);
                    AddSwitch(row, 2, itemDetailsDto.IsSellingPriceWithTax ? "Include" : "Exclude", itemDetailsDto.IsSellingPriceWithTax,
                        value => itemDetailsDto.IsSellingPriceWithTax = value);
                }));
                paper.CloseComponent();
            }));
            fields.CloseComponent();

            AddSwitch(fields, 25, "Active", itemDetailsDto.IsActive, value => itemDetailsDto.IsActive = value);
        }

        /// <summary>
        /// Ok has no click handler. As a Submit button it triggers the EditForm, so validation runs
        /// before OnValidSubmit.
        /// </summary>
        private void BuildButtons(RenderTreeBuilder buttons)
        {
            buttons.OpenComponent<MudButton>(0);
            buttons.AddAttribute(1, "Size", Size.Small);
            buttons.AddAttribute(2, "Variant", Variant.Filled);
            buttons.AddAttribute(3, "Color", Color.Secondary);
            buttons.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            buttons.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
            buttons.CloseComponent();

            buttons.OpenComponent<MudButton>(6);
            buttons.AddAttribute(7, "Size", Size.Small);
            buttons.AddAttribute(8, "Variant", Variant.Filled);
            buttons.AddAttribute(9, "Color", Color.Primary);
            buttons.AddAttribute(10, "ButtonType", ButtonType.Submit);
            buttons.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Ok")));
            buttons.CloseComponent();
        }

        /// <summary>
        /// The region scopes the inner sequence numbers, so several radios can share the same 0 to
        /// 3 numbering.
        /// </summary>
        private void AddRadio(RenderTreeBuilder builder, int sequence, string option, Color color, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudRadio<string>>(0);
            builder.AddAttribute(1, "Value", option);
            builder.AddAttribute(2, "Color", color);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wires a MudAutocomplete&lt;T&gt; to one DTO selection: valueChanged receives the chosen
        /// item (null when cleared), search supplies suggestions, toString renders items, and clear
        /// handles the clear button.
        /// </summary>
        private void AddAutocomplete<T>(RenderTreeBuilder builder, int sequence, string label, T value,
            Func<T, Task> valueChanged, Func<string, Task<IEnumerable<T>>> search, Func<T, string> toString, Func<Task> clear)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudAutocomplete<T>>(0);
            // A null MaxItems passes no count limit, so every match is listed.
            builder.AddAttribute(1, "MaxItems", default(int?));
            builder.AddAttribute(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "Adornment", Adornment.End);
            builder.AddAttribute(4, "AnchorOrigin", Origin.BottomCenter);
            builder.AddAttribute(5, "Margin", Margin.Dense);
            builder.AddAttribute(6, "Label", label);
            builder.AddAttribute(7, "Value", value);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<T>(this, valueChanged));
            // Adapts the handler to the two-argument signature the component expects. The
            // cancellation token is dropped, so a search is never cancelled.
            builder.AddAttribute(9, "SearchFunc", (Func<string, CancellationToken, Task<IEnumerable<T>>>)((value, token) => search(value)));
            builder.AddAttribute(10, "ToStringFunc", toString);
            // With Strict off, the dropdown still lists options when the typed text equals the
            // current selection.
            builder.AddAttribute(11, "Strict", false);
            builder.AddAttribute(12, "Clearable", true);
            builder.AddAttribute(13, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, clear));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Generic over the value type, so the same helper serves the string fields and the decimal
        /// prices.
        /// </summary>
        private void AddTextField<T>(RenderTreeBuilder builder, int sequence, string label, T value, Action<T> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTextField<T>>(0);
            builder.AddAttribute(1, "Margin", Margin.Dense);
            builder.AddAttribute(2, "Label", label);
            builder.AddAttribute(3, "Variant", Variant.Outlined);
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<T>(this, setValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void AddSwitch(RenderTreeBuilder builder, int sequence, string label, bool value, Action<bool> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudSwitch<bool>>(0);
            builder.AddAttribute(1, "Label", label);
            builder.AddAttribute(2, "Color", Color.Success);
            builder.AddAttribute(3, "UncheckedColor", Color.Error);
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<bool>(this, setValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The expression names the DTO member whose EditContext errors are shown, which is why
        /// each call passes a lambda rather than a value.
        /// </summary>
        private static void AddValidationMessage<T>(RenderTreeBuilder builder, int sequence, Expression<Func<T>> forField)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<T>>(0);
            builder.AddAttribute(1, "For", forField);
            builder.AddAttribute(2, "style", "color:red");
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void OnSelectedOptionChanged(string selectedOption)
        {
            itemDetailsDto.ProductOrService = selectedOption; 
        }



        /// <summary>
        /// Runs synchronously and returns a completed task. A null argument, as after clearing,
        /// sets TaxId to 0.
        /// </summary>
        private async Task TaxHasChanged(Taxs taxs)
        {
            itemDetailsDto.TaxId = taxs?.Id ?? 0;
            itemDetailsDto.SelectedTaxDetail = taxs;
            StateHasChanged();
        }

        /// <summary>
        /// Filters case-insensitively by substring in list order. For example "5" matches "VAT 5%"
        /// and "5% reduced". Empty or whitespace text returns all taxes sorted by name, and only
        /// that branch is sorted.
        /// </summary>
        private async Task<IEnumerable<Taxs>> TaxSearch(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return taxs.Where(x => x.TaxName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return taxs.OrderBy(x => x.TaxName).ToList();
        }

        /// <summary>
        /// Stores a placeholder Taxs with Id 0 instead of null, so the field shows "-SELECT-". The
        /// placeholder is not in taxs, and TaxId 0 means no tax is chosen.
        /// </summary>
        private async Task ClearTaxChanged()
        {
            itemDetailsDto.TaxId = 0;
            itemDetailsDto.SelectedTaxDetail = new Taxs { Id = 0, TaxName = "-SELECT-" };
            StateHasChanged();
        }
        /// <summary>
        /// Mirrors TaxHasChanged for units: a null selection gives UnitId 0.
        /// </summary>
        private async Task UnitHasChanged(Units units)
        {
            itemDetailsDto.UnitId = units?.Id ?? 0;
            itemDetailsDto.SelectedUnitDetail = units;
            StateHasChanged();
        }

        /// <summary>
        /// Same matching rules as TaxSearch, applied to unit names.
        /// </summary>
        private async Task<IEnumerable<Units>> UnitSearch(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return units.Where(x => x.UnitName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return units.OrderBy(x => x.UnitName).ToList();
        }

        /// <summary>
        /// Resets to id 0 with a "-SELECT-" placeholder, as the tax clear does.
        /// </summary>
        private async Task ClearUnitChanged()
        {
            itemDetailsDto.UnitId = 0;
            itemDetailsDto.SelectedUnitDetail = new Units { Id = 0, UnitName = "-SELECT-" };
            StateHasChanged();
        }



        /// <summary>
        /// Keeps CategoryId and the selected category object in step, with 0 for null.
        /// </summary>
        private async Task CategoryHasChanged(ItemCategory itemCategory)
        {
            itemDetailsDto.CategoryId = itemCategory?.Id ?? 0;
            itemDetailsDto.SelectedCategoryDetail = itemCategory;
            StateHasChanged();
        }

        /// <summary>
        /// Case-insensitive substring filter on category names, or every category sorted by name
        /// when the text is blank.
        /// </summary>
        private async Task<IEnumerable<ItemCategory>> ItemCategorySearch(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return itemCategory.Where(x => x.CategoryName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return itemCategory.OrderBy(x => x.CategoryName).ToList();
        }

        /// <summary>
        /// Category counterpart of ClearTaxChanged.
        /// </summary>
        private async Task ClearItemCategoryChanged()
        {
            itemDetailsDto.CategoryId = 0;
            itemDetailsDto.SelectedCategoryDetail = new ItemCategory { Id = 0, CategoryName = "-SELECT-" };
            StateHasChanged();
        }


        /// <summary>
        /// Closes the dialog with a canceled result. Edits already typed stay on the DTO instance.
        /// </summary>
        void Cancel() => MudDialog.Cancel();
        /// <summary>
        /// Only reached after validation passes. The success flag and rerender happen before Close
        /// hands the edited DTO back to whoever opened the dialog.
        /// </summary>
        void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(itemDetailsDto));
        }

        /// <summary>
        /// Loads the three lists one after another, then restores the selections for an existing
        /// item. An id of 0 leaves the passed-in selection alone. An id missing from the fetched
        /// list makes FirstOrDefault return null, so that autocomplete starts empty.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            taxs = await httpClient.GetListItems<Taxs>("api/Taxs/GetListAsync");
            units = await httpClient.GetListItems<Units>("api/Units/GetListAsync");
            itemCategory = await httpClient.GetListItems<ItemCategory>("api/ItemCategory/GetListAsync");
            if (itemDetailsDto.TaxId > 0)
            {
                itemDetailsDto.SelectedTaxDetail = taxs.FirstOrDefault(x => x.Id == itemDetailsDto.TaxId);
            }
            if (itemDetailsDto.UnitId > 0)
            {
                itemDetailsDto.SelectedUnitDetail = units.FirstOrDefault(x => x.Id == itemDetailsDto.UnitId);
            }
            if (itemDetailsDto.CategoryId > 0)
            {
                itemDetailsDto.SelectedCategoryDetail = itemCategory.FirstOrDefault(x => x.Id == itemDetailsDto.CategoryId);
            }
        }
    }
}
