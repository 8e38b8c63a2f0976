/*
 * Shows a dialog form for adding or editing one terms-and-conditions record. BuildRenderTree nests
 * a MudDialog, an EditForm bound to termsAndConditionsDto, a data-annotations validator and a grid
 * whose two cells are filled by BuildFields and BuildButtons. Every input writes straight into
 * that dto through its ValueChanged callback. Ok submits the form, and only when validation passes
 * does OnValidSubmit close the dialog with the dto as its result. Cancel closes the dialog as
 * cancelled. No request is sent from here.
 */
using System.Linq.Expressions;
using System.Net.Http.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace NORDADEX.Client.Pages.Utilities.TermsAndConditions
{
    [Authorize]
    public class AddOrUpdate : ComponentBase
    {
        [Inject] HttpClientBase httpContext { get; set; }
        [Inject] HttpClientBase httpClient { get; set; }

        /// <summary>
        /// MudBlazor supplies this when the component is opened as a dialog. Cancel and
        /// OnValidSubmit both call it, so if the component is rendered any other way it stays null
        /// and those calls throw.
        /// </summary>
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }
        private bool success;
        private bool accountTypeDisable;

        /// <summary>
        /// This is the record being edited. When the caller passes none, the form edits a new empty
        /// object, and that object is what the dialog hands back.
        /// </summary>
        [Parameter] public TermsAndConditionsDto termsAndConditionsDto { get; set; } = new TermsAndConditionsDto();
        [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Each call site keeps a fixed sequence number so the renderer can match frames
            // between renders. Reusing a number for a different element, or computing one at run
            // time, makes the diff mismatch or rebuild components.
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<EditForm>(2);
                dialogBuilder.AddAttribute(3, "Model", termsAndConditionsDto);
                // EditForm calls this only after the EditContext validates. An invalid submit
                // shows the messages and leaves the dialog open.
                dialogBuilder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                // EditForm passes its EditContext as the fragment's argument, but the content here
                // does not use it.
                dialogBuilder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    // Checks the model against its data-annotation attributes and feeds the
                    // ValidationMessage under Description.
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
                            // A method group converts to a RenderFragment, so BuildFields runs
                            // again each time this cell renders.
                            itemBuilder.AddAttribute(18, "ChildContent", (RenderFragment)BuildFields);
                            itemBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();

                        gridBuilder.OpenComponent<MudItem>(74);
                        gridBuilder.AddAttribute(75, "xs", 12);
                        gridBuilder.AddAttribute(76, "sm", 12);
                        gridBuilder.AddAttribute(77, "md", 12);
                        gridBuilder.AddAttribute(78, "Class", "d-flex justify-center mb-2");
                        gridBuilder.AddAttribute(79, "ChildContent", (RenderFragment)BuildButtons);
                        gridBuilder.CloseComponent();
                    }));
                    formBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudHidden>(19);
            builder.AddAttribute(20, "T", "long");
            builder.AddAttribute(21, "Value", termsAndConditionsDto.Id);
            builder.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<long>(this, value => { termsAndConditionsDto.Id = value; }));
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<string>>(24);
            builder.AddAttribute(25, "Margin", Margin.Dense);
            builder.AddAttribute(26, "Label", "Description");
            builder.AddAttribute(27, "Variant", Variant.Outlined);
            builder.AddAttribute(28, "Value", termsAndConditionsDto.Description);
            // Writing into the dto keeps the form model and the input in step. The EventCallback
            // is bound to this component, so it re-renders after each change.
            builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { termsAndConditionsDto.Description = value; }));
            builder.CloseComponent();

            builder.OpenComponent<ValidationMessage<string>>(31);
            // The expression names the field whose validation messages appear here, so it must
            // point at the same property the text field above edits.
            builder.AddAttribute(32, "For", (Expression<Func<string>>)(() => termsAndConditionsDto.Description));
            builder.AddAttribute(33, "style", "color:red");
            builder.CloseComponent();

            builder.OpenComponent<MudSelect<string>>(35);
            builder.AddAttribute(36, "Margin", Margin.Dense);
            builder.AddAttribute(37, "Label", "Type");
            builder.AddAttribute(38, "MultiSelection", false);
            builder.AddAttribute(39, "Variant", Variant.Outlined);
            builder.AddAttribute(40, "Adornment", Adornment.End);
            builder.AddAttribute(41, "Validation", new Func<string>(() => termsAndConditionsDto.Type));
            builder.AddAttribute(42, "Value", termsAndConditionsDto.Type);
            builder.AddAttribute(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { termsAndConditionsDto.Type = value; }));
            builder.AddAttribute(44, "ChildContent", (RenderFragment)(selectBuilder =>
            {
                // Each option uses two sequence numbers, n and n+1. Starting the options at 45,
                // 48, 51, 54 and 57 keeps the pairs apart: 45 and 46 for Sales, 48 and 49 for
                // Sales Return. Choosing an option stores exactly that text in Type.
                AddSelectItem(selectBuilder, 45, "Sales");
                AddSelectItem(selectBuilder, 48, "Sales Return");
                AddSelectItem(selectBuilder, 51, "Purchase");
                AddSelectItem(selectBuilder, 54, "Purchase Return");
                AddSelectItem(selectBuilder, 57, "Proform");
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudSwitch<bool>>(60);
            builder.AddAttribute(61, "Label", "Default");
            builder.AddAttribute(62, "Color", Color.Success);
            builder.AddAttribute(63, "UncheckedColor", Color.Error);
            builder.AddAttribute(64, "Value", termsAndConditionsDto.IsDefault);
            builder.AddAttribute(65, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { termsAndConditionsDto.IsDefault = value; }));
            builder.CloseComponent();

            builder.OpenComponent<MudSwitch<bool>>(67);
            builder.AddAttribute(68, "Label", "Active");
            builder.AddAttribute(69, "Color", Color.Success);
            builder.AddAttribute(70, "UncheckedColor", Color.Error);
            builder.AddAttribute(71, "Value", termsAndConditionsDto.IsActive);
            builder.AddAttribute(72, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { termsAndConditionsDto.IsActive = value; }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one option whose value is the text passed in. The caller must leave sequence + 1
        /// free for the Value attribute.
        /// </summary>
        private static void AddSelectItem(RenderTreeBuilder builder, int sequence, string value)
        {
            builder.OpenComponent<MudSelectItem<string>>(sequence);
            builder.AddAttribute(sequence + 1, "Value", value);
            builder.CloseComponent();
        }

        private void BuildButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(80);
            builder.AddAttribute(81, "Size", Size.Small);
            builder.AddAttribute(82, "Variant", Variant.Filled);
            builder.AddAttribute(83, "Color", Color.Secondary);
            // Closes the dialog without validating.
            builder.AddAttribute(84, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(85, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(86, "Cancel")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(88);
            builder.AddAttribute(89, "Size", Size.Small);
            builder.AddAttribute(90, "Variant", Variant.Filled);
            builder.AddAttribute(91, "Color", Color.Primary);
            // As a submit button inside the EditForm, this triggers validation and, when it
            // passes, OnValidSubmit. It has no OnClick of its own.
            builder.AddAttribute(92, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(93, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(94, "Ok")));
            builder.CloseComponent();
        }

        private void Cancel()
        {
            MudDialog.Cancel();
        }

        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            // The result carries termsAndConditionsDto, so the opener reads the edited values from
            // the result's data.
            MudDialog.Close(DialogResult.Ok(termsAndConditionsDto));
        }

        protected override async Task OnInitializedAsync()
        {
           var id = termsAndConditionsDto.Id;
        }
    }
}
