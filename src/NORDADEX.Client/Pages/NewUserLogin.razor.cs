/*
 * Builds a MudBlazor dialog by hand with RenderTreeBuilder: an edit form over an
 * AccountSetupRequest, with a column of labelled text fields and a Cancel and an Ok button. Each
 * field writes straight back into the accountSetupRequest parameter through its ValueChanged
 * callback, and a DataAnnotationsValidator checks the model when the form is submitted. A valid
 * submit closes the cascaded dialog with an Ok result carrying that same request object, and
 * Cancel closes it without one. Both paths depend on the MudDialogInstance cascade, so the
 * component has to be hosted as a dialog.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Newtonsoft.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.ViewModels;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
namespace NORDADEX.Client.Pages
{
    [Authorize]
    public class NewUserLogin : ComponentBase
    {
        /// <summary>
        /// Supplied by the enclosing dialog host, and used by both Cancel and OnValidSubmit to
        /// close the dialog.
        /// </summary>
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }
        private bool success;
        bool accountTypeDisable = false;

        /// <summary>
        /// Sequence numbers are hard-coded and rise through the tree so the renderer's diff can
        /// match each call site between renders. Each number marks one fixed position and must not
        /// be computed at runtime.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<EditForm>(2);
                dialog.AddAttribute(3, "Model", accountSetupRequest);
                dialog.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                // EditForm's ChildContent is a RenderFragment<EditContext>, so this lambda takes
                // the form's context and returns the fragment that renders it.
                dialog.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    // The validator has to sit inside the EditForm to attach to its cascaded
                    // EditContext. Without it, submit would reach OnValidSubmit with no
                    // data-annotation checks.
                    form.OpenComponent<DataAnnotationsValidator>(6);
                    form.CloseComponent();

                    form.OpenComponent<MudGrid>(8);
                    form.AddAttribute(9, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(10);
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
                                stack.AddAttribute(20, "T", "long");
                                stack.AddAttribute(21, "Value", accountSetupRequest.Id);
                                stack.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<long>(this, (long value) => accountSetupRequest.Id = value));
                                stack.CloseComponent();

                                // The calls are spaced 11 apart: CompanyName gets 24,
                                // ContactPerson 35, and so on up to Password at 112. The next
                                // sequence used after these is 123. AddTextField wraps its content
                                // in a region, so only these outer numbers need to be distinct.
                                AddTextField(stack, 24, "CompanyName", accountSetupRequest.CompanyName, value => accountSetupRequest.CompanyName = value, () => accountSetupRequest.CompanyName);
                                AddTextField(stack, 35, "ContactPerson", accountSetupRequest.ContactPerson, value => accountSetupRequest.ContactPerson = value, () => accountSetupRequest.ContactPerson);
                                AddTextField(stack, 46, "Address1", accountSetupRequest.Address1, value => accountSetupRequest.Address1 = value, () => accountSetupRequest.Address1);
                                AddTextField(stack, 57, "Address2", accountSetupRequest.Address2, value => accountSetupRequest.Address2 = value, () => accountSetupRequest.Address2);
                                AddTextField(stack, 68, "Address3", accountSetupRequest.Address3, value => accountSetupRequest.Address3 = value, () => accountSetupRequest.Address3);
                                AddTextField(stack, 79, "Gst", accountSetupRequest.Gst, value => accountSetupRequest.Gst = value, () => accountSetupRequest.Gst);
                                AddTextField(stack, 90, "EmailId", accountSetupRequest.EmailId, value => accountSetupRequest.EmailId = value, () => accountSetupRequest.EmailId);
                                AddTextField(stack, 101, "MobileNo", accountSetupRequest.MobileNo, value => accountSetupRequest.MobileNo = value, () => accountSetupRequest.MobileNo);
                                // AddTextField recognises this exact label and renders the field
                                // as a masked password input.
                                AddTextField(stack, 112, "Password", accountSetupRequest.Password, value => accountSetupRequest.Password = value, () => accountSetupRequest.Password);
                            }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();

                        grid.OpenComponent<MudItem>(123);
                        grid.AddAttribute(124, "xs", 12);
                        grid.AddAttribute(125, "sm", 12);
                        grid.AddAttribute(126, "md", 12);
                        grid.AddAttribute(127, "Class", "d-flex justify-center mb-2");
                        grid.AddAttribute(128, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<MudButton>(129);
                            buttons.AddAttribute(130, "Size", Size.Small);
                            buttons.AddAttribute(131, "Variant", Variant.Filled);
                            buttons.AddAttribute(132, "Color", Color.Secondary);
                            // This button has no Submit type, so clicking it skips form validation
                            // and calls Cancel directly.
                            buttons.AddAttribute(133, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                            buttons.AddAttribute(134, "ChildContent", (RenderFragment)(text => text.AddContent(135, "Cancel")));
                            buttons.CloseComponent();

                            buttons.OpenComponent<MudButton>(137);
                            buttons.AddAttribute(138, "Size", Size.Small);
                            buttons.AddAttribute(139, "Variant", Variant.Filled);
                            buttons.AddAttribute(140, "Color", Color.Primary);
                            // Submit makes EditForm validate the model first. OnValidSubmit runs
                            // only if validation passes; otherwise the field messages show and the
                            // dialog stays open.
                            buttons.AddAttribute(141, "ButtonType", ButtonType.Submit);
                            buttons.AddAttribute(142, "ChildContent", (RenderFragment)(text => text.AddContent(143, "Ok")));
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
        /// Renders one text field followed by its validation message. The region gives the call its
        /// own sequence space, so the inner numbers 0 to 9 are reused safely on every call. The
        /// field expression has to name a property of the form's model, or ValidationMessage has
        /// nothing to look up.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> setValue, Expression<Func<string>> field)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddAttribute(1, "Margin", Margin.Dense);
            builder.AddAttribute(2, "Label", label);
            builder.AddAttribute(3, "Variant", Variant.Outlined);
            builder.AddAttribute(4, "Value", value);
            // Because the callback is created with this component as receiver, the component
            // re-renders after each change, so the new value flows back in through value.
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            // Masking depends only on the label text. A field labelled anything other than exactly
            // "Password" renders as plain text.
            builder.AddAttribute(6, "InputType", label == "Password" ? InputType.Password : InputType.Text);
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(7);
            builder.AddAttribute(8, "For", field);
            builder.AddAttribute(9, "style", "color:red");
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void Cancel()
        {
            MudDialog.Cancel();
        }
      
        private void OnValidSubmit(EditContext context)
        {
            // Sets the flag and re-renders before closing.
            success = true;
            StateHasChanged();
            // Passes back the same instance the caller supplied as a parameter, so the caller sees
            // every edit both on its own object and in the result data.
            MudDialog.Close(DialogResult.Ok(accountSetupRequest));
        }

        protected override async Task OnInitializedAsync()
        {
            // Reads Id without using the result. If a parent passes null for accountSetupRequest,
            // initialization throws here.
            _ = accountSetupRequest.Id;
        }
        [Inject] HttpClientBase httpContext { get; set; }
        [Inject] HttpClientBase httpClient { get; set; }

        /// <summary>
        /// Falls back to a fresh empty request when no parameter is given. Field edits mutate
        /// whichever instance is bound.
        /// </summary>
        [Parameter] public AccountSetupRequest accountSetupRequest { get; set; } = new AccountSetupRequest();
        [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
    }
}
