/*
 * Renders and drives a MudBlazor dialog for entering or editing a company shipping address.
 * BuildRenderTree places an EditForm bound to companyShippingAddressDto inside the dialog's
 * content. The form holds a DataAnnotationsValidator, a stacked column of inputs with a red
 * validation message under each text field, two switches, and Cancel and Ok buttons. Every input
 * writes straight back into the dto through its change callback, so the parameter object holds the
 * edits as they are made. Ok submits the form, and OnValidSubmit closes the dialog with the dto as
 * its result only when validation passes. Cancel closes it through the cascaded MudDialogInstance.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using System.Net.Http;
using static System.Net.WebRequestMethods;
using System;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Authorization;

namespace NORDADEX.Client.Pages.Utilities.CompanyShippingAddress
{
    [Authorize]

    public class AddOrUpdate : ComponentBase
    {

        #region Services
        [Inject] HttpClientBase httpContext { get; set; }
        [Inject] HttpClientBase httpClient { get; set; }

        /// <summary>
        /// Builds the whole dialog in code. Each nested lambda parameter, from __builder2 to
        /// __builder6, is the builder for one RenderFragment, one per level of component nesting.
        /// Sequence numbers run from 0 to 124 in document order across all these fragments. The
        /// renderer matches frames between renders by these numbers, so a new element needs numbers
        /// that collide with none already in its fragment.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::MudBlazor.MudDialog>(0);
            // DialogContent is the MudDialog slot that receives the form.
            __builder.AddAttribute(1, "DialogContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.EditForm>(2);
                // TypeCheck<object> passes the dto through unchanged while fixing its compile-time
                // type. EditForm builds its EditContext from this model, and the validator and
                // every ValidationMessage below share that context.
                __builder2.AddAttribute(3, "Model", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(companyShippingAddressDto));
                // The callback is created with this component as receiver, so the component
                // re-renders after OnValidSubmit runs. EditForm calls it only when validation
                // reports no errors. Invalid input leaves the dialog open with its messages shown.
                __builder2.AddAttribute(4, "OnValidSubmit", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Forms.EditContext>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.EditContext>(this, OnValidSubmit)));
                // ChildContent is a RenderFragment<EditContext>: the outer lambda receives the
                // form's context and returns the fragment that draws the fields.
                __builder2.AddAttribute(5, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder3) => {
                    // Connects the data-annotation attributes on the dto's properties to the
                    // EditContext. Without it, OnValidSubmit would fire with no field checks and
                    // the ValidationMessage components would have nothing to show.
                    __builder3.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.DataAnnotationsValidator>(6);
                    __builder3.CloseComponent();
                    // Whitespace text between components. It takes a sequence number like any
                    // other frame, which is why the numbering skips over it.
                    __builder3.AddMarkupContent(7, "\r\n\r\n            ");
                    __builder3.OpenComponent<global::MudBlazor.MudGrid>(8);
                    __builder3.AddAttribute(9, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<global::MudBlazor.MudItem>(10);
                        // Full width at every breakpoint, so the form is laid out as a single
                        // column.
                        __builder4.AddAttribute(11, "xs", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                        __builder4.AddAttribute(12, "sm", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                        __builder4.AddAttribute(13, "md", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                        __builder4.AddAttribute(14, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<global::MudBlazor.MudStack>(15);
                            // Spacing 0 leaves the spacing between inputs to the gap-1 class on
                            // the next line.
                            __builder5.AddAttribute(16, "Spacing", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(0));
                            __builder5.AddAttribute(17, "Class", "flex gap-1 flex-col mb-4");
                            __builder5.AddAttribute(18, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                // The record's Id travels with the form through this MudHidden
                                // instead of through a visible field.
                                __builder6.OpenComponent<global::MudBlazor.MudHidden>(19);
                                __builder6.AddAttribute(20, "T", "long");
                                __builder6.AddAttribute(21, "Value", companyShippingAddressDto.Id);
                                // The inferred callback writes any value it receives back into Id.
                                // The current Id passed as the last argument only lets the helper
                                // infer long as the callback type.
                                __builder6.AddAttribute(22, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => companyShippingAddressDto.Id = __value, companyShippingAddressDto.Id));
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(23, "\r\n                        ");
                                // Address1 input. Value pushes the current dto value into the
                                // field, and ValueChanged assigns each change back to the dto.
                                // Dense margin and the outlined variant repeat on every text field
                                // below.
                                __builder6.OpenComponent<global::MudBlazor.MudTextField<string>>(24);
                                __builder6.AddAttribute(25, "Margin", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Margin>(global::MudBlazor.Margin.Dense));
                                __builder6.AddAttribute(26, "Label", "Address1");
                                __builder6.AddAttribute(27, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Outlined));
                                __builder6.AddAttribute(28, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(companyShippingAddressDto.Address1));
                                // EventCallback.Factory.Create with this as receiver makes each
                                // change re-render this component, so the inputs and messages
                                // reflect the updated dto. The lambda does the assignment, and the
                                // trailing Address1 argument only fixes string as the callback's
                                // type.
                                __builder6.AddAttribute(29, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => companyShippingAddressDto.Address1 = __value, companyShippingAddressDto.Address1))));
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(30, "\r\n                        ");
                                // Shows the EditContext's messages for Address1. For must be an
                                // expression naming the same property that the input above edits,
                                // or no messages would match it.
                                __builder6.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.ValidationMessage<string>>(31);
                                __builder6.AddAttribute(32, "For", (global::System.Linq.Expressions.Expression<global::System.Func<string>>)(() => companyShippingAddressDto.Address1));
                                // The style attribute is passed through as an inline style, so the
                                // message text is red.
                                __builder6.AddAttribute(33, "style", "color:red");
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(34, "\r\n                        ");
                                // Address2 follows the same pattern of input plus message, with
                                // its own property in Value, ValueChanged and For.
                                __builder6.OpenComponent<global::MudBlazor.MudTextField<string>>(35);
                                __builder6.AddAttribute(36, "Margin", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Margin>(global::MudBlazor.Margin.Dense));
                                __builder6.AddAttribute(37, "Label", "Address2");
                                __builder6.AddAttribute(38, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Outlined));
                                __builder6.AddAttribute(39, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(companyShippingAddressDto.Address2));
                                __builder6.AddAttribute(40, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => companyShippingAddressDto.Address2 = __value, companyShippingAddressDto.Address2))));
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(41, "\r\n                        ");
                                __builder6.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.ValidationMessage<string>>(42);
                                __builder6.AddAttribute(43, "For", (global::System.Linq.Expressions.Expression<global::System.Func<string>>)(() => companyShippingAddressDto.Address2));
                                __builder6.AddAttribute(44, "style", "color:red");
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(45, "\r\n                        ");
                                // City input. Its block uses 46 to 55, continuing the numbering
                                // from the Address2 message.
                                __builder6.OpenComponent<global::MudBlazor.MudTextField<string>>(46);
                                __builder6.AddAttribute(47, "Margin", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Margin>(global::MudBlazor.Margin.Dense));
                                __builder6.AddAttribute(48, "Label", "City");
                                __builder6.AddAttribute(49, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Outlined));
                                __builder6.AddAttribute(50, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(companyShippingAddressDto.City));
                                __builder6.AddAttribute(51, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => companyShippingAddressDto.City = __value, companyShippingAddressDto.City))));
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(52, "\r\n                        ");
                                __builder6.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.ValidationMessage<string>>(53);
                                __builder6.AddAttribute(54, "For", (global::System.Linq.Expressions.Expression<global::System.Func<string>>)(() => companyShippingAddressDto.City));
                                __builder6.AddAttribute(55, "style", "color:red");
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(56, "\r\n                        ");
                                // State input, bound two-way to companyShippingAddressDto.State,
                                // with its message block starting at 64.
                                __builder6.OpenComponent<global::MudBlazor.MudTextField<string>>(57);
                                __builder6.AddAttribute(58, "Margin", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Margin>(global::MudBlazor.Margin.Dense));
                                __builder6.AddAttribute(59, "Label", "State");
                                __builder6.AddAttribute(60, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Outlined));
                                __builder6.AddAttribute(61, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(companyShippingAddressDto.State));
                                __builder6.AddAttribute(62, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => companyShippingAddressDto.State = __value, companyShippingAddressDto.State))));
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(63, "\r\n                        ");
                                __builder6.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.ValidationMessage<string>>(64);
                                __builder6.AddAttribute(65, "For", (global::System.Linq.Expressions.Expression<global::System.Func<string>>)(() => companyShippingAddressDto.State));
                                __builder6.AddAttribute(66, "style", "color:red");
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(67, "\r\n                        ");
                                // Country input. Like the others, its value reaches the dto only
                                // through this field's ValueChanged callback.
                                __builder6.OpenComponent<global::MudBlazor.MudTextField<string>>(68);
                                __builder6.AddAttribute(69, "Margin", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Margin>(global::MudBlazor.Margin.Dense));
                                __builder6.AddAttribute(70, "Label", "Country");
                                __builder6.AddAttribute(71, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Outlined));
                                __builder6.AddAttribute(72, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(companyShippingAddressDto.Country));
                                __builder6.AddAttribute(73, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => companyShippingAddressDto.Country = __value, companyShippingAddressDto.Country))));
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(74, "\r\n                        ");
                                __builder6.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.ValidationMessage<string>>(75);
                                __builder6.AddAttribute(76, "For", (global::System.Linq.Expressions.Expression<global::System.Func<string>>)(() => companyShippingAddressDto.Country));
                                __builder6.AddAttribute(77, "style", "color:red");
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(78, "\r\n                        ");
                                // PhoneNo is bound as a plain string. Any rule on its content
                                // reaches the user only through the ValidationMessage that
                                // follows.
                                __builder6.OpenComponent<global::MudBlazor.MudTextField<string>>(79);
                                __builder6.AddAttribute(80, "Margin", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Margin>(global::MudBlazor.Margin.Dense));
                                __builder6.AddAttribute(81, "Label", "PhoneNo");
                                __builder6.AddAttribute(82, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Outlined));
                                __builder6.AddAttribute(83, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(companyShippingAddressDto.PhoneNo));
                                __builder6.AddAttribute(84, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<string>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => companyShippingAddressDto.PhoneNo = __value, companyShippingAddressDto.PhoneNo))));
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(85, "\r\n                        ");
                                __builder6.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.ValidationMessage<string>>(86);
                                __builder6.AddAttribute(87, "For", (global::System.Linq.Expressions.Expression<global::System.Func<string>>)(() => companyShippingAddressDto.PhoneNo));
                                __builder6.AddAttribute(88, "style", "color:red");
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(89, "\r\n                        ");
                                // Switch for IsDefault, green when on and red when off. It binds
                                // the same way as the text fields but has no validation message.
                                __builder6.OpenComponent<global::MudBlazor.MudSwitch<bool>>(90);
                                __builder6.AddAttribute(91, "Label", "Default");
                                __builder6.AddAttribute(92, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Success));
                                __builder6.AddAttribute(93, "UncheckedColor", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Error));
                                __builder6.AddAttribute(94, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(companyShippingAddressDto.IsDefault));
                                __builder6.AddAttribute(95, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<bool>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => companyShippingAddressDto.IsDefault = __value, companyShippingAddressDto.IsDefault))));
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(96, "\r\n                        ");
                                // Switch for IsActive, with the same colors and the same two-way
                                // binding to the dto as the Default switch.
                                __builder6.OpenComponent<global::MudBlazor.MudSwitch<bool>>(97);
                                __builder6.AddAttribute(98, "Label", "Active");
                                __builder6.AddAttribute(99, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Success));
                                __builder6.AddAttribute(100, "UncheckedColor", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Error));
                                __builder6.AddAttribute(101, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(companyShippingAddressDto.IsActive));
                                __builder6.AddAttribute(102, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<bool>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => companyShippingAddressDto.IsActive = __value, companyShippingAddressDto.IsActive))));
                                __builder6.CloseComponent();
                            }));
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(103, "\r\n                ");
                        // Second full-width grid item, centered, holding the two action buttons.
                        __builder4.OpenComponent<global::MudBlazor.MudItem>(104);
                        __builder4.AddAttribute(105, "xs", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                        __builder4.AddAttribute(106, "sm", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                        __builder4.AddAttribute(107, "md", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                        __builder4.AddAttribute(108, "Class", "d-flex justify-center mb-2");
                        __builder4.AddAttribute(109, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<global::MudBlazor.MudButton>(110);
                            __builder5.AddAttribute(111, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
                            __builder5.AddAttribute(112, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Filled));
                            __builder5.AddAttribute(113, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Secondary));
                            // Cancel is a plain click handler rather than a submit button, so it
                            // closes the dialog through MudDialog.Cancel without running
                            // validation.
                            __builder5.AddAttribute(114, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Cancel)));
                            __builder5.AddAttribute(115, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.AddContent(116, "Cancel");
                            }));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(117, "\r\n                    ");
                            __builder5.OpenComponent<global::MudBlazor.MudButton>(118);
                            __builder5.AddAttribute(119, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
                            __builder5.AddAttribute(120, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Filled));
                            __builder5.AddAttribute(121, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Primary));
                            // ButtonType.Submit makes this button submit the enclosing EditForm,
                            // which validates the model and calls OnValidSubmit only on success.
                            __builder5.AddAttribute(122, "ButtonType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.ButtonType>(global::MudBlazor.ButtonType.Submit));
                            __builder5.AddAttribute(123, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.AddContent(124, "Ok");
                            }));
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
            __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }

        /// <summary>
        /// Cascaded from the MudDialog that hosts this component. Both Cancel and OnValidSubmit
        /// call through it, so it must be present when either runs.
        /// </summary>
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }

        /// <summary>
        /// The address being edited. Every input writes to it, and it is returned as the dialog
        /// result. When no value is passed in, it defaults to a new empty dto.
        /// </summary>
        [Parameter] public CompanyShippingAddressDto companyShippingAddressDto { get; set; } = new CompanyShippingAddressDto();
        [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        private void Cancel() => MudDialog.Cancel();
        /// <summary>
        /// Sets success, re-renders, and then closes the dialog with an Ok result wrapping
        /// companyShippingAddressDto.
        /// </summary>
        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(companyShippingAddressDto));
        }
        protected override async Task OnInitializedAsync()
        {
            var userId = companyShippingAddressDto.Id;
        }
        private bool success;
        private bool accountTypeDisable;

        #endregion
    }
}
