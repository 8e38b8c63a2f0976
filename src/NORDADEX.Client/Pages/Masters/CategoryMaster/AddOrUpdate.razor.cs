/*
 * Shows a MudBlazor dialog holding an edit form for a category DTO, with the render tree built by
 * hand through RenderTreeBuilder rather than Razor markup. BuildRenderTree opens the dialog and
 * the form. BuildForm adds data-annotation validation and a grid, and BuildGrid splits that grid
 * into a column of fields and a row of buttons. The field helpers write each edit straight back
 * into categoryMasterDto through setter lambdas. Cancel dismisses the cascaded dialog instance,
 * and a valid submit closes it with categoryMasterDto as the Ok result data.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using NORDADEX.Client;
using NORDADEX.Client.Pages;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using MudBlazor;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace NORDADEX.Client.Pages.Masters.CategoryMaster
{
    [Authorize]
    public class AddOrUpdate : ComponentBase
    {
		[Inject]
        private HttpClientBase httpContext { get; set; }
		[Inject]
        private HttpClientBase httpClient { get; set; }

		[Parameter] 
        public CategoryMasterDto categoryMasterDto { get; set; } = new CategoryMasterDto();
		[Parameter] 
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

		private bool success; 
        private bool accountTypeDisable;

        /// <summary>
        /// This is supplied by the enclosing dialog. If the component is rendered outside a dialog
        /// it stays null, and then both Cancel and OnValidSubmit would throw a
        /// NullReferenceException.
        /// </summary>
        [CascadingParameter] 
		MudDialogInstance MudDialog { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals because the renderer's diff matches frames
            // across renders by sequence. Computing them at runtime, or reusing one at two call
            // sites in the same region, would break that matching.
            builder.OpenComponent<MudDialog>(0);
            // MudDialog invokes this fragment when it renders its content slot, so the form is
            // rebuilt on every dialog render.
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<EditForm>(2);
                dialogBuilder.AddAttribute(3, "Model", categoryMasterDto);
                // This callback fires only after the DataAnnotationsValidator added in BuildForm
                // reports no errors for categoryMasterDto.
                dialogBuilder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                // The EditContext argument is ignored, because the fields bind to
                // categoryMasterDto directly rather than reading from the context.
                dialogBuilder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder => BuildForm(formBuilder)));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(6);
            builder.CloseComponent();

            builder.OpenComponent<MudGrid>(8);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)BuildGrid);
            builder.CloseComponent();
        }

        private void BuildGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(10);
            builder.AddAttribute(11, "xs", 12);
            builder.AddAttribute(12, "sm", 12);
            builder.AddAttribute(13, "md", 12);
            builder.AddAttribute(14, "ChildContent", (RenderFragment)BuildFields);
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(66);
            builder.AddAttribute(67, "xs", 12);
            builder.AddAttribute(68, "sm", 12);
            builder.AddAttribute(69, "md", 12);
            builder.AddAttribute(70, "Class", "d-flex justify-center mb-2");
            builder.AddAttribute(71, "ChildContent", (RenderFragment)BuildButtons);
            builder.CloseComponent();
        }

        private void BuildFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(15);
            builder.AddAttribute(16, "Spacing", 0);
            builder.AddAttribute(17, "Class", "flex gap-1 flex-col mb-4");
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.OpenComponent<MudHidden>(19);
                stackBuilder.AddAttribute(20, "T", "long");
                stackBuilder.AddAttribute(21, "Value", categoryMasterDto.Id);
                // The setter writes the received value back into the DTO, so the Id travels with
                // the object returned on submit.
                stackBuilder.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<long>(this, value => categoryMasterDto.Id = value));
                stackBuilder.CloseComponent();

                AddTextField(stackBuilder, 24, "Name", categoryMasterDto.Name, value => categoryMasterDto.Name = value);
                AddTextField(stackBuilder, 31, "WagesType", categoryMasterDto.WagesType, value => categoryMasterDto.WagesType = value);
                AddSwitch(stackBuilder, 38, "IntimeOutTimePunch", categoryMasterDto.IntimeOutTimePunch, value => categoryMasterDto.IntimeOutTimePunch = value);
                AddSwitch(stackBuilder, 45, "PresentHour", categoryMasterDto.PresentHour, value => categoryMasterDto.PresentHour = value);
                AddSwitch(stackBuilder, 52, "OTHour", categoryMasterDto.OTHour, value => categoryMasterDto.OTHour = value);
                AddSwitch(stackBuilder, 59, "Active", categoryMasterDto.IsActive, value => categoryMasterDto.IsActive = value);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// OpenRegion gives the helper its own sequence space, so its inner numbers 0 to 5 can
        /// repeat on every call. Each caller passes a distinct outer sequence, for example 24 for
        /// Name and 31 for WagesType. The callback is created with this as receiver, so after
        /// setValue runs the component re-renders and the new value flows back into Value.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddAttribute(1, "Margin", Margin.Dense);
            builder.AddAttribute(2, "Label", label);
            builder.AddAttribute(3, "Variant", Variant.Outlined);
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// This works like AddTextField but for booleans. The switch shows the Success colour when
        /// on and the Error colour when off.
        /// </summary>
        private void AddSwitch(RenderTreeBuilder builder, int sequence, string label, bool isChecked, Action<bool> setChecked)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudSwitch<bool>>(0);
            builder.AddAttribute(1, "Label", label);
            builder.AddAttribute(2, "Color", Color.Success);
            builder.AddAttribute(3, "UncheckedColor", Color.Error);
            builder.AddAttribute(4, "Value", isChecked);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<bool>(this, setChecked));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void BuildButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(72);
            builder.AddAttribute(73, "Size", Size.Small);
            builder.AddAttribute(74, "Variant", Variant.Filled);
            builder.AddAttribute(75, "Color", Color.Secondary);
            builder.AddAttribute(76, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(77, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(78, "Cancel")));
            builder.CloseComponent();

            // This button has no OnClick. As a Submit button it triggers the EditForm submit,
            // which runs validation and then calls OnValidSubmit only when the form is valid.
            builder.OpenComponent<MudButton>(80);
            builder.AddAttribute(81, "Size", Size.Small);
            builder.AddAttribute(82, "Variant", Variant.Filled);
            builder.AddAttribute(83, "Color", Color.Primary);
            builder.AddAttribute(84, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(85, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(86, "Ok")));
            builder.CloseComponent();
        }
		
        /// <summary>
        /// Cancelling returns a cancelled DialogResult with no data, so edits already written into
        /// categoryMasterDto are not handed back through the result.
        /// </summary>
        private void Cancel() =>
            MudDialog.Cancel();
        private void OnValidSubmit(EditContext context)
        {
            success = true;
            // A re-render is requested before Close so that success is reflected while the dialog
            // is still mounted.
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(categoryMasterDto));
        }

        /// <summary>
        /// Nothing is loaded here, so the form shows whatever categoryMasterDto the caller
        /// supplied, or the new empty instance created by the property initializer.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
        }

    }
}
