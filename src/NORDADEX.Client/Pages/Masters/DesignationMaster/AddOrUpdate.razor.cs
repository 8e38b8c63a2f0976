/*
 * Builds, without Razor markup, a MudBlazor dialog for editing a designation's name and active
 * flag. The render tree nests MudDialog, then an EditForm bound to designationMasterDto, then a
 * validator and a grid holding the fields and the buttons. Field edits write straight into the DTO
 * passed in as a parameter. A valid submit closes the dialog with an Ok result carrying that same
 * object, and Cancel dismisses it. Both actions go through the MudDialogInstance cascaded by
 * MudBlazor's dialog host, so the component must be shown as a dialog.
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
using System.Net.Http;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Masters.DesignationMaster
{
    [Authorize]
    public class AddOrUpdate : ComponentBase
    {
        /// <summary>
        /// Model of the EditForm. Edits change this exact instance as the user types, so a caller
        /// that passes its own object sees changes even after Cancel.
        /// </summary>
        [Parameter]
        public DesignationMasterDto designationMasterDto { get; set; } = new DesignationMasterDto();

        [Parameter]
        public SettingsViewModel settingsViewModel { get; set;} = new SettingsViewModel(); 

        private bool success;

        /// <summary>
        /// IMudDialog - General
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }

        /// <summary>
        /// Closes the dialog with a cancelled result. Throws a NullReferenceException if no
        /// MudDialogInstance was cascaded.
        /// </summary>
        private void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// onValidSubmit method will be calling once form validation succeeds
        /// </summary>
        /// <param name="context"></param>
        private void OnValidSubmit(EditContext context)
        {
            // Re-renders before closing so the flag is reflected while the dialog is still on
            // screen.
            success = true;
            StateHasChanged();

            // Hands the edited DTO reference back to whoever awaits the dialog's result.
            MudDialog.Close(DialogResult.Ok(designationMasterDto));
        }

        [Inject]
        private HttpClientBase httpContext { get; set; }   

        [Inject]
        private HttpClientBase httpClient { get; set; }

        protected override async Task OnInitializedAsync()
        {
            var id = designationMasterDto.Id;
            await Task.CompletedTask;
        }

        private bool accountTypeDisable;

        /// <summary>
        /// Sequence numbers are local to each builder delegate, so every helper below can restart
        /// at 0. They must stay fixed per call site for Blazor's diffing to match elements.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)RenderDialogContent);
            builder.CloseComponent();
        }

        private void RenderDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "Model", designationMasterDto);
            builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            // The EditContext argument is ignored. The same form content is rendered on every
            // pass, and validation state comes from the EditForm's own context.
            builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
            builder.CloseComponent();
        }

        private void RenderFormContent(RenderTreeBuilder builder)
        {
            // Must sit inside the EditForm so the DTO's data annotations are checked before
            // OnValidSubmit can run.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenComponent<MudGrid>(1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderGridContent);
            builder.CloseComponent();
        }

        private void RenderGridContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(0);
            // Spanning 12 of MudGrid's 12 columns at every breakpoint keeps each item full width.
            builder.AddAttribute(1, "xs", 12);
            builder.AddAttribute(2, "sm", 12);
            builder.AddAttribute(3, "md", 12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderFieldsItem);
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(5);
            builder.AddAttribute(6, "xs", 12);
            builder.AddAttribute(7, "sm", 12);
            builder.AddAttribute(8, "md", 12);
            builder.AddAttribute(9, "Class", "d-flex justify-center mb-2");
            builder.AddAttribute(10, "ChildContent", (RenderFragment)RenderButtons);
            builder.CloseComponent();
        }

        private void RenderFieldsItem(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddAttribute(1, "Spacing", 0);
            builder.AddAttribute(2, "Class", "flex gap-1 flex-col mb-4");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderFields);
            builder.CloseComponent();
        }

        private void RenderFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudHidden>(0);
            builder.CloseComponent();

            // Sequence numbers need not be contiguous, only increasing and stable within this
            // method.
            builder.OpenComponent<MudTextField<string>>(4);
            builder.AddAttribute(5, "Margin", Margin.Dense);
            builder.AddAttribute(6, "Label", "Name");
            builder.AddAttribute(7, "Variant", Variant.Outlined);
            builder.AddAttribute(8, "Value", designationMasterDto.Name);
            // Value alone is one-way. This callback copies each typed value into the DTO, so the
            // form's model and validation see it.
            builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => designationMasterDto.Name = value));
            builder.CloseComponent();

            builder.OpenComponent<ValidationMessage<string>>(10);
            // The expression identifies the Name field, so only messages for that field from the
            // EditContext are shown here.
            builder.AddAttribute(11, "For", (Expression<Func<string>>)(() => designationMasterDto.Name));
            builder.AddAttribute(12, "style", "color:red");
            builder.CloseComponent();

            builder.OpenComponent<MudSwitch<bool>>(13);
            builder.AddAttribute(14, "Label", "Active");
            builder.AddAttribute(15, "Color", Color.Success);
            builder.AddAttribute(16, "UncheckedColor", Color.Error);
            builder.AddAttribute(17, "Value", designationMasterDto.IsActive);
            // Writes the toggle into the DTO so the submitted object carries the new IsActive
            // value.
            builder.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => designationMasterDto.IsActive = value));
            builder.CloseComponent();
        }

        private void RenderButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "Size", Size.Small);
            builder.AddAttribute(2, "Variant", Variant.Filled);
            builder.AddAttribute(3, "Color", Color.Secondary);
            // The parameterless Cancel is adapted to a MouseEventArgs callback. It closes without
            // validating the form.
            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
            builder.CloseComponent();

            // Adds literal whitespace between the two buttons.
            builder.AddMarkupContent(6, " ");

            builder.OpenComponent<MudButton>(7);
            builder.AddAttribute(8, "Size", Size.Small);
            builder.AddAttribute(9, "Variant", Variant.Filled);
            builder.AddAttribute(10, "Color", Color.Primary);
            // Has no click handler of its own. As a submit button it triggers the EditForm, which
            // calls OnValidSubmit only when validation passes.
            builder.AddAttribute(11, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Ok")));
            builder.CloseComponent();
        }
    }
}
