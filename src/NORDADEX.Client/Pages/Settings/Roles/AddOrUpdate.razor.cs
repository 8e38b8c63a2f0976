/*
 * Shows a modal form for a role's name and active flag, with the dialog, form, grid and inputs
 * built by hand in BuildRenderTree rather than from markup. Each input's ValueChanged callback
 * writes straight into rolesDto, so the model always holds the latest edits. EditForm runs
 * data-annotation validation when the Ok button submits, and only a valid submit reaches
 * OnValidSubmit. That method closes the dialog with rolesDto as its result, while Cancel dismisses
 * it without one.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Settings.Roles;

[Authorize]
public class AddOrUpdate : ComponentBase
{
    /// <summary>
    /// Inline SVG path markup, in the string form MudBlazor icon parameters accept; it is shown as
    /// the role name field's end adornment.
    /// </summary>
    private const string RoleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 7V3H2v18h20V7H12zM6 19H4v-2h2v2zm0-4H4v-2h2v2zm0-4H4V9h2v2zm0-4H4V5h2v2zm4 12H8v-2h2v2zm0-4H8v-2h2v2zm0-4H8V9h2v2zm0-4H8V5h2v2zm10 12h-8v-2h2v-2h-2v-2h2v-2h-2V9h8v10zm-2-8h-2v2h2v-2zm0 4h-2v2h2v-2z\"/>";

    /// <summary>
    /// Supplied by the enclosing MudBlazor dialog. If the component is rendered outside a dialog,
    /// this stays null and both Cancel and OnValidSubmit would throw when they call it.
    /// </summary>
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

    [Inject] private HttpClientBase httpClient { get; set; }

    /// <summary>
    /// The form model and the dialog's result. It defaults to a fresh instance when the caller
    /// passes none, so the add case starts from empty values.
    /// </summary>
    [Parameter] public RolesDto rolesDto { get; set; } = new();

    private IEnumerable<NORDADEX.Shared.Models.Roles> rolesDtos = Array.Empty<NORDADEX.Shared.Models.Roles>();
    private bool success;

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can match frames between renders. Gaps
    /// such as 7 or 19 are harmless, but the numbers must keep increasing in source order and must
    /// not be computed at runtime.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialogBuilder =>
        {
            dialogBuilder.OpenComponent<EditForm>(2);
            dialogBuilder.AddAttribute(3, "Model", rolesDto);
            // Fires only after the EditContext validates successfully. An invalid submit leaves
            // the dialog open and shows the messages instead.
            dialogBuilder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            // The EditContext argument is ignored; inputs bind to rolesDto directly, which is the
            // same object given to EditForm as Model.
            dialogBuilder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                // Applies the validation attributes declared on the model's type. Without it,
                // submit would never reject invalid input.
                formBuilder.OpenComponent<DataAnnotationsValidator>(6);
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<MudGrid>(8);
                formBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<MudItem>(10);
                    // MudBlazor uses a 12-column grid, so xs 12 takes a full row on the narrowest
                    // screens. From sm upward, 6 lets this item and the Active switch share one
                    // row.
                    gridBuilder.AddAttribute(11, "xs", 12);
                    gridBuilder.AddAttribute(12, "sm", 6);
                    gridBuilder.AddAttribute(13, "md", 6);
                    gridBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        itemBuilder.OpenComponent<MudHidden>(15);
                        itemBuilder.AddAttribute(16, "T", "long");
                        itemBuilder.AddAttribute(17, "Value", rolesDto.Id);
                        // Passing this as the receiver makes the component re-render after each
                        // callback, so the Value attributes pick up the new model values.
                        itemBuilder.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<long>(this, value => rolesDto.Id = value));
                        itemBuilder.CloseComponent();

                        itemBuilder.OpenComponent<MudTextField<string>>(20);
                        itemBuilder.AddAttribute(21, "Margin", Margin.Dense);
                        itemBuilder.AddAttribute(22, "Label", " Role Name");
                        itemBuilder.AddAttribute(23, "Variant", Variant.Outlined);
                        itemBuilder.AddAttribute(24, "Adornment", Adornment.End);
                        itemBuilder.AddAttribute(25, "AdornmentIcon", RoleIcon);
                        itemBuilder.AddAttribute(26, "Value", rolesDto.RoleName);
                        itemBuilder.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<string>(this, value => rolesDto.RoleName = value));
                        itemBuilder.CloseComponent();

                        itemBuilder.OpenComponent<ValidationMessage<string>>(29);
                        // The expression must point at the same property the text field writes.
                        // Otherwise the messages for RoleName would never appear here.
                        itemBuilder.AddAttribute(30, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => rolesDto.RoleName));
                        itemBuilder.AddAttribute(31, "style", "color:red");
                        itemBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();

                    gridBuilder.OpenComponent<MudItem>(33);
                    gridBuilder.AddAttribute(34, "xs", 12);
                    gridBuilder.AddAttribute(35, "sm", 6);
                    gridBuilder.AddAttribute(36, "md", 6);
                    gridBuilder.AddAttribute(37, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        itemBuilder.OpenComponent<MudSwitch<bool>>(38);
                        itemBuilder.AddAttribute(39, "Label", "Active");
                        itemBuilder.AddAttribute(40, "Color", Color.Success);
                        itemBuilder.AddAttribute(41, "UncheckedColor", Color.Error);
                        itemBuilder.AddAttribute(42, "Value", rolesDto.IsActive);
                        itemBuilder.AddAttribute(43, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => rolesDto.IsActive = value));
                        itemBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();

                    gridBuilder.OpenComponent<MudItem>(45);
                    gridBuilder.AddAttribute(46, "xs", 12);
                    // Full width at every breakpoint, so the two buttons sit centred on their own
                    // row below the inputs.
                    gridBuilder.AddAttribute(47, "sm", 12);
                    gridBuilder.AddAttribute(48, "md", 12);
                    gridBuilder.AddAttribute(49, "Class", "d-flex justify-center mb-2");
                    gridBuilder.AddAttribute(50, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        itemBuilder.OpenComponent<MudButton>(51);
                        itemBuilder.AddAttribute(52, "Size", Size.Small);
                        itemBuilder.AddAttribute(53, "Variant", Variant.Filled);
                        itemBuilder.AddAttribute(54, "Color", Color.Secondary);
                        // This button is not a submit type, so it closes the dialog without
                        // running validation.
                        itemBuilder.AddAttribute(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                        itemBuilder.AddAttribute(56, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(57, "Cancel")));
                        itemBuilder.CloseComponent();

                        itemBuilder.OpenComponent<MudButton>(59);
                        itemBuilder.AddAttribute(60, "Size", Size.Small);
                        itemBuilder.AddAttribute(61, "Variant", Variant.Filled);
                        itemBuilder.AddAttribute(62, "Color", Color.Primary);
                        // Submit type makes a click go through EditForm validation rather than
                        // calling a handler directly.
                        itemBuilder.AddAttribute(63, "ButtonType", ButtonType.Submit);
                        itemBuilder.AddAttribute(64, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(65, "Ok")));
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

    /// <summary>
    /// Dismisses the dialog as cancelled. Edits already written into rolesDto through ValueChanged
    /// are not rolled back on this instance.
    /// </summary>
    private void Cancel()
    {
        MudDialog.Cancel();
    }

    /// <summary>
    /// Closes the dialog with an Ok result carrying the edited rolesDto, so the opener receives the
    /// model as it stands after validation.
    /// </summary>
    private void OnValidSubmit(EditContext context)
    {
        success = true;
        StateHasChanged();
        MudDialog.Close(DialogResult.Ok(rolesDto));
    }

    protected override async Task OnInitializedAsync()
    {

    }
}
