/*
 * Builds, in code rather than markup, a MudBlazor dialog form for editing a license record: a text
 * field for EncryptA, a date picker for EncryptB and an Active switch. Each input writes straight
 * into the licenseMasterDto parameter through its change callback, so the object the caller passed
 * is edited in place. BuildRenderTree nests the dialog, an EditForm with data-annotation
 * validation, a grid, and then the field and button items. Ok submits the form and closes the
 * dialog with the dto as its result only when validation passes, while Cancel closes it as
 * canceled.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using Constants = NORDADEX.Shared.Constants;

namespace NORDADEX.Client.Pages.Masters.LicenseMaster
{
    [Authorize()]
    public class AddOrUpdate : ComponentBase
    {
        /// <summary>
        /// SVG inner markup handed to the date picker as its end adornment icon.
        /// </summary>
        private const string CalendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";

        [Inject] private HttpClientBase? httpContext { get; set; }
        [Inject] private HttpClientBase? httpClient { get; set; }

        /// <summary>
        /// Supplied by the dialog service when this component is shown as a dialog. Cancel and
        /// OnValidSubmit both call into it, so it is null if the component is rendered outside a
        /// dialog.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

        private MudTimePicker TimePicket { get; set; } = new MudTimePicker();
        /// <summary>
        /// Edited in place and returned as the dialog result. It is also the EditForm model, so the
        /// validation attributes on its type decide whether Ok closes the dialog.
        /// </summary>
        [Parameter] public LicenseMasterDto licenseMasterDto { get; set; } = new LicenseMasterDto();
        [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        /// <summary>
        /// Fed to the date picker's ReadOnly attribute.
        /// </summary>
        private bool ReadOnly { get; set; } = false;

        #region Layout

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            // The dialog content is a method group cast to RenderFragment, so it renders with its
            // own builder and its sequence numbers start again at 0.
            builder.AddAttribute(1, "DialogContent", (RenderFragment)RenderDialogContent);
            builder.CloseComponent();
        }

        private void RenderDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "Model", licenseMasterDto);
            // EditForm calls this only after the validator reports no errors. An invalid submit
            // keeps the dialog open and shows the messages.
            builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            // The form's EditContext argument is ignored, and every render returns the same field
            // fragment.
            builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
            builder.CloseComponent();
        }

        private void RenderFormContent(RenderTreeBuilder builder)
        {
            // Registers data-annotation validation on the EditForm's context. Without it,
            // OnValidSubmit would fire with no checks at all.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenComponent<MudGrid>(1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
            {
                // Both items write into the same grid builder, so the buttons use sequence numbers
                // from 100 upward to stay distinct from the fields item's 0 to 4.
                RenderFieldsItem(grid);
                RenderButtonsItem(grid);
            }));
            builder.CloseComponent();
        }

        private void RenderFieldsItem(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 12);
            builder.AddAttribute(2, "sm", 12);
            builder.AddAttribute(3, "md", 12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudStack>(0);
                item.AddAttribute(1, "Spacing", 0);
                item.AddAttribute(2, "Class", "flex gap-1 flex-col mb-4");
                item.AddAttribute(3, "ChildContent", (RenderFragment)RenderFields);
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudHidden>(0);
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<string>>(10);
            builder.AddAttribute(11, "Margin", Margin.Dense);
            builder.AddAttribute(12, "Label", "EncryptA");
            builder.AddAttribute(13, "Variant", Variant.Outlined);
            // The value is bound one way and paired with a ValueChanged setter, so each change
            // reaches the dto at once, before Ok or Cancel is pressed.
            builder.AddAttribute(14, "Value", licenseMasterDto.EncryptA);
            builder.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => licenseMasterDto.EncryptA = value));
            builder.CloseComponent();

            builder.OpenComponent<ValidationMessage<string>>(20);
            // Points the message at the same property, so its data-annotation errors appear under
            // the text field.
            builder.AddAttribute(21, "For", (Expression<Func<string>>)(() => licenseMasterDto.EncryptA));
            builder.AddAttribute(22, "style", "color:red");
            builder.CloseComponent();

            builder.OpenComponent<MudDatePicker>(30);
            builder.AddAttribute(31, "PickerVariant", PickerVariant.Dialog);
            builder.AddAttribute(32, "Margin", Margin.Dense);
            builder.AddAttribute(33, "Variant", Variant.Outlined);
            builder.AddAttribute(34, "Adornment", Adornment.End);
            builder.AddAttribute(35, "AdornmentIcon", CalendarIcon);
            builder.AddAttribute(36, "Label", "EncryptB");
            builder.AddAttribute(37, "Editable", true);
            builder.AddAttribute(38, "DateFormat", "dd/MM/yyyy");
            // Date is only read from the dto here. The value is written back through TextChanged
            // and DateChanged.
            builder.AddAttribute(39, "Date", licenseMasterDto.EncryptB);
            // Text typed into the picker goes through DateChanged, which parses it against the
            // shared format list rather than the display format set above.
            builder.AddAttribute(40, "TextChanged", EventCallback.Factory.Create<string>(this, DateChanged));
            builder.AddAttribute(41, "Color", Color.Warning);
            builder.AddAttribute(42, "ReadOnly", ReadOnly);
            builder.CloseComponent();

            builder.OpenComponent<MudSwitch<bool>>(50);
            builder.AddAttribute(51, "Label", "Active");
            builder.AddAttribute(52, "Color", Color.Success);
            builder.AddAttribute(53, "UncheckedColor", Color.Error);
            builder.AddAttribute(54, "Value", licenseMasterDto.IsActive);
            builder.AddAttribute(55, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => licenseMasterDto.IsActive = value));
            builder.CloseComponent();
        }

        private void RenderButtonsItem(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(100);
            builder.AddAttribute(101, "xs", 12);
            builder.AddAttribute(102, "sm", 12);
            builder.AddAttribute(103, "md", 12);
            builder.AddAttribute(104, "Class", "d-flex justify-center mb-2");
            builder.AddAttribute(105, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudButton>(0);
                item.AddAttribute(1, "Size", Size.Small);
                item.AddAttribute(2, "Variant", Variant.Filled);
                item.AddAttribute(3, "Color", Color.Secondary);
                item.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                item.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Cancel")));
                item.CloseComponent();

                item.OpenComponent<MudButton>(10);
                item.AddAttribute(11, "Size", Size.Small);
                item.AddAttribute(12, "Variant", Variant.Filled);
                item.AddAttribute(13, "Color", Color.Primary);
                // This is a submit button rather than an OnClick handler, so Ok goes through
                // EditForm validation before OnValidSubmit runs.
                item.AddAttribute(14, "ButtonType", ButtonType.Submit);
                item.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Ok")));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        #endregion Layout

        #region Button-Methods

        /// <summary>
        /// Closes with a canceled result. Edits already written into the dto stay on that object.
        /// </summary>
        private void Cancel() => MudDialog.Cancel();

        #endregion Button-Methods

        //============================Date======================//


        public void DateChanged(string value)
        {
            // Parsing is exact and culture-invariant and accepts text matching any of the shared
            // format strings. Text that matches none of them, such as an empty or partly typed
            // entry, leaves EncryptB at its previous value instead of clearing it.
            if (DateTime.TryParseExact(value, NORDADEX.Shared.Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var result))
            {
                licenseMasterDto.EncryptB = result;
            }
        }

        bool success;
        private bool accountTypeDisable = false;

        /// <summary>
        /// Reached only after validation passes. It hands back the same dto instance, wrapped as
        /// the Ok result of the dialog.
        /// </summary>
        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(licenseMasterDto));
        }

        protected override async Task OnInitializedAsync()
        {
        }
    }
}
