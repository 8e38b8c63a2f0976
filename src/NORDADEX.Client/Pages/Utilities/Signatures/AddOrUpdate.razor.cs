/*
 * Builds a signature edit dialog in code rather than markup. A MudDialog wraps an EditForm bound
 * to signaturesDto, which holds a hidden Id, a Signature text field with its validation message,
 * an Active switch, and Cancel and Ok buttons. Each field's ValueChanged writes straight into
 * signaturesDto, so the object holds edits as they are typed. Ok submits the form; only when
 * validation passes does OnValidSubmit close the dialog with the object as its result, while
 * Cancel closes it without one.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Utilities.Signatures
{
    [Authorize]
    public partial class AddOrUpdate : ComponentBase
    {
        /// <summary>
        /// Supplied by the MudBlazor dialog host; Cancel and OnValidSubmit both call it, so the
        /// component must be opened as a dialog.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }

        [Inject]
        private HttpClientBase httpContext { get; set; }
        [Parameter]
        public SignaturesDto signaturesDto { get; set; } = new SignaturesDto();
        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        [Inject]
        private HttpClientBase httpClient { get; set; }
        private bool success;
        private bool accountTypeDisable = false;

        /// <summary>
        /// The literal sequence numbers let Blazor's diffing match frames between renders, so they
        /// must stay constant and unique; append new numbers rather than reusing old ones when
        /// adding elements.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<EditForm>(2);
                dialogBuilder.AddAttribute(3, "Model", signaturesDto);
                dialogBuilder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, new Action<EditContext>(OnValidSubmit)));
                // EditForm's ChildContent must be a RenderFragment<EditContext>, so the lambda
                // takes the context even though it never uses it.
                dialogBuilder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    // Makes the form check the data-annotation attributes on SignaturesDto, so
                    // OnValidSubmit runs only when they pass and ValidationMessage has errors to
                    // show.
                    formBuilder.OpenComponent<DataAnnotationsValidator>(6);
                    formBuilder.CloseComponent();

                    formBuilder.OpenComponent<MudGrid>(8);
                    formBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(gridBuilder =>
                    {
                        gridBuilder.OpenComponent<MudItem>(10);
                        gridBuilder.AddAttribute(11, "xs", 12);
                        gridBuilder.AddAttribute(12, "sm", 12);
                        gridBuilder.AddAttribute(13, "md", 12);
                        gridBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(itemBuilder =>
                        {
                            itemBuilder.OpenComponent<MudStack>(15);
                            itemBuilder.AddAttribute(16, "Spacing", 0);
                            itemBuilder.AddAttribute(17, "Class", "flex gap-1 flex-col mb-4");
                            itemBuilder.AddAttribute(18, "ChildContent", (RenderFragment)(stackBuilder =>
                            {
                                stackBuilder.OpenComponent<MudHidden>(19);
                                stackBuilder.AddAttribute(20, "T", "long");
                                stackBuilder.AddAttribute(21, "Value", signaturesDto.Id);
                                stackBuilder.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<long>(this, new Action<long>(value => signaturesDto.Id = value)));
                                stackBuilder.CloseComponent();

                                // Value plus ValueChanged is the expanded form of two-way binding:
                                // each edit is written into signaturesDto.Signature at once, so
                                // the change stays on the object even if the dialog is later
                                // cancelled.
                                stackBuilder.OpenComponent<MudTextField<string>>(24);
                                stackBuilder.AddAttribute(25, "Margin", Margin.Dense);
                                stackBuilder.AddAttribute(26, "Label", "Signature");
                                stackBuilder.AddAttribute(27, "Variant", Variant.Outlined);
                                stackBuilder.AddAttribute(28, "Value", signaturesDto.Signature);
                                stackBuilder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => signaturesDto.Signature = value)));
                                stackBuilder.CloseComponent();

                                stackBuilder.OpenComponent<ValidationMessage<string>>(31);
                                // For needs an expression pointing at the bound property; the form
                                // uses it to pick out the Signature errors and show them under the
                                // field.
                                stackBuilder.AddAttribute(32, "For", (Expression<Func<string>>)(() => signaturesDto.Signature));
                                stackBuilder.AddAttribute(33, "style", "color:red");
                                stackBuilder.CloseComponent();

                                // The switch uses the same binding pattern and writes into
                                // IsActive; Success and Error colours mark the on and off states.
                                stackBuilder.OpenComponent<MudSwitch<bool>>(35);
                                stackBuilder.AddAttribute(36, "Label", "Active");
                                stackBuilder.AddAttribute(37, "Color", Color.Success);
                                stackBuilder.AddAttribute(38, "UncheckedColor", Color.Error);
                                stackBuilder.AddAttribute(39, "Value", signaturesDto.IsActive);
                                stackBuilder.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(value => signaturesDto.IsActive = value)));
                                stackBuilder.CloseComponent();
                            }));
                            itemBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();

                        // This second full-width grid item centres the two action buttons below
                        // the fields.
                        gridBuilder.OpenComponent<MudItem>(42);
                        gridBuilder.AddAttribute(43, "xs", 12);
                        gridBuilder.AddAttribute(44, "sm", 12);
                        gridBuilder.AddAttribute(45, "md", 12);
                        gridBuilder.AddAttribute(46, "Class", "d-flex justify-center mb-2");
                        gridBuilder.AddAttribute(47, "ChildContent", (RenderFragment)(buttonsBuilder =>
                        {
                            buttonsBuilder.OpenComponent<MudButton>(48);
                            buttonsBuilder.AddAttribute(49, "Size", Size.Small);
                            buttonsBuilder.AddAttribute(50, "Variant", Variant.Filled);
                            buttonsBuilder.AddAttribute(51, "Color", Color.Secondary);
                            // Cancel is a parameterless Action, so wrapping it in
                            // EventCallback<MouseEventArgs> drops the click arguments.
                            buttonsBuilder.AddAttribute(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Cancel)));
                            buttonsBuilder.AddAttribute(53, "ChildContent", (RenderFragment)(textBuilder =>
                            {
                                textBuilder.AddContent(54, "Cancel");
                            }));
                            buttonsBuilder.CloseComponent();

                            buttonsBuilder.OpenComponent<MudButton>(56);
                            buttonsBuilder.AddAttribute(57, "Size", Size.Small);
                            buttonsBuilder.AddAttribute(58, "Variant", Variant.Filled);
                            buttonsBuilder.AddAttribute(59, "Color", Color.Primary);
                            // The Ok button has no OnClick; as a submit button it triggers the
                            // EditForm, which validates and then calls OnValidSubmit.
                            buttonsBuilder.AddAttribute(60, "ButtonType", ButtonType.Submit);
                            buttonsBuilder.AddAttribute(61, "ChildContent", (RenderFragment)(textBuilder =>
                            {
                                textBuilder.AddContent(62, "Ok");
                            }));
                            buttonsBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();
                    }));
                    formBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected async override Task OnInitializedAsync()
        {
            long id = signaturesDto.Id;
        }

        private void Cancel()
        {
            MudDialog.Cancel();
        }

        /// <summary>
        /// Sets success and re-renders before closing; Close hands signaturesDto back to the caller
        /// as the Ok result.
        /// </summary>
        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(signaturesDto));
        }
    }
}
