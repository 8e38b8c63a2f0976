/*
 * Renders the department dialog as a hand-built render tree. An EditForm bound to the
 * DepartmentMasterDto parameter holds a Name field with its validation message, an Active switch,
 * and Cancel and Ok buttons. Ok is a submit button, so the EditForm runs data-annotation
 * validation and calls OnValidSubmit only when the DTO passes; that method closes the cascading
 * dialog with the DTO as its result. Cancel closes the dialog with no result.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;


namespace NORDADEX.Client.Pages.Masters.DepartmentMaster
{
    [Authorize]
    public class AddOrUpdate : ComponentBase
    {
        private bool success;
        private bool accountTypeDisable;

        /// <summary>
        /// Each integer is a fixed sequence number that Blazor uses to match frames between
        /// renders; each call site needs its own constant, and any new frame needs a number not
        /// already used in the same builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<EditForm>(2);
                dialog.AddAttribute(3, "Model", departmentMasterDto);
                // EditForm calls this only after validation succeeds; invalid input leaves the
                // dialog open and shows the messages.
                dialog.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, new Action<EditContext>(OnValidSubmit)));
                // EditForm supplies its EditContext to this child fragment; the markup here does
                // not use it.
                dialog.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    // Applies the data-annotation rules declared on the DTO's properties; without
                    // this component no rules run and the validation message below stays empty.
                    form.OpenComponent<DataAnnotationsValidator>(6);
                    form.CloseComponent();
                    form.AddMarkupContent(7, "\r\n\r\n            ");
                    form.OpenComponent<MudGrid>(8);
                    form.AddAttribute(9, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(10);
                        // A value of 12 at each breakpoint gives the item the full width of
                        // MudGrid's twelve-column layout on every screen size.
                        grid.AddAttribute(11, "xs", 12);
                        grid.AddAttribute(12, "sm", 12);
                        grid.AddAttribute(13, "md", 12);
                        grid.AddAttribute(14, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudStack>(15);
                            item.AddAttribute(16, "Spacing", 0);
                            item.AddAttribute(17, "Class", "flex gap-1 flex-col mb-4");
                            item.AddAttribute(18, "ChildContent", (RenderFragment)(stack =>
                            {
                                stack.OpenComponent<MudHidden>(19);
                                stack.CloseComponent();
                                stack.AddMarkupContent(23, "\r\n                        ");

                                stack.OpenComponent<MudTextField<string>>(24);
                                stack.AddAttribute(25, "Margin", Margin.Dense);
                                stack.AddAttribute(26, "Label", "Name");
                                stack.AddAttribute(27, "Variant", Variant.Outlined);
                                stack.AddAttribute(28, "Value", departmentMasterDto.Name);
                                // Writes the typed name straight into the DTO, which is the object
                                // both validated and returned on submit.
                                stack.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { departmentMasterDto.Name = value; }));
                                stack.CloseComponent();
                                stack.AddMarkupContent(30, "\r\n                        ");

                                stack.OpenComponent<ValidationMessage<string>>(31);
                                // The For expression tells ValidationMessage which field's errors
                                // to show, here the DTO's Name.
                                stack.AddAttribute(32, "For", (Expression<Func<string>>)(() => departmentMasterDto.Name));
                                stack.AddAttribute(33, "style", "color:red");
                                stack.CloseComponent();
                                stack.AddMarkupContent(34, "\r\n                        ");

                                stack.OpenComponent<MudSwitch<bool>>(35);
                                stack.AddAttribute(36, "Label", "Active");
                                stack.AddAttribute(37, "Color", Color.Success);
                                stack.AddAttribute(38, "UncheckedColor", Color.Error);
                                stack.AddAttribute(39, "Value", departmentMasterDto.IsActive);
                                // Writes the switch state straight into the DTO's IsActive.
                                stack.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { departmentMasterDto.IsActive = value; }));
                                stack.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                        grid.AddMarkupContent(41, "\r\n                ");

                        grid.OpenComponent<MudItem>(42);
                        grid.AddAttribute(43, "xs", 12);
                        grid.AddAttribute(44, "sm", 12);
                        grid.AddAttribute(45, "md", 12);
                        grid.AddAttribute(46, "Class", "d-flex justify-center mb-2");
                        grid.AddAttribute(47, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<MudButton>(48);
                            buttons.AddAttribute(49, "Size", Size.Small);
                            buttons.AddAttribute(50, "Variant", Variant.Filled);
                            buttons.AddAttribute(51, "Color", Color.Secondary);
                            // Wraps the parameterless Cancel in an Action so the click event's
                            // MouseEventArgs is ignored.
                            buttons.AddAttribute(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Cancel)));
                            buttons.AddAttribute(53, "ChildContent", (RenderFragment)(text => text.AddContent(54, "Cancel")));
                            buttons.CloseComponent();
                            buttons.AddMarkupContent(55, "\r\n                    ");

                            buttons.OpenComponent<MudButton>(56);
                            buttons.AddAttribute(57, "Size", Size.Small);
                            buttons.AddAttribute(58, "Variant", Variant.Filled);
                            buttons.AddAttribute(59, "Color", Color.Primary);
                            // This button has no OnClick; as a submit button it triggers the
                            // enclosing EditForm's validation and submit.
                            buttons.AddAttribute(60, "ButtonType", ButtonType.Submit);
                            buttons.AddAttribute(61, "ChildContent", (RenderFragment)(text => text.AddContent(62, "Ok")));
                            buttons.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Supplied by the dialog host when the component is shown through the dialog service; both
        /// Cancel and OnValidSubmit use it to close the dialog.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
        private void Cancel() { MudDialog.Cancel(); }
        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            // The same DTO instance the dialog edited is handed back as the result, so the caller
            // reads Name and IsActive from it.
            MudDialog.Close(DialogResult.Ok(departmentMasterDto));
        }

        protected override async Task OnInitializedAsync()
        {
        }
        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] private HttpClientBase httpClient { get; set; }
        /// <summary>
        /// Defaults to a new DTO so the render code has an object to read from when no parameter is
        /// passed.
        /// </summary>
        [Parameter]
        public DepartmentMasterDto departmentMasterDto { get; set; } = new DepartmentMasterDto();
        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
    }
}
