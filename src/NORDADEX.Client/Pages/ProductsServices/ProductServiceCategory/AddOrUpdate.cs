/*
 * Shows a MudBlazor dialog for editing one item category, with its markup built in code through
 * RenderTreeBuilder rather than Razor. The caller supplies ItemCategoryDto, and each field's
 * ValueChanged callback writes the user's input straight into that object. The Ok button submits
 * the EditForm, which runs DataAnnotationsValidator; only a valid form reaches OnValidSubmit,
 * which closes the dialog with the DTO as an Ok result. Cancel closes the dialog through the
 * cascaded dialog instance without returning a value.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Shared.DTO;
using NORDADEX.Client.Services;

namespace NORDADEX.Client.Pages.ProductsServices.ProductServiceCategory;

[Authorize]
public class AddOrUpdate : ComponentBase
{
    /// <summary>
    /// Defaults to a new instance so the EditForm always has a model. This same object is edited in
    /// place and handed back as the dialog result.
    /// </summary>
    [Parameter] public ItemCategoryDto ItemCategoryDto { get; set; } = new ItemCategoryDto();
    [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
    private bool success;
    private bool accountTypeDisable;
    /// <summary>
    /// Cascaded by the dialog host. It is only set when this component is shown as a dialog, and
    /// both Cancel and OnValidSubmit depend on it.
    /// </summary>
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = default!;
    [Inject] private HttpClientBase httpClient { get; set; }

    private void Cancel()
    {
        // Closes the dialog as cancelled. Any edits already typed have been written into
        // ItemCategoryDto by the field callbacks, so the caller sees them if it keeps that
        // reference.
        MudDialog.Cancel();
    }

    /// <summary>
    /// EditForm calls this only after validation of the model passes.
    /// </summary>
    private void OnValidSubmit(EditContext context)
    {
        success = true;
        StateHasChanged();
        // The caller awaiting the dialog receives the edited DTO as the result data.
        MudDialog.Close(DialogResult.Ok(ItemCategoryDto));
    }

    protected override async Task OnInitializedAsync()
    {

    }

    /// <summary>
    /// Builds the nesting MudDialog, then EditForm, then a validator and a MudGrid holding the
    /// fields and buttons. Each level's content is passed as a RenderFragment lambda with its own
    /// builder. Sequence numbers mark fixed source positions for render diffing, so they must not
    /// be computed at runtime.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<EditForm>(2);
            dialog.AddAttribute(3, "Model", ItemCategoryDto);
            dialog.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            // EditForm's ChildContent takes the EditContext as a parameter. It is not needed here
            // because the fields bind directly to the model.
            dialog.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                // Enforces the data-annotation attributes declared on the DTO when the form is
                // submitted.
                form.OpenComponent<DataAnnotationsValidator>(6);
                form.CloseComponent();

                form.OpenComponent<MudGrid>(7);
                form.AddAttribute(8, "ChildContent", (RenderFragment)(grid =>
                {
                    BuildFields(grid);
                    BuildButtons(grid);
                }));
                form.CloseComponent();
            }));
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddAttribute(1, "xs", 12);
        builder.AddAttribute(2, "sm", 12);
        builder.AddAttribute(3, "md", 12);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudStack>(5);
            item.AddAttribute(6, "Spacing", 0);
            item.AddAttribute(7, "Class", "flex gap-1 flex-col mb-4");
            item.AddAttribute(8, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudHidden>(9);
                stack.AddAttribute(10, "T", "long");
                stack.AddAttribute(11, "Value", ItemCategoryDto.Id);
                stack.AddAttribute(12, "ValueChanged", EventCallback.Factory.CreateInferred<long>(this, value => ItemCategoryDto.Id = value, ItemCategoryDto.Id));
                stack.CloseComponent();

                // Value together with ValueChanged is the hand-written form of @bind-Value.
                // Without ValueChanged, typed text would never reach CategoryName.
                stack.OpenComponent<MudTextField<string>>(13);
                stack.AddAttribute(14, "Margin", Margin.Dense);
                stack.AddAttribute(15, "Label", "Category");
                stack.AddAttribute(16, "Variant", Variant.Outlined);
                stack.AddAttribute(17, "Value", ItemCategoryDto.CategoryName);
                stack.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ItemCategoryDto.CategoryName = value));
                stack.CloseComponent();

                stack.OpenComponent<MudTextField<string>>(19);
                stack.AddAttribute(20, "Margin", Margin.Dense);
                stack.AddAttribute(21, "Label", "Description");
                // Three lines turn this into a multi-line text area for the description.
                stack.AddAttribute(22, "Lines", 3);
                stack.AddAttribute(23, "Variant", Variant.Outlined);
                stack.AddAttribute(24, "Value", ItemCategoryDto.Description);
                stack.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ItemCategoryDto.Description = value));
                stack.CloseComponent();

                // Toggles IsActive. Green shows active and red shows inactive.
                stack.OpenComponent<MudSwitch<bool>>(26);
                stack.AddAttribute(27, "Label", "Active");
                stack.AddAttribute(28, "Color", Color.Success);
                stack.AddAttribute(29, "UncheckedColor", Color.Error);
                stack.AddAttribute(30, "Value", ItemCategoryDto.IsActive);
                stack.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ItemCategoryDto.IsActive = value));
                stack.CloseComponent();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildButtons(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddAttribute(1, "xs", 12);
        builder.AddAttribute(2, "sm", 12);
        builder.AddAttribute(3, "md", 12);
        builder.AddAttribute(4, "Class", "d-flex justify-center mb-2");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudButton>(6);
            item.AddAttribute(7, "Size", Size.Small);
            item.AddAttribute(8, "Variant", Variant.Filled);
            item.AddAttribute(9, "Color", Color.Secondary);
            // Calls Cancel directly and bypasses form validation.
            item.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            item.AddAttribute(11, "ChildContent", (RenderFragment)(button => button.AddContent(12, "Cancel")));
            item.CloseComponent();

            item.OpenComponent<MudButton>(13);
            item.AddAttribute(14, "Size", Size.Small);
            item.AddAttribute(15, "Variant", Variant.Filled);
            item.AddAttribute(16, "Color", Color.Primary);
            // As a submit button with no OnClick handler, this triggers EditForm validation, and
            // only a valid form proceeds to OnValidSubmit.
            item.AddAttribute(17, "ButtonType", ButtonType.Submit);
            item.AddAttribute(18, "ChildContent", (RenderFragment)(button => button.AddContent(19, "Ok")));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
