/*
 * A MudBlazor page for entering a new item master record: a card whose form edits one MaterialDto,
 * which it validates and then posts to the server. On start, OnInitializedAsync loads the tax list
 * once. The Tax autocomplete then searches that cached list, and its handlers keep
 * SelectedTaxDetail and model.TaxId in step. BuildRenderTree decides which fields appear from the
 * settings flags and from the model's own values (TypeOfMaterial, IsColumnBox, IsFixedDays), so
 * editing one field can show or hide others on the next render. The two nested FluentValidation
 * validators serve as per-field validation functions for the outer form and the per-row forms.
 * Submit runs only after a render has captured the form reference, and on success posts the model
 * and reloads the items index.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Masters.Items
{
    public partial class Create : ComponentBase
    {
        /// <summary>
        /// Settings flags that switch optional fields on or off during rendering. Each flag is
        /// tested with == true, so any other value hides that field. The default instance is used
        /// until a parent supplies one.
        /// </summary>
        [Parameter] public SettingsViewModel? settingsViewModel { get; set; } = new SettingsViewModel();
        #region Essentials
        /// <summary>
        /// Per-field validator for the whole MaterialDto. The outer MudForm calls its ValidateValue
        /// with a property name; see that member for how the result is built.
        /// </summary>
        private ColumnBoxFluentValidator orderValidator = new();
        /// <summary>
        /// Per-field validator for a single column-box detail row. Each row's Description form and
        /// Qty field use it.
        /// </summary>
        private ColumnBoxModelFluentValidator orderDetailsValidator = new();

        /// <summary>
        /// The record being edited. Every input writes straight into this instance through its
        /// ValueChanged callback, and Submit posts this same object.
        /// </summary>
        [Parameter]
        public MaterialDto model { get; set; } = new MaterialDto();
        /// <summary>
        /// Set by the component reference capture when the outer MudForm renders. It is null until
        /// then, and Submit depends on it.
        /// </summary>
        MudForm form;

        /// <summary>
        /// Drawer state written only by OpenDrawer. Nothing in BuildRenderTree reads these four
        /// fields.
        /// </summary>
        bool open = false;
        Anchor anchor;
        string width;
        string height;

        /// <summary>
        /// Builds the whole card on every render. Its conditional branches read model and
        /// settingsViewModel, so a bound value change that re-renders can add or remove fields; for
        /// example, picking "Feet" swaps the Column Box switch for the Feet input. The integer
        /// passed with each frame is Blazor's sequence number and must stay fixed per position for
        /// diffing.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            #pragma warning disable CS8689
            __builder.OpenComponent<MudCard>(0);
            __builder.AddAttribute(1, "Elevation", 0);
            // Tailwind-style utility classes fix the card's width between 25rem and 50rem and set
            // its horizontal margin.
            __builder.AddAttribute(2, "Class", "w-[50rem] min-w-[25rem] mx-[max(20vw,2)]");
            __builder.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder4 =>
            {
                __builder4.OpenComponent<MudForm>(4);
                // The form validates against model and asks orderValidator.ValidateValue for each
                // field that has a For expression. A ValidationDelay of 0 means each change is
                // checked at once, with no debounce.
                __builder4.AddAttribute(5, "Model", (System.Object)model);
                __builder4.AddAttribute(6, "Validation", (System.Object)orderValidator.ValidateValue);
                __builder4.AddAttribute(7, "ValidationDelay", 0);
                __builder4.AddAttribute(8, "Style", "font-size:10px;");
                __builder4.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder5 =>
                {
                    __builder5.OpenComponent<MudCardHeader>(10);
                    __builder5.AddAttribute(11, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder6 =>
                    {
                        __builder6.OpenComponent<MudText>(12);
                        __builder6.AddAttribute(13, "Typo", (System.Object)MudBlazor.Typo.h5);
                        __builder6.AddAttribute(14, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder7 =>
                        {
                            __builder7.AddMarkupContent(15, "\r\n                Create Items\r\n            ");
                        }
                        ));
                        __builder6.CloseComponent();
                    }
                    ));
                    __builder5.CloseComponent();
                    __builder5.AddMarkupContent(16, "\r\n        ");
                    __builder5.OpenComponent<MudCardContent>(17);
                    __builder5.AddAttribute(18, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder6 =>
                    {
                        __builder6.OpenComponent<MudStack>(19);
                        __builder6.AddAttribute(20, "Spacing", 0);
                        __builder6.AddAttribute(21, "Class", "flex gap-1 flex-col mb-4");
                        __builder6.AddAttribute(22, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder7 =>
                        {
                            __builder7.OpenComponent<MudHidden>(23);
                            __builder7.CloseComponent();
                            __builder7.AddMarkupContent(27, "\r\n                ");
                            __builder7.OpenComponent<MudSwitch<bool>>(28);
                            __builder7.AddAttribute(29, "Label", "All Branch");
                            __builder7.AddAttribute(30, "Color", (System.Object)MudBlazor.Color.Success);
                            __builder7.AddAttribute(31, "UncheckedColor", (System.Object)MudBlazor.Color.Error);
                            // Two-way binding: Value reads the model and ValueChanged writes the
                            // new value back. The same pattern repeats for every input below.
                            __builder7.AddAttribute(32, "Value", (System.Boolean)model.IsAllBranch);
                            __builder7.AddAttribute(33, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.IsAllBranch = __value, model.IsAllBranch)));
                            __builder7.CloseComponent();
                            __builder7.AddMarkupContent(34, "\r\n\r\n                ");
                            __builder7.OpenComponent<MudTextField<string>>(35);
                            __builder7.AddAttribute(36, "Label", " Material Name");
                            // The For expression names the property, so MudForm passes
                            // "MaterialName" to the validator. Only fields with For (or a direct
                            // validation function) take part in form.Validate.
                            __builder7.AddAttribute(37, "For", (System.Linq.Expressions.Expression<System.Func<System.String>>)(() => model.MaterialName));
                            __builder7.AddAttribute(38, "Variant", (System.Object)MudBlazor.Variant.Outlined);
                            __builder7.AddAttribute(39, "Adornment", (System.Object)MudBlazor.Adornment.End);
                            // Immediate pushes the value to the model on every keystroke, not on
                            // blur, so validation and dependent fields update while typing.
                            __builder7.AddAttribute(40, "Immediate", (System.Boolean)true);
                            __builder7.AddAttribute(41, "Placeholder", "Column Box / Side Sheet");
                            __builder7.AddAttribute(42, "Margin", (System.Object)MudBlazor.Margin.Dense);
                            __builder7.AddAttribute(43, "Class", "m-0 p-0");
                            __builder7.AddAttribute(44, "Value", (System.String)model.MaterialName);
                            __builder7.AddAttribute(45, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.MaterialName = __value, model.MaterialName)));
                            __builder7.CloseComponent();
                            // The Group Name field is rendered only when the settings flag is
                            // true; otherwise GroupMaterial keeps whatever value it already had.
                            if (settingsViewModel.MaterialMasterGroupName == true)
                            {
                                __Blazor.NORDADEX.Client.Pages.Masters.Items.Create.TypeInference.CreateMudTextField_0(__builder7, 46, 47, "Group Name", 48, () => model.GroupMaterial, 49, MudBlazor.Variant.Outlined, 50, MudBlazor.Margin.Dense, 51, MudBlazor.Adornment.End, 52, true, 53, "m-0 p-0", 54, model.GroupMaterial, 55, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.GroupMaterial = __value, model.GroupMaterial)));
                            }
                            // The type dropdown offers exactly two string values. Other branches
                            // compare against these literal strings, so renaming an option would
                            // break them.
                            if (settingsViewModel.MaterialMasterShowTypeOfMaterialDropDown == true)
                            {
                                __builder7.OpenComponent<MudSelect<string>>(56);
                                __builder7.AddAttribute(57, "Label", "Type Of Material");
                                __builder7.AddAttribute(58, "Class", "m-0 p-0");
                                __builder7.AddAttribute(59, "MultiSelection", (System.Boolean)false);
                                __builder7.AddAttribute(60, "Variant", (System.Object)MudBlazor.Variant.Outlined);
                                __builder7.AddAttribute(61, "Margin", (System.Object)MudBlazor.Margin.Dense);
                                __builder7.AddAttribute(62, "Adornment", (System.Object)MudBlazor.Adornment.End);
                                __builder7.AddAttribute(63, "Immediate", (System.Boolean)true);
                                __builder7.AddAttribute(64, "Value", (System.String)model.TypeOfMaterial);
                                __builder7.AddAttribute(65, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.TypeOfMaterial = __value, model.TypeOfMaterial)));
                                __builder7.AddAttribute(66, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder8 =>
                                {
                                    // The option value "Pieces" (and "Feet" below) is what gets
                                    // stored in model.TypeOfMaterial.
                                    __Blazor.NORDADEX.Client.Pages.Masters.Items.Create.TypeInference.CreateMudSelectItem_1(__builder8, 67, 68, "Pieces", 69, (Microsoft.AspNetCore.Components.RenderFragment)(__builder9 =>
                                    {
                                        __builder9.AddContent(70, "Pieces");
                                    }
                                    ));
                                    __builder8.AddMarkupContent(71, "\r\n                        ");
                                    __Blazor.NORDADEX.Client.Pages.Masters.Items.Create.TypeInference.CreateMudSelectItem_2(__builder8, 72, 73, "Feet", 74, (Microsoft.AspNetCore.Components.RenderFragment)(__builder9 =>
                                    {
                                        __builder9.AddContent(75, "Feet");
                                    }
                                    ));
                                }
                                ));
                                __builder7.CloseComponent();
                            }
                            // Both conditions are required: the settings flag and the "Feet" type.
                            // With the flag off, the Feet input never appears, even when "Feet" is
                            // chosen.
                            if (settingsViewModel.MaterialMasterFeetInputBoxVisible == true && model.TypeOfMaterial == "Feet")
                            {
                                __builder7.OpenComponent<MudNumericField<decimal>>(76);
                                __builder7.AddAttribute(77, "Class", "m-0 p-0");
                                __builder7.AddAttribute(78, "Label", "Feet");
                                __builder7.AddAttribute(79, "Variant", (System.Object)MudBlazor.Variant.Outlined);
                                __builder7.AddAttribute(80, "Margin", (System.Object)MudBlazor.Margin.Dense);
                                __builder7.AddAttribute(81, "Adornment", (System.Object)MudBlazor.Adornment.End);
                                __builder7.AddAttribute(82, "AdornmentIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20.5,10L21,8h-4l1-4h-2l-1,4h-4l1-4h-2L9,8H5l-0.5,2h4l-1,4h-4L3,16h4l-1,4h2l1-4h4l-1,4h2l1-4h4l0.5-2h-4l1-4H20.5z M13.5,14h-4l1-4h4L13.5,14z\"/></g>");
                                __builder7.AddAttribute(83, "For", (System.Linq.Expressions.Expression<System.Func<System.Decimal>>)(() => model.Feet));
                                __builder7.AddAttribute(84, "Immediate", (System.Boolean)true);
                                __builder7.AddAttribute(85, "Value", (System.Decimal)model.Feet);
                                __builder7.AddAttribute(86, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Decimal>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.Feet = __value, model.Feet)));
                                __builder7.CloseComponent();
                            }
                            // The Column Box switch exists only for "Pieces". Changing the type
                            // away from "Pieces" hides it but leaves model.IsColumnBox as it was.
                            if (model.TypeOfMaterial == "Pieces")
                            {
                                __builder7.OpenComponent<MudSwitch<bool>>(87);
                                __builder7.AddAttribute(88, "Class", "m-0 p-0");
                                __builder7.AddAttribute(89, "Label", "Column Box");
                                __builder7.AddAttribute(90, "Color", (System.Object)MudBlazor.Color.Success);
                                __builder7.AddAttribute(91, "UncheckedColor", (System.Object)MudBlazor.Color.Error);
                                __builder7.AddAttribute(92, "Value", (System.Boolean)model.IsColumnBox);
                                __builder7.AddAttribute(93, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.IsColumnBox = __value, model.IsColumnBox)));
                                __builder7.CloseComponent();
                            }
                            // The detail table needs IsColumnBox true and type "Pieces". Both are
                            // read on each render, so turning either off hides the rows without
                            // clearing model.OrderDetails.
                            if (model.IsColumnBox == true && model.TypeOfMaterial == "Pieces")
                            {
                                __builder7.OpenComponent<MudCardContent>(94);
                                __builder7.AddAttribute(95, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder8 =>
                                {
                                    // Rows come from model.OrderDetails, which this component
                                    // never adds to or removes from. Only rows already in the list
                                    // are shown and edited in place.
                                    __Blazor.NORDADEX.Client.Pages.Masters.Items.Create.TypeInference.CreateMudTable_3(__builder8, 96, 97, "flex flex-col mb-4", 98, model.OrderDetails, 99, true, 100, MudBlazor.Breakpoint.None, 101, true, 102, 0, 103, (Microsoft.AspNetCore.Components.RenderFragment)(__builder9 =>
                                    {
                                        __builder9.OpenComponent<MudTh>(104);
                                        __builder9.AddAttribute(105, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder10 =>
                                        {
                                            __builder10.AddContent(106, "Description");
                                        }
                                        ));
                                        __builder9.CloseComponent();
                                        __builder9.AddMarkupContent(107, "\r\n                                ");
                                        __builder9.OpenComponent<MudTh>(108);
                                        __builder9.AddAttribute(109, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder10 =>
                                        {
                                            __builder10.AddContent(110, "Qty");
                                        }
                                        ));
                                        __builder9.CloseComponent();
                                    }
                                    ), 111, (Microsoft.AspNetCore.Components.RenderFragment<NORDADEX.Shared.DTO.ColumnBoxDetailsModel>)((context) => (__builder9) =>
                                    {
                                        // Row template: context is the ColumnBoxDetailsModel for
                                        // the row, and edits write directly into that list
                                        // element.
                                        __builder9.OpenComponent<MudTd>(112);
                                        __builder9.AddAttribute(113, "DataLabel", "Description");
                                        __builder9.AddAttribute(114, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder10 =>
                                        {
                                            // Each row has its own MudForm with the row as Model
                                            // and the detail validator, so Description errors are
                                            // computed against that row alone.
                                            __builder10.OpenComponent<MudForm>(115);
                                            __builder10.AddAttribute(116, "Model", (System.Object)context);
                                            __builder10.AddAttribute(117, "Validation", (System.Object)orderDetailsValidator.ValidateValue);
                                            __builder10.AddAttribute(118, "Class", "flex flex-col mb-2");
                                            __builder10.AddAttribute(119, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder11 =>
                                            {
                                                __Blazor.NORDADEX.Client.Pages.Masters.Items.Create.TypeInference.CreateMudTextField_4(__builder11, 120, 121, MudBlazor.Variant.Outlined, 122, MudBlazor.Margin.Dense, 123, () => context.Description, 124, context.Description, 125, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => context.Description = __value, context.Description)));
                                            }
                                            ));
                                            __builder10.CloseComponent();
                                        }
                                        ));
                                        __builder9.CloseComponent();
                                        __builder9.AddMarkupContent(126, "\r\n                                ");
                                        __builder9.OpenComponent<MudTd>(127);
                                        __builder9.AddAttribute(128, "DataLabel", "Qty");
                                        __builder9.AddAttribute(129, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder10 =>
                                        {
                                            // The Qty form sets no Validation of its own. Instead,
                                            // the detail validator's function is passed straight
                                            // to the numeric field below.
                                            __builder10.OpenComponent<MudForm>(130);
                                            __builder10.AddAttribute(131, "Model", (System.Object)context);
                                            __builder10.AddAttribute(132, "Class", "flex flex-col mb-1");
                                            __builder10.AddAttribute(133, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder11 =>
                                            {
                                                // Qty is checked by the detail rules: non-zero,
                                                // greater than 0 and less than 999. So 0 and 999 are
                                                // rejected, while 998 passes.
                                                __Blazor.NORDADEX.Client.Pages.Masters.Items.Create.TypeInference.CreateMudNumericField_5(__builder11, 134, 135, MudBlazor.Variant.Outlined, 136, MudBlazor.Margin.Dense, 137, orderDetailsValidator.ValidateValue, 138, () => context.Qty, 139, context.Qty, 140, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Decimal>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => context.Qty = __value, context.Qty)));
                                            }
                                            ));
                                            __builder10.CloseComponent();
                                        }
                                        ));
                                        __builder9.CloseComponent();
                                    }
                                    ));
                                }
                                ));
                                __builder7.CloseComponent();
                            }
                            // HSN code and Tax appear only when TaxEligible is true. Otherwise
                            // model.TaxId is never set here and stays at its initial value.
                            if (settingsViewModel.TaxEligible == true)
                            {
                                __builder7.OpenComponent<MudTextField<string>>(141);
                                __builder7.AddAttribute(142, "Label", "HSN/SAC Code");
                                __builder7.AddAttribute(143, "For", (System.Linq.Expressions.Expression<System.Func<System.String>>)(() => model.HSNCode));
                                __builder7.AddAttribute(144, "Variant", (System.Object)MudBlazor.Variant.Outlined);
                                __builder7.AddAttribute(145, "Adornment", (System.Object)MudBlazor.Adornment.End);
                                __builder7.AddAttribute(146, "Immediate", (System.Boolean)true);
                                __builder7.AddAttribute(147, "Placeholder", "Hsn/sac code 997313");
                                __builder7.AddAttribute(148, "Margin", (System.Object)MudBlazor.Margin.Dense);
                                __builder7.AddAttribute(149, "Class", "m-0 p-0");
                                // Required makes MudBlazor flag the field when it is empty during
                                // form validation, independently of the FluentValidation rules.
                                __builder7.AddAttribute(150, "Required", (System.Boolean)true);
                                __builder7.AddAttribute(151, "Value", (System.String)model.HSNCode);
                                __builder7.AddAttribute(152, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.HSNCode = __value, model.HSNCode)));
                                __builder7.CloseComponent();
                                // Tax picker over the cached taxs list. The selected object lives
                                // in SelectedTaxDetail, and only its Id is copied to the model.
                                __builder7.OpenComponent<MudAutocomplete<Taxs>>(153);
                                // A null MaxItems puts no cap on how many matching taxes the
                                // dropdown lists.
                                __builder7.AddAttribute(154, "MaxItems", (System.Object)(int?)null);
                                __builder7.AddAttribute(155, "Variant", (System.Object)MudBlazor.Variant.Outlined);
                                __builder7.AddAttribute(156, "Adornment", (System.Object)MudBlazor.Adornment.End);
                                __builder7.AddAttribute(157, "AnchorOrigin", (System.Object)MudBlazor.Origin.BottomCenter);
                                __builder7.AddAttribute(158, "Margin", (System.Object)MudBlazor.Margin.Dense);
                                __builder7.AddAttribute(159, "Label", "Tax");
                                // Value comes from SelectedTaxDetail and not from model.TaxId, so
                                // the text shown depends on the handlers keeping the two in step.
                                __builder7.AddAttribute(160, "Value", (NORDADEX.Shared.Models.Taxs)SelectedTaxDetail);
                                // The selection goes through TaxHasChanged instead of a direct
                                // assignment, so TaxId is updated at the same time.
                                __builder7.AddAttribute(161, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<NORDADEX.Shared.Models.Taxs>(this, TaxHasChanged));
                                // TaxSearch filters and sorts the list for each typed query.
                                __builder7.AddAttribute(162, "SearchFunc", (System.Func<System.String, System.Threading.CancellationToken, System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<NORDADEX.Shared.Models.Taxs>>>)TaxSearch);
                                // Display text: a null item shows nothing, and a tax with a null
                                // name shows an empty string. The placeholder created by
                                // ClearTaxHasChanged shows "-SELECT-".
                                __builder7.AddAttribute(163, "ToStringFunc", (System.Func<NORDADEX.Shared.Models.Taxs, System.String>)(e => e == null ? null : e.TaxName ?? ""));
                                __builder7.AddAttribute(164, "Placeholder", "Select Tax");
                                __builder7.AddAttribute(165, "Strict", (System.Boolean)false);
                                __builder7.AddAttribute(166, "Clearable", (System.Boolean)true);
                                // The clear button runs ClearTaxHasChanged, which resets both the
                                // model id and the shown selection.
                                __builder7.AddAttribute(167, "OnClearButtonClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ClearTaxHasChanged));
                                __builder7.AddAttribute(168, "Required", (System.Boolean)true);
                                __builder7.CloseComponent();
                            }
                            // Min 1 keeps the spinner from going below one day.
                            __builder7.OpenComponent<MudNumericField<int>>(169);
                            __builder7.AddAttribute(170, "Class", "m-0 p-0");
                            __builder7.AddAttribute(171, "Label", "Fixed Days");
                            __builder7.AddAttribute(172, "AdornmentIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20.5,10L21,8h-4l1-4h-2l-1,4h-4l1-4h-2L9,8H5l-0.5,2h4l-1,4h-4L3,16h4l-1,4h2l1-4h4l-1,4h2l1-4h4l0.5-2h-4l1-4H20.5z M13.5,14h-4l1-4h4L13.5,14z\"/></g>");
                            __builder7.AddAttribute(173, "Min", 1);
                            __builder7.AddAttribute(174, "For", (System.Linq.Expressions.Expression<System.Func<System.Int32>>)(() => model.FixedDays));
                            __builder7.AddAttribute(175, "Variant", (System.Object)MudBlazor.Variant.Outlined);
                            __builder7.AddAttribute(176, "Margin", (System.Object)MudBlazor.Margin.Dense);
                            __builder7.AddAttribute(177, "Adornment", (System.Object)MudBlazor.Adornment.End);
                            __builder7.AddAttribute(178, "Immediate", (System.Boolean)true);
                            __builder7.AddAttribute(179, "Value", (System.Int32)model.FixedDays);
                            __builder7.AddAttribute(180, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.FixedDays = __value, model.FixedDays)));
                            __builder7.CloseComponent();
                            __builder7.AddMarkupContent(181, "\r\n\r\n\r\n                ");
                            __builder7.OpenComponent<MudSwitch<bool>>(182);
                            __builder7.AddAttribute(183, "Class", "m-0 p-0");
                            __builder7.AddAttribute(184, "Label", "Is Fixed Days");
                            __builder7.AddAttribute(185, "Color", (System.Object)MudBlazor.Color.Success);
                            __builder7.AddAttribute(186, "UncheckedColor", (System.Object)MudBlazor.Color.Error);
                            __builder7.AddAttribute(187, "Value", (System.Boolean)model.IsFixedDays);
                            __builder7.AddAttribute(188, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.IsFixedDays = __value, model.IsFixedDays)));
                            __builder7.CloseComponent();
                            // Fixed Rate is shown only while the Is Fixed Days switch is on.
                            // Turning the switch off hides it but keeps the FixedRate value.
                            if (model.IsFixedDays)
                            {
                                __builder7.OpenComponent<MudNumericField<decimal>>(189);
                                __builder7.AddAttribute(190, "Class", "m-0 p-0");
                                __builder7.AddAttribute(191, "Label", "Fixed Rate");
                                __builder7.AddAttribute(192, "AdornmentIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20.5,10L21,8h-4l1-4h-2l-1,4h-4l1-4h-2L9,8H5l-0.5,2h4l-1,4h-4L3,16h4l-1,4h2l1-4h4l-1,4h2l1-4h4l0.5-2h-4l1-4H20.5z M13.5,14h-4l1-4h4L13.5,14z\"/></g>");
                                __builder7.AddAttribute(193, "For", (System.Linq.Expressions.Expression<System.Func<System.Decimal>>)(() => model.FixedRate));
                                __builder7.AddAttribute(194, "Variant", (System.Object)MudBlazor.Variant.Outlined);
                                __builder7.AddAttribute(195, "Margin", (System.Object)MudBlazor.Margin.Dense);
                                __builder7.AddAttribute(196, "Adornment", (System.Object)MudBlazor.Adornment.End);
                                __builder7.AddAttribute(197, "Immediate", (System.Boolean)true);
                                __builder7.AddAttribute(198, "Value", (System.Decimal)model.FixedRate);
                                __builder7.AddAttribute(199, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Decimal>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.FixedRate = __value, model.FixedRate)));
                                __builder7.CloseComponent();
                            }
                            // The start time, next-day switch and end time appear together under
                            // one flag. Both times are nullable TimeSpans and stay null until
                            // picked.
                            if (settingsViewModel.MaterialMasterShowTimeFix == true)
                            {
                                __builder7.OpenComponent<MudTimePicker>(200);
                                __builder7.AddAttribute(201, "Label", "Start");
                                __builder7.AddAttribute(202, "Variant", (System.Object)MudBlazor.Variant.Outlined);
                                __builder7.AddAttribute(203, "Margin", (System.Object)MudBlazor.Margin.Dense);
                                __builder7.AddAttribute(204, "Class", "m-0 p-0");
                                __builder7.AddAttribute(205, "Adornment", (System.Object)MudBlazor.Adornment.End);
                                __builder7.AddAttribute(206, "Editable", (System.Boolean)true);
                                __builder7.AddAttribute(207, "AmPm", (System.Boolean)true);
                                __builder7.AddAttribute(208, "Time", (System.Nullable<System.TimeSpan>)model.OutwardStart);
                                __builder7.AddAttribute(209, "TimeChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.TimeSpan>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.OutwardStart = __value, model.OutwardStart)));
                                __builder7.CloseComponent();
                                __builder7.AddMarkupContent(210, "\r\n                    ");
                                // InwardNextDay is a plain flag here, and no code on this page
                                // compares the start and end times.
                                __builder7.OpenComponent<MudSwitch<bool>>(211);
                                __builder7.AddAttribute(212, "Class", "m-0 p-0");
                                __builder7.AddAttribute(213, "Label", "Next Day");
                                __builder7.AddAttribute(214, "Color", (System.Object)MudBlazor.Color.Success);
                                __builder7.AddAttribute(215, "UncheckedColor", (System.Object)MudBlazor.Color.Error);
                                __builder7.AddAttribute(216, "Value", (System.Boolean)model.InwardNextDay);
                                __builder7.AddAttribute(217, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.InwardNextDay = __value, model.InwardNextDay)));
                                __builder7.CloseComponent();
                                __builder7.OpenComponent<MudTimePicker>(218);
                                __builder7.AddAttribute(219, "Variant", (System.Object)MudBlazor.Variant.Outlined);
                                __builder7.AddAttribute(220, "Class", "m-0 p-0");
                                __builder7.AddAttribute(221, "Editable", (System.Boolean)true);
                                __builder7.AddAttribute(222, "Adornment", (System.Object)MudBlazor.Adornment.End);
                                __builder7.AddAttribute(223, "Margin", (System.Object)MudBlazor.Margin.Dense);
                                __builder7.AddAttribute(224, "Label", "End");
                                __builder7.AddAttribute(225, "AmPm", (System.Boolean)true);
                                __builder7.AddAttribute(226, "Time", (System.Nullable<System.TimeSpan>)model.InwardEnd);
                                __builder7.AddAttribute(227, "TimeChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.TimeSpan>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.InwardEnd = __value, model.InwardEnd)));
                                __builder7.CloseComponent();
                            }
                            // EstimateValue, LoadingCharges and UnLoadingCharges are nullable
                            // decimals, so an empty field stores null, not 0.
                            if (settingsViewModel.MaterialMasterEstimateValueInputBox == true)
                            {
                                __Blazor.NORDADEX.Client.Pages.Masters.Items.Create.TypeInference.CreateMudNumericField_6(__builder7, 228, 229, "Estimate Value", 230, MudBlazor.Variant.Outlined, 231, "m-0 p-0", 232, MudBlazor.Adornment.End, 233, MudBlazor.Margin.Dense, 234, "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20.5,10L21,8h-4l1-4h-2l-1,4h-4l1-4h-2L9,8H5l-0.5,2h4l-1,4h-4L3,16h4l-1,4h2l1-4h4l-1,4h2l1-4h4l0.5-2h-4l1-4H20.5z M13.5,14h-4l1-4h4L13.5,14z\"/></g>", 235, () => model.EstimateValue, 236, true, 237, model.EstimateValue, 238, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.Decimal>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.EstimateValue = __value, model.EstimateValue)));
                            }
                            __builder7.OpenComponent<MudNumericField<decimal>>(239);
                            __builder7.AddAttribute(240, "Variant", (System.Object)MudBlazor.Variant.Outlined);
                            __builder7.AddAttribute(241, "Margin", (System.Object)MudBlazor.Margin.Dense);
                            __builder7.AddAttribute(242, "Class", "m-0 p-0");
                            __builder7.AddAttribute(243, "Adornment", (System.Object)MudBlazor.Adornment.End);
                            // The label depends only on the type: "Pieces" gives "Per Day Rate",
                            // and anything else, including no selection, gives "Per Feet Rate".
                            __builder7.AddAttribute(244, "Label", model.TypeOfMaterial == "Pieces" ? "Per Day Rate" : "Per Feet Rate");
                            __builder7.AddAttribute(245, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 8h2v8H5zm7 0H9c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4zm7-6h-3c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4z\"/><path d=\"M4 6h16v12H4z\" fill=\"none\"/><path d=\"M2 4v16h20V4H2zm2 14V6h16v12H4z\"/>");
                            __builder7.AddAttribute(246, "For", (System.Linq.Expressions.Expression<System.Func<System.Decimal>>)(() => model.Rate));
                            __builder7.AddAttribute(247, "Immediate", (System.Boolean)true);
                            __builder7.AddAttribute(248, "Value", (System.Decimal)model.Rate);
                            __builder7.AddAttribute(249, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Decimal>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.Rate = __value, model.Rate)));
                            __builder7.CloseComponent();
                            if (settingsViewModel.MaterialMasterLoadingChargesInputBox == true)
                            {
                                __Blazor.NORDADEX.Client.Pages.Masters.Items.Create.TypeInference.CreateMudNumericField_7(__builder7, 250, 251, "Loading Charges", 252, MudBlazor.Variant.Outlined, 253, "m-0 p-0", 254, MudBlazor.Adornment.End, 255, MudBlazor.Margin.Dense, 256, "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20.5,10L21,8h-4l1-4h-2l-1,4h-4l1-4h-2L9,8H5l-0.5,2h4l-1,4h-4L3,16h4l-1,4h2l1-4h4l-1,4h2l1-4h4l0.5-2h-4l1-4H20.5z M13.5,14h-4l1-4h4L13.5,14z\"/></g>", 257, () => model.LoadingCharges, 258, true, 259, model.LoadingCharges, 260, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.Decimal>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.LoadingCharges = __value, model.LoadingCharges)));
                            }
                            if (settingsViewModel.MaterialMasterUnLoadingChargesInputBox == true)
                            {
                                __Blazor.NORDADEX.Client.Pages.Masters.Items.Create.TypeInference.CreateMudNumericField_8(__builder7, 261, 262, "UnLoading Charges", 263, MudBlazor.Variant.Outlined, 264, "m-0 p-0", 265, MudBlazor.Adornment.End, 266, MudBlazor.Margin.Dense, 267, "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20.5,10L21,8h-4l1-4h-2l-1,4h-4l1-4h-2L9,8H5l-0.5,2h4l-1,4h-4L3,16h4l-1,4h2l1-4h4l-1,4h2l1-4h4l0.5-2h-4l1-4H20.5z M13.5,14h-4l1-4h4L13.5,14z\"/></g>", 268, () => model.UnLoadingCharges, 269, true, 270, model.UnLoadingCharges, 271, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.Decimal>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.UnLoadingCharges = __value, model.UnLoadingCharges)));
                            }
                            // Per Piece Weight and Per Piece Rate are always rendered and bind to
                            // non-nullable decimals.
                            __Blazor.NORDADEX.Client.Pages.Masters.Items.Create.TypeInference.CreateMudNumericField_9(__builder7, 272, 273, "Per Piece Weight", 274, MudBlazor.Variant.Outlined, 275, "m-0 p-0", 276, MudBlazor.Adornment.End, 277, MudBlazor.Margin.Dense, 278, "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20.5,10L21,8h-4l1-4h-2l-1,4h-4l1-4h-2L9,8H5l-0.5,2h4l-1,4h-4L3,16h4l-1,4h2l1-4h4l-1,4h2l1-4h4l0.5-2h-4l1-4H20.5z M13.5,14h-4l1-4h4L13.5,14z\"/></g>", 279, () => model.PerPieceWeight, 280, true, 281, model.PerPieceWeight, 282, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Decimal>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.PerPieceWeight = __value, model.PerPieceWeight)));
                            __builder7.AddMarkupContent(283, "\r\n                ");
                            __Blazor.NORDADEX.Client.Pages.Masters.Items.Create.TypeInference.CreateMudNumericField_10(__builder7, 284, 285, "Per Piece Rate", 286, MudBlazor.Variant.Outlined, 287, "m-0 p-0", 288, MudBlazor.Adornment.End, 289, MudBlazor.Margin.Dense, 290, "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20.5,10L21,8h-4l1-4h-2l-1,4h-4l1-4h-2L9,8H5l-0.5,2h4l-1,4h-4L3,16h4l-1,4h2l1-4h4l-1,4h2l1-4h4l0.5-2h-4l1-4H20.5z M13.5,14h-4l1-4h4L13.5,14z\"/></g>", 291, () => model.PerPieceRate, 292, true, 293, model.PerPieceRate, 294, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Decimal>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.PerPieceRate = __value, model.PerPieceRate)));
                            __builder7.AddMarkupContent(295, "\r\n                ");
                            // The Active switch writes model.IsActive, which is posted as part of
                            // the model on Save.
                            __builder7.OpenComponent<MudSwitch<bool>>(296);
                            __builder7.AddAttribute(297, "Class", "m-0 p-0");
                            __builder7.AddAttribute(298, "Label", "Active");
                            __builder7.AddAttribute(299, "Color", (System.Object)MudBlazor.Color.Success);
                            __builder7.AddAttribute(300, "UncheckedColor", (System.Object)MudBlazor.Color.Error);
                            __builder7.AddAttribute(301, "Value", (System.Boolean)model.IsActive);
                            __builder7.AddAttribute(302, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.IsActive = __value, model.IsActive)));
                            __builder7.CloseComponent();
                        }
                        ));
                        __builder6.CloseComponent();
                    }
                    ));
                    __builder5.CloseComponent();
                    __builder5.AddMarkupContent(303, "\r\n        ");
                    // The Save button in the card actions is the only trigger for Submit on this
                    // page.
                    __builder5.OpenComponent<MudCardActions>(304);
                    __builder5.AddAttribute(305, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder6 =>
                    {
                        __builder6.OpenComponent<NORDADEX.Client.Components.MudFixedButtonBottom>(306);
                        __builder6.AddAttribute(307, "Color", (System.Object)MudBlazor.Color.Success);
                        __builder6.AddAttribute(308, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, Submit));
                        __builder6.AddAttribute(309, "Text", "Save");
                        __builder6.CloseComponent();
                    }
                    ));
                    __builder5.CloseComponent();
                }
                ));
                // Captures the rendered MudForm instance into form, which is what makes form
                // usable in Submit after the first render.
                __builder4.AddComponentReferenceCapture(310, (__value) => {
                    form = (MudForm)__value;
                }
                );
                __builder4.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            #pragma warning restore CS8689
        }
        /// <summary>
        /// Shows the confirmation toast after a successful post.
        /// </summary>
        [Inject] ISnackbar Snackbar { get; set; }
        /// <summary>
        /// Validates every registered field through the per-field validators, then posts only when
        /// the form reports valid. If it is invalid, nothing is sent and the field errors stay on
        /// screen.
        /// </summary>
        private async Task Submit()
        {
            // Validate must be awaited before reading IsValid, because the validator functions are
            // asynchronous.
            await form.Validate();

            if (form.IsValid)
            {
                // Sends the whole model, including OrderDetails and TaxId, to the add endpoint.
                await httpContext.PostItem(model, "api/MaterialMasters/AddAsync");      
                // The true argument forces a full page load of the index instead of client-side
                // navigation.
                NavigationHelper.NavigateTo("/masters/items/index",true);
                Snackbar.Add("Submited!", MudBlazor.Severity.Info);
                StateHasChanged();
            }
        }
       
        #endregion
        #region Drawer
        /// <summary>
        /// Records the drawer as open and chooses its size from the anchor side. For example,
        /// Anchor.End gives 400px wide by 100% high, and Anchor.Top gives 100% wide by 350px high.
        /// </summary>
        private void OpenDrawer(Anchor anchor)
        {
            open = true;
            this.anchor = anchor;
            // An anchor not listed in the cases leaves width and height at their previous values,
            // or null on first use.
            switch (anchor)
            {
                case Anchor.Start:
                    width = "300px";
                    height = "100%";
                    break;
                case Anchor.End:
                    width = "400px";
                    height = "100%";
                    break;
                case Anchor.Bottom:
                    width = "100%";
                    height = "200px";
                    break;
                case Anchor.Top:
                    width = "100%";
                    height = "350px";
                    break;
            }
        }


        #endregion
        #region Taxs
        /// <summary>
        /// Shared HTTP wrapper used both to load taxes and to post the item.
        /// </summary>
        [Inject] HttpClientBase httpContext { get; set; }
        [Inject] NavigationManager NavigationHelper { get; set; } = default!;
        /// <summary>
        /// Tax cache filled once at initialisation. It starts empty, so searches before the load
        /// completes return no results.
        /// </summary>
        List<Taxs> taxs = new List<Taxs>();
        /// <summary>
        /// Loads all taxes once per component instance. TaxSearch never calls the server again, so
        /// taxes added later appear only after the page reloads.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            taxs = await httpContext.GetListItems<Taxs>("api/Taxs/GetListAsync");
        }
        /// <summary>
        /// The tax currently shown in the autocomplete. It is kept alongside model.TaxId because
        /// the autocomplete needs the whole object.
        /// </summary>
        private Taxs SelectedTaxDetail { get; set; }

        /// <summary>
        /// Clears the tax choice. TaxId becomes null, and the autocomplete gets a placeholder
        /// object instead of null.
        /// </summary>
        private void ClearTaxHasChanged()
        {
            model.TaxId = null;
            // Id 0 with the name "-SELECT-" makes ToStringFunc show a prompt. Only model.TaxId,
            // which is now null, reaches the server.
            SelectedTaxDetail = new Taxs { Id = 0, TaxName = "-SELECT-" };
            // Forces a re-render so the autocomplete picks up the new SelectedTaxDetail at once.
            StateHasChanged();
        }

        /// <summary>
        /// Selection handler for the autocomplete.
        /// </summary>
        public void TaxHasChanged(Taxs taxs)
        {
            // The null-conditional copies null into TaxId when the selection is null, so a cleared
            // value never leaves a stale id behind.
            model.TaxId = taxs?.Id;
            SelectedTaxDetail = taxs;
        }

        /// <summary>
        /// Filters the cached list in memory and ignores the cancellation token. The returned list
        /// is freshly built and ordered by GST.
        /// </summary>
        private async Task<IEnumerable<Taxs>> TaxSearch(string value, CancellationToken token)
        {
            // A non-blank query keeps taxes whose name contains it, ignoring case; for example,
            // "igst" matches "IGST 18%". Results are sorted by GST ascending.
            if (!string.IsNullOrWhiteSpace(value))
                return taxs.Where(x => x.TaxName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x=>x.GST).ToList();
            // A blank or whitespace-only query returns every cached tax, ordered by GST.
            return taxs.OrderBy(x => x.GST).ToList();
        }

        #endregion

        /// <summary>
        /// FluentValidation rules for the whole item, exposed to MudForm as a per-property
        /// validation function.
        /// </summary>
        public class ColumnBoxFluentValidator : AbstractValidator<MaterialDto>
        {
            public ColumnBoxFluentValidator()
            {
                // The name must be non-empty and 1 to 100 characters long, so a 101-character name
                // fails.
                RuleFor(x => x.MaterialName).NotEmpty().Length(1, 100);
                // NotEmpty on a number rejects its default value, so a Rate of 0 fails and any
                // non-zero Rate passes.
                RuleFor(x => x.Rate).NotEmpty();
                // Applies the detail rules to each OrderDetails element when the OrderDetails
                // property is validated.
                RuleForEach(x => x.OrderDetails).SetValidator(new ColumnBoxModelFluentValidator());
            }
            /// <summary>
            /// Waits two seconds, then returns false only when the lower-cased argument equals one
            /// fixed string, and true for any other string.
            /// </summary>
            private async Task<bool> IsUniqueAsync(string email)
            {
                await Task.Delay(2000);
                return email.ToLower() != "test@test.com";
            }
            /// <summary>
            /// MudForm calls this with the model object and a property name. The validation context
            /// includes only that property, so only its rules run. The result is an empty array
            /// when valid, or the message of each failing rule. The cast assumes a MaterialDto and
            /// throws for any other model type.
            /// </summary>
            public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
            {
                // IncludeProperties(propertyName) limits the run to one field. For example, "Rate"
                // checks only the Rate rule, even if MaterialName is empty.
                var result = await ValidateAsync(ValidationContext<MaterialDto>.CreateWithOptions((MaterialDto)model, x => x.IncludeProperties(propertyName)));
                if (result.IsValid)
                    return Array.Empty<string>();
                return result.Errors.Select(e => e.ErrorMessage);
            };
        }
        /// <summary>
        /// Rules for one column-box row, used by the row forms and nested under the item validator.
        /// </summary>
        public class ColumnBoxModelFluentValidator : AbstractValidator<ColumnBoxDetailsModel>
        {
            public ColumnBoxModelFluentValidator()
            {
                // A row description must be non-empty and at most 100 characters.
                RuleFor(x => x.Description).NotEmpty().Length(1, 100);
                // Qty must be non-zero and strictly between 0 and 999.
                RuleFor(x => x.Qty).NotEmpty().GreaterThan(0).LessThan(999);
            }
            /// <summary>
            /// Same per-property scheme as the item validator, but it casts the model to
            /// ColumnBoxDetailsModel, so it only works for row objects.
            /// </summary>
            public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
            {
                var result = await ValidateAsync(ValidationContext<ColumnBoxDetailsModel>.CreateWithOptions((ColumnBoxDetailsModel)model, x => x.IncludeProperties(propertyName)));
                if (result.IsValid)
                    return Array.Empty<string>();
                return result.Errors.Select(e => e.ErrorMessage);
            };
        }

    }
}
