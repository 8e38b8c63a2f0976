/*
 * Shows a dialog for adding or editing one batch record. The form fields are written straight into
 * batchMasterDto: a batch code text field with its validation message, and an active switch. The
 * form is checked with data annotations. Cancel closes the dialog as cancelled, and a valid submit
 * closes it with DialogResult.Ok carrying batchMasterDto back to whoever opened the dialog. The
 * markup is built by hand in BuildRenderTree, and both closing paths depend on the MudDialog
 * instance that the surrounding dialog cascades in.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using System.Linq.Expressions;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Masters.BatchMaster
{
    [Authorize]
    public class AddOrUpdate : ComponentBase
    {
        [Inject]
        HttpClientBase httpContext { get; set; }

        [Inject]
        HttpClientBase httpClient { get; set; }

        /// <summary>
        /// Supplied by the enclosing MudBlazor dialog. Cancel and OnValidSubmit both call it, so
        /// the component has to be opened as a dialog; rendered any other way, this stays null and
        /// those calls throw.
        /// </summary>
        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; }

        /// <summary>
        /// The model the form binds to and the object returned on submit. Defaulting to new() lets
        /// the form render even when the caller passes no record.
        /// </summary>
        [Parameter]
        public BatchMasterDto batchMasterDto { get; set; } = new();

        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new();

        bool success;

        private void Cancel() => MudDialog.Cancel();

        bool accountTypeDisable = false;

        /// <summary>
        /// EditForm calls this only after DataAnnotationsValidator finds no errors. An invalid form
        /// never reaches Close and leaves the dialog open.
        /// </summary>
        void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            // Hands back the same batchMasterDto the fields have been editing, so the caller reads
            // the edited values from the dialog result.
            MudDialog.Close(DialogResult.Ok(batchMasterDto));
        }

        protected override async Task OnInitializedAsync()
        {
            var t = batchMasterDto.Id;
        }

        /// <summary>
        /// Every sequence number is a fixed literal, and Blazor's diffing matches elements across
        /// renders by these numbers. An inserted element needs its own unused number, and existing
        /// numbers must not be reused for something else.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<EditForm>(2);
                // Model and OnValidSubmit together make the form validate batchMasterDto and call
                // OnValidSubmit only when it is valid.
                dialogBuilder.AddAttribute(3, "Model", batchMasterDto);
                dialogBuilder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                // The form content is a RenderFragment<EditContext> as EditForm expects, even
                // though the context argument is not used inside.
                dialogBuilder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    // Must sit inside the EditForm so the validation attributes on the DTO are
                    // checked on submit and their messages reach the ValidationMessage below.
                    formBuilder.OpenComponent<DataAnnotationsValidator>(6);
                    formBuilder.CloseComponent();
                    // These whitespace markup strings only affect the spacing of the rendered
                    // HTML, not the layout.
                    formBuilder.AddMarkupContent(7, "\r\n\r\n            ");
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
                                // Each Value is paired with a ValueChanged callback that writes
                                // back into the DTO. Without the callback the field would show the
                                // value but user edits would never reach batchMasterDto.
                                stackBuilder.AddAttribute(21, "Value", batchMasterDto.Id);
                                stackBuilder.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<long>(this, value => batchMasterDto.Id = value));
                                stackBuilder.CloseComponent();
                                stackBuilder.AddMarkupContent(23, "\r\n                        ");

                                stackBuilder.OpenComponent<MudTextField<string>>(24);
                                stackBuilder.AddAttribute(25, "Margin", Margin.Dense);
                                stackBuilder.AddAttribute(26, "Label", "BatchCode");
                                stackBuilder.AddAttribute(27, "Variant", Variant.Outlined);
                                // On each change the new text is stored in BatchCode, so the
                                // validator checks the current input when the form is submitted.
                                stackBuilder.AddAttribute(28, "Value", batchMasterDto.BatchCode);
                                stackBuilder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => batchMasterDto.BatchCode = value));
                                stackBuilder.CloseComponent();
                                stackBuilder.AddMarkupContent(30, "\r\n                        ");

                                stackBuilder.OpenComponent<ValidationMessage<string>>(31);
                                // The For expression must name the same property the text field
                                // edits, so errors recorded for BatchCode in the EditContext
                                // appear here.
                                stackBuilder.AddAttribute(32, "For", (Expression<Func<string>>)(() => batchMasterDto.BatchCode));
                                stackBuilder.AddAttribute(33, "style", "color:red");
                                stackBuilder.CloseComponent();
                                stackBuilder.AddMarkupContent(34, "\r\n                        ");

                                stackBuilder.OpenComponent<MudSwitch<bool>>(35);
                                stackBuilder.AddAttribute(36, "Label", "Active");
                                stackBuilder.AddAttribute(37, "Color", Color.Success);
                                stackBuilder.AddAttribute(38, "UncheckedColor", Color.Error);
                                // Toggling sets IsActive directly. The Success and Error colours
                                // show the on and off states.
                                stackBuilder.AddAttribute(39, "Value", batchMasterDto.IsActive);
                                stackBuilder.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => batchMasterDto.IsActive = value));
                                stackBuilder.CloseComponent();
                            }));
                            itemBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();
                        gridBuilder.AddMarkupContent(41, "\r\n                ");

                        gridBuilder.OpenComponent<MudItem>(42);
                        gridBuilder.AddAttribute(43, "xs", 12);
                        gridBuilder.AddAttribute(44, "sm", 12);
                        gridBuilder.AddAttribute(45, "md", 12);
                        // Centres the two buttons in a full-width row below the fields.
                        gridBuilder.AddAttribute(46, "Class", "d-flex justify-center mb-2");
                        gridBuilder.AddAttribute(47, "ChildContent", (RenderFragment)(itemBuilder =>
                        {
                            itemBuilder.OpenComponent<MudButton>(48);
                            itemBuilder.AddAttribute(49, "Size", Size.Small);
                            itemBuilder.AddAttribute(50, "Variant", Variant.Filled);
                            itemBuilder.AddAttribute(51, "Color", Color.Secondary);
                            // The Cancel button closes the dialog without running validation.
                            // Unsaved edits may already be in batchMasterDto, but no Ok result is
                            // returned.
                            itemBuilder.AddAttribute(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                            itemBuilder.AddAttribute(53, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(54, "Cancel")));
                            itemBuilder.CloseComponent();
                            itemBuilder.AddMarkupContent(55, "\r\n                    ");

                            itemBuilder.OpenComponent<MudButton>(56);
                            itemBuilder.AddAttribute(57, "Size", Size.Small);
                            itemBuilder.AddAttribute(58, "Variant", Variant.Filled);
                            itemBuilder.AddAttribute(59, "Color", Color.Primary);
                            // As a submit button it needs no OnClick: clicking it submits the
                            // EditForm, which validates and then calls OnValidSubmit.
                            itemBuilder.AddAttribute(60, "ButtonType", ButtonType.Submit);
                            itemBuilder.AddAttribute(61, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(62, "Ok")));
                            itemBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();
                    }));
                    formBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
