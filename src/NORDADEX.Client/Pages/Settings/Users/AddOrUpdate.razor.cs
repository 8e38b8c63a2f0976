/*
 * Renders a MudBlazor dialog form for creating or editing a user by building the render tree in
 * code instead of markup. On initialization it loads user and role lists over HTTP, then defaults
 * RoleId to the first role when it is unset. The tree nests MudDialog, EditForm and MudGrid, and
 * three MudItem cells are filled by the BuildAccountFields, BuildPasswordFields and BuildButtons
 * helpers. Each input writes straight back into userDetailsDto through its ValueChanged callback.
 * A valid submit closes the dialog with that same object as the result, while Cancel closes it
 * with no result.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using System.Linq;



namespace NORDADEX.Client.Pages.Settings.Users
{
    using Roles = NORDADEX.Shared.Models.Roles;

    [Authorize]
    public class AddOrUpdate : ComponentBase
    {
        /// <summary>
        /// SVG path markup strings, passed as AdornmentIcon values to the text fields and the role
        /// select.
        /// </summary>
        private const string BusinessIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 7V3H2v18h20V7H12zM6 19H4v-2h2v2zm0-4H4v-2h2v2zm0-4H4V9h2v2zm0-4H4V5h2v2zm4 12H8v-2h2v2zm0-4H8v-2h2v2zm0-4H8V9h2v2zm0-4H8V5h2v2zm10 12h-8v-2h2v-2h-2v-2h2v-2h-2V9h8v10zm-2-8h-2v2h2v-2zm0 4h-2v2h2v-2z\"/>";
        private const string ContactsIcon = "<path d=\"M0 0h24v24H0zm0 0h24v24H0zm0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 0H4v2h16V0zM4 24h16v-2H4v2zM20 4H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zm-8 2.75c1.24 0 2.25 1.01 2.25 2.25s-1.01 2.25-2.25 2.25S9.75 10.24 9.75 9 10.76 6.75 12 6.75zM17 17H7v-1.5c0-1.67 3.33-2.5 5-2.5s5 .83 5 2.5V17z\"/>";
        private const string TagIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20.5,10L21,8h-4l1-4h-2l-1,4h-4l1-4h-2L9,8H5l-0.5,2h4l-1,4h-4L3,16h4l-1,4h2l1-4h4l-1,4h2l1-4h4l0.5-2h-4l1-4H20.5z M13.5,14h-4l1-4h4L13.5,14z\"/></g>";

        [Inject]
        private HttpClientBase httpClient { get; set; }

        /// <summary>
        /// Every field's ValueChanged callback assigns into this object, so it holds the edited
        /// values when OnValidSubmit returns it. The default instance lets the dialog open with no
        /// argument, for a new user.
        /// </summary>
        [Parameter]
        public UserDetailsDto userDetailsDto { get; set; } = new UserDetailsDto();

        private IEnumerable<Roles> RolesDtos = Array.Empty<Roles>();
        private IEnumerable<UserDetails> userDetailsDtos = Array.Empty<UserDetails>();


        /// <summary>
        /// Cascaded by the dialog host. Cancel and OnValidSubmit dereference it, so the component
        /// only works when it is shown as a MudBlazor dialog.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }
        private bool success;

        void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// EditForm calls this only after DataAnnotations validation passes. DialogResult.Ok
        /// carries the mutated dto back to whoever opened the dialog.
        /// </summary>
        void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(userDetailsDto));
        }

        /// <summary>
        /// The two requests are awaited one after the other. The RoleId default must come after the
        /// roles load. For example, roles [4, 7] with RoleId 0 gives 4. An empty role list makes
        /// FirstOrDefault return null, so the fallback leaves 0, and an existing non-zero RoleId is
        /// kept.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            userDetailsDtos = await httpClient.GetListItems<UserDetails>("api/UserDetails/GetListAsync");
            RolesDtos = await httpClient.GetListItems<Roles>("api/Roles/GetListAsync");
            if (userDetailsDto.RoleId == 0)
            {
                userDetailsDto.RoleId = RolesDtos.FirstOrDefault()?.Id ?? 0;
            }
        }

        /// <summary>
        /// Sequence numbers start again at 0 inside each RenderFragment. They only need to stay
        /// constant per call site so the renderer can diff frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<EditForm>(0);
                dialogBuilder.AddAttribute(1, "Model", userDetailsDto);
                dialogBuilder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                dialogBuilder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    // The validator must sit inside EditForm so it receives the cascaded
                    // EditContext. Without it the ValidationMessage components would never show
                    // data-annotation errors.
                    formBuilder.OpenComponent<DataAnnotationsValidator>(0);
                    formBuilder.CloseComponent();
                    formBuilder.OpenComponent<MudGrid>(1);
                    formBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(gridBuilder =>
                    {
                        // The cells span 12 columns on xs screens. From sm up the two field
                        // columns use 6 each and sit side by side, and the button row spans the
                        // full 12.
                        AddItem(gridBuilder, 0, 6, null, BuildAccountFields);
                        AddItem(gridBuilder, 1, 6, null, BuildPasswordFields);
                        AddItem(gridBuilder, 2, 12, "d-flex justify-center mb-2", BuildButtons);
                    }));
                    formBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildAccountFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudHidden>(0);
            builder.AddAttribute(1, "T", "long");
            builder.AddAttribute(2, "Value", userDetailsDto.Id);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<long>(this, value => { userDetailsDto.Id = value; }));
            builder.CloseComponent();

            AddTextField(builder, 4, "Name", BusinessIcon, userDetailsDto.Name, value => { userDetailsDto.Name = value; });

            // Value and ValueChanged form the two-way binding on RoleId. The Validation func hands
            // the current RoleId to MudSelect's validation.
            builder.OpenComponent<MudSelect<long>>(5);
            builder.AddAttribute(6, "Margin", Margin.Dense);
            builder.AddAttribute(7, "Label", "Roles(s)");
            builder.AddAttribute(8, "MultiSelection", false);
            builder.AddAttribute(9, "Variant", Variant.Outlined);
            builder.AddAttribute(10, "Adornment", Adornment.End);
            builder.AddAttribute(11, "AdornmentIcon", ContactsIcon);
            builder.AddAttribute(12, "Validation", new Func<long>(() => userDetailsDto.RoleId));
            builder.AddAttribute(13, "Value", userDetailsDto.RoleId);
            builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<long>(this, value => { userDetailsDto.RoleId = value; }));
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(selectBuilder =>
            {
                // Before OnInitializedAsync finishes, RolesDtos is still the empty array, so the
                // select has no items. Once the awaits complete the component re-renders and lists
                // each role by Id, with RoleName as its text.
                foreach (var role in RolesDtos)
                {
                    selectBuilder.OpenComponent<MudSelectItem<long>>(0);
                    selectBuilder.AddAttribute(1, "Value", role.Id);
                    selectBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(0, role.RoleName)));
                    selectBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();

            AddTextField(builder, 16, "Email", BusinessIcon, userDetailsDto.Email, value => { userDetailsDto.Email = value; });
            // The expression identifies the model and property. Messages appear only for errors
            // the DataAnnotationsValidator records against Email.
            AddValidationMessage(builder, 17, () => userDetailsDto.Email);

            AddPasswordField(builder, 18, "Password", BusinessIcon, userDetailsDto.Password, value => { userDetailsDto.Password = value; });
            AddValidationMessage(builder, 19, () => userDetailsDto.Password);

            builder.OpenComponent<MudCheckBox<bool>>(20);
            builder.AddAttribute(21, "Label", "Active");
            builder.AddAttribute(22, "Value", userDetailsDto.IsActive);
            builder.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { userDetailsDto.IsActive = value; }));
            builder.CloseComponent();
        }

        private void BuildPasswordFields(RenderTreeBuilder builder)
        {
            AddPasswordField(builder, 0, "Confirm Password", ContactsIcon, userDetailsDto.ConfirmPassword, value => { userDetailsDto.ConfirmPassword = value; });
            AddValidationMessage(builder, 1, () => userDetailsDto.ConfirmPassword);

            AddPasswordField(builder, 2, "Old Password", ContactsIcon, userDetailsDto.OldPassword, value => { userDetailsDto.OldPassword = value; });

            // RoleId is also bound here as a three-line long text field. It shares its state with
            // the role select, so a change in either one shows in the other on the next render.
            AddTextField(builder, 3, "Role", TagIcon, userDetailsDto.RoleId, value => { userDetailsDto.RoleId = value; }, 3);
            AddValidationMessage(builder, 4, () => userDetailsDto.RoleId);
        }

        private void BuildButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "Size", Size.Small);
            builder.AddAttribute(2, "Variant", Variant.Filled);
            builder.AddAttribute(3, "Color", Color.Secondary);
            // Cancel is wired through OnClick rather than submit, so it closes the dialog without
            // running form validation.
            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, "Cancel")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(6);
            builder.AddAttribute(7, "Size", Size.Small);
            builder.AddAttribute(8, "Variant", Variant.Filled);
            builder.AddAttribute(9, "Color", Color.Primary);
            // ButtonType.Submit makes the click submit the EditForm. OnValidSubmit runs only if
            // validation succeeds, and otherwise the messages are shown.
            builder.AddAttribute(10, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, "Ok")));
            builder.CloseComponent();
        }

        /// <summary>
        /// OpenRegion gives the inner frames their own sequence scope. That lets each call reuse
        /// the numbers 0 to 5, with the caller's sequence (0, 1, 2 in BuildRenderTree) telling the
        /// cells apart.
        /// </summary>
        private static void AddItem(RenderTreeBuilder builder, int sequence, int width, string cssClass, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 12);
            builder.AddAttribute(2, "sm", width);
            builder.AddAttribute(3, "md", width);
            // Leaving the attribute out when cssClass is null is fine, because skipping sequence 4
            // still keeps each number tied to a fixed source position.
            if (cssClass != null)
            {
                builder.AddAttribute(4, "Class", cssClass);
            }
            builder.AddAttribute(5, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// T comes from the bound property, so the Role field becomes MudTextField&lt;long&gt;
        /// while the others are MudTextField&lt;string&gt;.
        /// </summary>
        private void AddTextField<T>(RenderTreeBuilder builder, int sequence, string label, string icon, T value, Action<T> setValue, int? lines = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTextField<T>>(0);
            builder.AddAttribute(1, "Label", label);
            builder.AddAttribute(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "Adornment", Adornment.End);
            builder.AddAttribute(4, "AdornmentIcon", icon);
            // Only the Role field passes a line count (3), so every other field falls back to
            // MudTextField's default.
            if (lines.HasValue)
            {
                builder.AddAttribute(5, "Lines", lines.Value);
            }
            builder.AddAttribute(6, "Value", value);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<T>(this, setValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void AddPasswordField<T>(RenderTreeBuilder builder, int sequence, string label, string icon, T value, Action<T> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTextField<T>>(0);
            builder.AddAttribute(1, "Label", label);
            builder.AddAttribute(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "Adornment", Adornment.End);
            builder.AddAttribute(4, "AdornmentIcon", icon);
            // This differs from AddTextField only by setting InputType.Password, which masks the
            // typed text, and by having no Lines option.
            builder.AddAttribute(5, "InputType", InputType.Password);
            builder.AddAttribute(6, "Value", value);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<T>(this, setValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Like the field helpers, it is wrapped in a region so its fixed inner sequence numbers
        /// cannot clash with the caller's numbering.
        /// </summary>
        private static void AddValidationMessage<T>(RenderTreeBuilder builder, int sequence, Expression<Func<T>> field)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ValidationMessage<T>>(0);
            builder.AddAttribute(1, "For", field);
            // ValidationMessage has no style parameter, so this lowercase attribute is captured as
            // an unmatched attribute and applied to the rendered message element.
            builder.AddAttribute(2, "style", "color:red");
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
