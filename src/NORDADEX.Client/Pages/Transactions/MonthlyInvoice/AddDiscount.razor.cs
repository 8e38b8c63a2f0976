/*
 * Shows a dialog that lets the user record a discount voucher against one monthly invoice detail,
 * and hands the filled voucher back to whoever opened the dialog. OnInitializedAsync first copies
 * the invoice's ids, end date and closing balance into VoucherDTO and fixes its entry type,
 * voucher type and code. BuildRenderTree then builds the markup by hand: a MudDialog holding an
 * EditForm bound to VoucherDTO, the input fields from BuildFields, the buttons from BuildButtons
 * and a loading overlay. Each field's change callback writes straight back into VoucherDTO. A
 * valid submit closes the dialog with that same object as its result, while Cancel closes it with
 * no result.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using MudBlazor;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using Microsoft.AspNetCore.Http;
using NORDADEX.Client.Services;
namespace NORDADEX.Client.Pages.Transactions.MonthlyInvoice
{
    [Authorize]
    public class AddDiscount : ComponentBase
    {
        /// <summary>
        /// SVG markup strings used as field adornment icons; AmountIcon is shared by the numeric
        /// field and every read-only text field.
        /// </summary>
        private const string AmountIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 8h2v8H5zm7 0H9c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4zm7-6h-3c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4z\"/><path d=\"M4 6h16v12H4z\" fill=\"none\"/><path d=\"M2 4v16h20V4H2zm2 14V6h16v12H4z\"/>";
        private const string CalendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";
        private const string ContactIcon = "<path d=\"M0 0h24v24H0zm0 0h24v24H0zm0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 0H4v2h16V0zM4 24h16v-2H4v2zM20 4H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zm-8 2.75c1.24 0 2.25 1.01 2.25 2.25s-1.01 2.25-2.25 2.25S9.75 10.24 9.75 9 10.76 6.75 12 6.75zM17 17H7v-1.5c0-1.67 3.33-2.5 5-2.5s5 .83 5 2.5V17z\"/>";

        /// <summary>
        /// The invoice detail this discount is for; its values seed VoucherDTO and bound the date
        /// picker, and the default instance keeps the page from hitting null when no parameter is
        /// passed.
        /// </summary>
        [Parameter]
        public CenteringInvoiceDetails CenteringInvoiceDetails { get; set; } = new CenteringInvoiceDetails();

        [Inject] HttpClientBase httpContext { get; set; }

        /// <summary>
        /// Model of the EditForm and the object returned to the caller on OK; every input writes
        /// its changes into it.
        /// </summary>
        public VoucherDTO VoucherDTO { get; set; } = new VoucherDTO();

        /// <summary>
        /// Supplied by the hosting MudBlazor dialog; both Cancel and OnValidSubmit close the dialog
        /// through it.
        /// </summary>
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }
        /// <summary>
        /// Receives the date picker's raw text and tries each pattern in
        /// Shared.Constants.DateFormats with the invariant culture; text that matches none, such as
        /// a half-typed date, leaves VoucherDate unchanged.
        /// </summary>
        public void DateChanged(string value)
        {
            if (DateTime.TryParseExact(value, NORDADEX.Shared.Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime result))
            {
                VoucherDTO.VoucherDate = result;
            }
        }
        /// <summary>
        /// Closes the dialog as cancelled, so the caller receives no voucher.
        /// </summary>
        private void Cancel() => MudDialog.Cancel();
        bool success;
        string button = "Save";
        bool isVisible;
        bool isReadOnly;
        /// <summary>
        /// EditForm calls this only after DataAnnotationsValidator finds no errors; the dialog
        /// closes with an Ok result carrying the same VoucherDTO instance the fields have been
        /// editing.
        /// </summary>
        private void OnValidSubmit(EditContext context)
        {
            isVisible = true;
            success = true;
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(VoucherDTO));
            
        }
        /// <summary>
        /// Runs before the first render, so the form opens already filled: the date defaults to the
        /// end of the invoice period and the amount to its closing balance.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {           
            isVisible = true;           
            VoucherDTO.CenteringInvoiceDetailId = CenteringInvoiceDetails.Id;
            VoucherDTO.CustomerId = CenteringInvoiceDetails.CustomerId;
            VoucherDTO.SiteLocationId = CenteringInvoiceDetails.SiteLocationId;
            VoucherDTO.VoucherDate = CenteringInvoiceDetails.ToDate;
            VoucherDTO.Amount = CenteringInvoiceDetails.ClosingBalance;
            VoucherDTO.IsMonthlyBill = true;
            // These three values must equal the single item values offered by the locked selects
            // in BuildFields, since those selects are disabled and cannot change them.
            VoucherDTO.DrCr = "Dr";
            VoucherDTO.Type = "CDC";
            VoucherDTO.Code = "Discount";
            // Hides the overlay again once the defaults are in place.
            isVisible = false;
            StateHasChanged();
            
            
        }

        /// <summary>
        /// Nested fragments each start their own sequence numbering at 0; the numbers are fixed per
        /// call site so the renderer can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<EditForm>(0);
                dialog.AddAttribute(1, "Model", VoucherDTO);
                dialog.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                // The EditContext argument goes unused; fields bind to VoucherDTO directly and
                // validation messages find the context through cascading.
                dialog.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    // Turns on data-annotation validation for VoucherDTO; the ValidationMessage
                    // entries added in BuildFields show its errors.
                    form.OpenComponent<DataAnnotationsValidator>(0);
                    form.CloseComponent();

                    form.OpenComponent<MudGrid>(1);
                    form.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(0);
                        grid.AddAttribute(1, "xs", 12);
                        grid.AddAttribute(2, "sm", 12);
                        grid.AddAttribute(3, "md", 12);
                        grid.AddAttribute(4, "ChildContent", (RenderFragment)BuildFields);
                        grid.CloseComponent();

                        grid.OpenComponent<MudItem>(5);
                        grid.AddAttribute(6, "xs", 12);
                        grid.AddAttribute(7, "sm", 12);
                        grid.AddAttribute(8, "md", 12);
                        grid.AddAttribute(9, "Class", "d-flex justify-center mb-2");
                        grid.AddAttribute(10, "ChildContent", (RenderFragment)BuildButtons);
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();

                    // Spinner overlay shown while isVisible is true; Absolute keeps it inside the
                    // form area rather than covering the whole page.
                    form.OpenComponent<MudOverlay>(3);
                    form.AddAttribute(4, "Visible", isVisible);
                    form.AddAttribute(5, "DarkBackground", true);
                    form.AddAttribute(6, "Absolute", true);
                    form.AddAttribute(7, "ChildContent", (RenderFragment)(overlay =>
                    {
                        overlay.OpenComponent<MudProgressCircular>(0);
                        overlay.AddAttribute(1, "Color", Color.Secondary);
                        overlay.AddAttribute(2, "Indeterminate", true);
                        overlay.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Helper calls wrap their frames in a region, so their inner sequence numbers restart at 0
        /// without clashing with the numbers used here.
        /// </summary>
        private void BuildFields(RenderTreeBuilder fields)
        {
            fields.OpenComponent<MudHidden>(0);
            fields.AddAttribute(1, "T", "long");
            fields.AddAttribute(2, "Value", VoucherDTO.Id);
            fields.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<long>(this, value => { VoucherDTO.Id = value; }));
            fields.CloseComponent();

            // A null DraftCode is shown as an empty field.
            AddReadOnlyTextField(fields, 4, "Bill No", CenteringInvoiceDetails.DraftCode ?? "");
            // Shows the invoice period as two day-month-year dates with dashes, joined by " / ".
            AddReadOnlyTextField(fields, 5, "Dates", CenteringInvoiceDetails.FromDate.ToString("dd-MM-yyyy") + " / " + CenteringInvoiceDetails.ToDate.ToString("dd-MM-yyyy"));

            fields.OpenComponent<MudDatePicker>(6);
            fields.AddAttribute(7, "PickerVariant", PickerVariant.Dialog);
            fields.AddAttribute(8, "Margin", Margin.Dense);
            fields.AddAttribute(9, "Variant", Variant.Outlined);
            fields.AddAttribute(10, "Adornment", Adornment.End);
            fields.AddAttribute(11, "AdornmentIcon", CalendarIcon);
            fields.AddAttribute(12, "Label", "Voucher Date");
            fields.AddAttribute(13, "Editable", true);
            fields.AddAttribute(14, "DateFormat", "dd/MM/yyyy");
            // Min and max limit picks to the invoice period, and typed text reaches VoucherDTO
            // through DateChanged.
            fields.AddAttribute(15, "Date", (DateTime?)VoucherDTO.VoucherDate);
            fields.AddAttribute(16, "TextChanged", EventCallback.Factory.Create<string>(this, DateChanged));
            fields.AddAttribute(17, "MinDate", (DateTime?)CenteringInvoiceDetails.FromDate);
            fields.AddAttribute(18, "MaxDate", (DateTime?)CenteringInvoiceDetails.ToDate);
            fields.CloseComponent();

            // Each locked select is disabled and offers one item, so it only displays the value
            // set in OnInitializedAsync; only Payment Mode is marked required.
            AddLockedSelect(fields, 19, "Type of Vouchers", () => VoucherDTO.DrCr, value => { VoucherDTO.DrCr = value; }, "Dr", "Debit/Payment", false);
            AddLockedSelect(fields, 20, "Select Voucher", () => VoucherDTO.Type, value => { VoucherDTO.Type = value; }, "CDC", "Discount (Db)", false);
            AddValidationMessage(fields, 21, () => VoucherDTO.Type);
            AddLockedSelect(fields, 22, "Payment Mode", () => VoucherDTO.Code, value => { VoucherDTO.Code = value; }, "Discount", " Discount", true);

            // Displays the outstanding balance next to the editable payment amount, which starts
            // at the same value.
            AddReadOnlyTextField(fields, 23, "Bill Balance Amount", CenteringInvoiceDetails.ClosingBalance);

            fields.OpenComponent<MudNumericField<decimal>>(24);
            fields.AddAttribute(25, "Margin", Margin.Dense);
            fields.AddAttribute(26, "Label", "Payment Amount");
            fields.AddAttribute(27, "Variant", Variant.Outlined);
            fields.AddAttribute(28, "Adornment", Adornment.End);
            fields.AddAttribute(29, "AdornmentIcon", AmountIcon);
            fields.AddAttribute(30, "Value", VoucherDTO.Amount);
            // The edited amount goes straight into VoucherDTO, and the validation message below
            // reports errors for that property.
            fields.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => { VoucherDTO.Amount = value; }));
            fields.CloseComponent();
            AddValidationMessage(fields, 32, () => VoucherDTO.Amount);

            fields.OpenComponent<MudTextField<string>>(33);
            fields.AddAttribute(34, "Margin", Margin.Dense);
            fields.AddAttribute(35, "Label", "Narration");
            fields.AddAttribute(36, "Variant", Variant.Outlined);
            fields.AddAttribute(37, "Adornment", Adornment.End);
            fields.AddAttribute(38, "AdornmentIcon", ContactIcon);
            fields.AddAttribute(39, "Lines", 3);
            fields.AddAttribute(40, "Value", VoucherDTO.Narration);
            fields.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { VoucherDTO.Narration = value; }));
            fields.CloseComponent();
            AddValidationMessage(fields, 42, () => VoucherDTO.Narration);
        }

        /// <summary>
        /// Cancel closes the dialog directly, while Ok is a submit button with no click handler, so
        /// it runs EditForm validation and reaches OnValidSubmit only when that passes.
        /// </summary>
        private void BuildButtons(RenderTreeBuilder buttons)
        {
            buttons.OpenComponent<MudButton>(0);
            buttons.AddAttribute(1, "Size", Size.Small);
            buttons.AddAttribute(2, "Variant", Variant.Filled);
            buttons.AddAttribute(3, "Color", Color.Secondary);
            buttons.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            buttons.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Cancel")));
            buttons.CloseComponent();

            buttons.OpenComponent<MudButton>(6);
            buttons.AddAttribute(7, "Size", Size.Small);
            buttons.AddAttribute(8, "Variant", Variant.Filled);
            buttons.AddAttribute(9, "Color", Color.Primary);
            buttons.AddAttribute(10, "ButtonType", ButtonType.Submit);
            buttons.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Ok")));
            buttons.CloseComponent();
        }

        /// <summary>
        /// Generic so the same helper renders both string and decimal values as a read-only
        /// MudTextField of the matching type.
        /// </summary>
        private static void AddReadOnlyTextField<T>(RenderTreeBuilder builder, int sequence, string label, T value)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTextField<T>>(0);
            builder.AddAttribute(1, "Margin", Margin.Dense);
            builder.AddAttribute(2, "Label", label);
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "Variant", Variant.Outlined);
            builder.AddAttribute(5, "Adornment", Adornment.End);
            builder.AddAttribute(6, "AdornmentIcon", AmountIcon);
            builder.AddAttribute(7, "ReadOnly", true);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// getValue is read at each render for the shown value, and setValue is wrapped as the
        /// change callback; when required is false the Required frame is skipped, which is allowed
        /// because every other frame keeps its fixed sequence number.
        /// </summary>
        private void AddLockedSelect(RenderTreeBuilder builder, int sequence, string label, Func<string> getValue, Action<string> setValue, string itemValue, string itemText, bool required)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudSelect<string>>(0);
            builder.AddAttribute(1, "Margin", Margin.Dense);
            builder.AddAttribute(2, "Label", label);
            builder.AddAttribute(3, "MultiSelection", false);
            builder.AddAttribute(4, "Variant", Variant.Outlined);
            builder.AddAttribute(5, "Adornment", Adornment.End);
            builder.AddAttribute(6, "AdornmentIcon", ContactIcon);
            builder.AddAttribute(7, "Validation", getValue);
            if (required)
            {
                builder.AddAttribute(8, "Required", true);
            }
            builder.AddAttribute(9, "Disabled", true);
            builder.AddAttribute(10, "Value", getValue());
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<MudSelectItem<string>>(0);
                items.AddAttribute(1, "Value", itemValue);
                items.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, itemText)));
                items.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The field is passed as an expression so ValidationMessage can find the matching model
        /// property on the cascaded EditContext and show only its messages, in red.
        /// </summary>
        private static void AddValidationMessage<T>(RenderTreeBuilder builder, int sequence, Expression<Func<T>> field)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ValidationMessage<T>>(0);
            builder.AddAttribute(1, "For", field);
            builder.AddAttribute(2, "style", "color:red");
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
