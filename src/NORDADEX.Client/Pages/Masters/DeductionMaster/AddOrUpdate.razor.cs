/*
 * Shows a dialog form for editing a deduction record's name and active flag, built directly with
 * RenderTreeBuilder calls instead of Razor markup. BuildRenderTree places an EditForm inside a
 * MudDialog, and the form holds a data-annotations validator and a grid with the fields and
 * buttons. Field edits are written straight into the deductionMasterDto parameter object as the
 * user types. Submitting runs validation, and only a valid form reaches OnValidSubmit, which
 * closes the dialog with that same dto as its result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Masters.DeductionMaster
{
    [Authorize]
    public class AddOrUpdate : ComponentBase
    {
        /// <summary>
        /// The record being added or edited; when the caller passes none, the default new instance
        /// gives an empty form. Edits change this instance in place, so cancelling does not undo
        /// changes already made to an object the caller passed in.
        /// </summary>
        [Parameter]
        public DeductionMasterDto deductionMasterDto { get; set; } = new DeductionMasterDto();

        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        [Inject]
        private HttpClientBase httpContext { get; set; }

        [Inject]
        private HttpClientBase httpClient { get; set; }

        bool success = false;
        bool accountTypeDisable = false;

        /// <summary>
        /// Cascaded by MudBlazor when the component is shown as a dialog; Cancel and OnValidSubmit
        /// call it, so outside a dialog it is null and those calls throw.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }
        private void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// EditForm calls this only after validation passes; the result handed back is the same dto
        /// instance the fields have been editing.
        /// </summary>
        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(deductionMasterDto));
        }

        protected override async Task OnInitializedAsync()
        {
        }

        /// <summary>
        /// Each sequence number is a fixed literal that marks a position for render diffing, so it
        /// must stay constant at its call site and never be computed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            // DialogContent is the MudDialog slot that holds the body; the form is rendered into
            // it.
            builder.AddAttribute(1, "DialogContent", (RenderFragment)RenderDialogContent);
            builder.CloseComponent();
        }

        private void RenderDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(2);
            builder.AddAttribute(3, "Model", deductionMasterDto);
            builder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            // The EditContext argument is ignored; every render returns the same RenderFormContent
            // fragment.
            builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
            builder.CloseComponent();
        }

        private void RenderFormContent(RenderTreeBuilder builder)
        {
            // Without a validator inside the form, validation finds no errors and any submit would
            // reach OnValidSubmit.
            builder.OpenComponent<DataAnnotationsValidator>(6);
            builder.CloseComponent();

            builder.OpenComponent<MudGrid>(8);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderGridContent);
            builder.CloseComponent();
        }

        private void RenderGridContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(10);
            // A width of 12 at xs, sm and md makes this item span the full grid row at every
            // breakpoint.
            builder.AddAttribute(11, "xs", 12);
            builder.AddAttribute(12, "sm", 12);
            builder.AddAttribute(13, "md", 12);
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<MudStack>(15);
                itemBuilder.AddAttribute(16, "Spacing", 0);
                itemBuilder.AddAttribute(17, "Class", "flex gap-1 flex-col mb-4");
                itemBuilder.AddAttribute(18, "ChildContent", (RenderFragment)RenderFields);
                itemBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(42);
            builder.AddAttribute(43, "xs", 12);
            builder.AddAttribute(44, "sm", 12);
            builder.AddAttribute(45, "md", 12);
            builder.AddAttribute(46, "Class", "d-flex justify-center mb-2");
            builder.AddAttribute(47, "ChildContent", (RenderFragment)RenderButtons);
            builder.CloseComponent();
        }

        private void RenderFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudHidden>(19);
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<string>>(24);
            builder.AddAttribute(25, "Margin", Margin.Dense);
            builder.AddAttribute(26, "Label", "Name");
            builder.AddAttribute(27, "Variant", Variant.Outlined);
            // Value and ValueChanged together form manual two-way binding; without the callback,
            // typed text would not reach the dto.
            builder.AddAttribute(28, "Value", deductionMasterDto.Name);
            builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => deductionMasterDto.Name = value));
            builder.CloseComponent();

            builder.OpenComponent<ValidationMessage<string>>(31);
            // The expression identifies the Name field in the EditContext, so only messages for
            // that property are shown here.
            builder.AddAttribute(32, "For", (Expression<Func<string>>)(() => deductionMasterDto.Name));
            builder.AddAttribute(33, "style", "color:red");
            builder.CloseComponent();

            builder.OpenComponent<MudSwitch<bool>>(35);
            builder.AddAttribute(36, "Label", "Active");
            builder.AddAttribute(37, "Color", Color.Success);
            builder.AddAttribute(38, "UncheckedColor", Color.Error);
            builder.AddAttribute(39, "Value", deductionMasterDto.IsActive);
            builder.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => deductionMasterDto.IsActive = value));
            builder.CloseComponent();
        }

        private void RenderButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(48);
            builder.AddAttribute(49, "Size", Size.Small);
            builder.AddAttribute(50, "Variant", Variant.Filled);
            builder.AddAttribute(51, "Color", Color.Secondary);
            // Cancel closes the dialog as cancelled, so the caller gets no dto result.
            builder.AddAttribute(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(53, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(54, "Cancel")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(56);
            builder.AddAttribute(57, "Size", Size.Small);
            builder.AddAttribute(58, "Variant", Variant.Filled);
            builder.AddAttribute(59, "Color", Color.Primary);
            // As a submit button with no OnClick, it triggers the EditForm's validation, which
            // leads to OnValidSubmit when the form is valid.
            builder.AddAttribute(60, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(61, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(62, "Ok")));
            builder.CloseComponent();
        }
    }
}
