/*
 * Shows a dialog for recording a payment voucher against a monthly centering invoice, and hands
 * the filled voucher back to whoever opened it. OnInitializedAsync copies the invoice's id,
 * customer, site, end date and closing balance into VoucherDTO and sets the debit side, voucher
 * kind and a cash payment mode. The markup is built by hand in C#. A MudDialog wraps an EditForm
 * bound to VoucherDTO, and its grid holds read-only invoice fields, editable voucher fields and
 * Cancel/Ok buttons. The editable fields write into VoucherDTO through ValueChanged callbacks. A
 * valid submit closes the dialog with VoucherDTO as the result data, and Cancel closes it with no
 * data.
 */
using MudBlazor;
using Microsoft.JSInterop;
using NORDADEX.Shared;
using NORDADEX.Shared.Models;
using NORDADEX.Client.Pages.Masters.Units;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using Microsoft.JSInterop.Infrastructure;
using System.Net.Http.Json;
using System.Text.Json;
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Newtonsoft.Json;
using System.Reflection.Metadata;

namespace NORDADEX.Client.Pages.Transactions.MonthlyGSTInvoice
{
    [Authorize]
    public class AddPayment : ComponentBase
    {
        /// <summary>
        /// Raw SVG path markup, passed as AdornmentIcon strings to the fields in BuildFields.
        /// </summary>
        private const string MoneyIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 8h2v8H5zm7 0H9c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4zm7-6h-3c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4z\"/><path d=\"M4 6h16v12H4z\" fill=\"none\"/><path d=\"M2 4v16h20V4H2zm2 14V6h16v12H4z\"/>";
        private const string CalendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";
        private const string ContactIcon = "<path d=\"M0 0h24v24H0zm0 0h24v24H0zm0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 0H4v2h16V0zM4 24h16v-2H4v2zM20 4H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zm-8 2.75c1.24 0 2.25 1.01 2.25 2.25s-1.01 2.25-2.25 2.25S9.75 10.24 9.75 9 10.76 6.75 12 6.75zM17 17H7v-1.5c0-1.67 3.33-2.5 5-2.5s5 .83 5 2.5V17z\"/>";

        private bool success;
        /// <summary>
        /// Controls the MudOverlay spinner in BuildForm. It is turned on and off in
        /// OnInitializedAsync and turned on again in OnValidSubmit just before the dialog closes.
        /// </summary>
        private bool isVisible;
        private string button = "Save";
        private bool isReadOnly;

       /// <summary>
       /// This is the form model and also the object returned when the dialog closes. It is not a
       /// [Parameter], so it always starts as a fresh instance and gets its values in
       /// OnInitializedAsync.
       /// </summary>
       public VoucherDTO VoucherDTO { get; set;}= new(); 
        /// <summary>
        /// The invoice being paid. It supplies the read-only display values, the voucher defaults
        /// and the date picker's MinDate/MaxDate range.
        /// </summary>
        [Parameter]
        public CenteringInvoiceDetails CenteringInvoiceDetails { get; set; } = new();


        /// <summary>
        /// Cancel and OnValidSubmit both close through this instance, so the component works only
        /// when it is opened through MudBlazor's dialog service, which cascades it.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = default!;
        [Inject] HttpClientBase httpContext { get; set; } = default!;

        /// <summary>
        /// Each RenderFragment gets its own builder, so every Build method numbers its sequence
        /// from 0. Within one builder the numbers must stay unique and in source order for Blazor's
        /// diffing to match elements across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)BuildDialogContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// OnValidSubmit fires only after the DataAnnotationsValidator rendered in BuildForm
        /// passes. The ChildContent lambda ignores the EditContext it receives and always renders
        /// BuildForm.
        /// </summary>
        private void BuildDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "Model", VoucherDTO);
            builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => BuildForm));
            builder.CloseComponent();
        }

        /// <summary>
        /// The validator is rendered first, followed by a grid with two full-width rows (fields,
        /// then buttons) and an overlay that covers the form while isVisible is true.
        /// </summary>
        private void BuildForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenComponent<MudGrid>(1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<MudItem>(0);
                gridBuilder.AddAttribute(1, "xs", 12);
                gridBuilder.AddAttribute(2, "sm", 12);
                gridBuilder.AddAttribute(3, "md", 12);
                gridBuilder.AddAttribute(4, "ChildContent", (RenderFragment)BuildFields);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<MudItem>(5);
                gridBuilder.AddAttribute(6, "xs", 12);
                gridBuilder.AddAttribute(7, "sm", 12);
                gridBuilder.AddAttribute(8, "md", 12);
                gridBuilder.AddAttribute(9, "Class", "d-flex justify-center mb-2");
                gridBuilder.AddAttribute(10, "ChildContent", (RenderFragment)BuildButtons);
                gridBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // Sequence numbers 3–7 follow on from the grid's 0–2 in this same builder. The numbers
            // inside the grid lambda belong to the grid's own builder and do not clash with these.
            builder.OpenComponent<MudOverlay>(3);
            builder.AddAttribute(4, "Visible", isVisible);
            builder.AddAttribute(5, "DarkBackground", true);
            builder.AddAttribute(6, "Absolute", true);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(overlayBuilder =>
            {
                overlayBuilder.OpenComponent<MudProgressCircular>(0);
                overlayBuilder.AddAttribute(1, "Color", Color.Secondary);
                overlayBuilder.AddAttribute(2, "Indeterminate", true);
                overlayBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The sequence numbers run on from 0 to 102 across all fields. A new field needs fresh
        /// numbers that keep this order, and renumbering an existing field makes Blazor rebuild
        /// that element instead of updating it.
        /// </summary>
        private void BuildFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudHidden>(0);
            builder.AddAttribute(1, "T", "long");
            builder.AddAttribute(2, "Value", VoucherDTO.Id);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<long>(this, value => VoucherDTO.Id = value));
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<string>>(4);
            builder.AddAttribute(5, "Margin", Margin.Dense);
            builder.AddAttribute(6, "Label", "Bill No");
            // A null DraftCode is shown as an empty box rather than passing null to the field.
            builder.AddAttribute(7, "Value", CenteringInvoiceDetails.DraftCode ?? "");
            builder.AddAttribute(8, "Variant", Variant.Outlined);
            builder.AddAttribute(9, "Adornment", Adornment.End);
            builder.AddAttribute(10, "AdornmentIcon", MoneyIcon);
            builder.AddAttribute(11, "ReadOnly", true);
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<string>>(12);
            builder.AddAttribute(13, "Margin", Margin.Dense);
            builder.AddAttribute(14, "Label", "Dates");
            // Both invoice dates are shown in day-month-year form joined by " / " in one read-only
            // box. Because there is no ValueChanged, this box never writes back.
            builder.AddAttribute(15, "Value", CenteringInvoiceDetails.FromDate.ToString("dd-MM-yyyy") + " / " + CenteringInvoiceDetails.ToDate.ToString("dd-MM-yyyy"));
            builder.AddAttribute(16, "Variant", Variant.Outlined);
            builder.AddAttribute(17, "Adornment", Adornment.End);
            builder.AddAttribute(18, "AdornmentIcon", MoneyIcon);
            builder.AddAttribute(19, "ReadOnly", true);
            builder.CloseComponent();

            // Only TextChanged is wired, so VoucherDTO.VoucherDate changes only when the typed or
            // picked text parses in DateChanged. MinDate and MaxDate keep picks inside the invoice
            // period, and the default ToDate is the upper bound.
            builder.OpenComponent<MudDatePicker>(20);
            builder.AddAttribute(21, "PickerVariant", PickerVariant.Dialog);
            builder.AddAttribute(22, "Margin", Margin.Dense);
            builder.AddAttribute(23, "Variant", Variant.Outlined);
            builder.AddAttribute(24, "Adornment", Adornment.End);
            builder.AddAttribute(25, "AdornmentIcon", CalendarIcon);
            builder.AddAttribute(26, "Label", "Voucher Date");
            builder.AddAttribute(27, "Editable", true);
            builder.AddAttribute(28, "DateFormat", "dd/MM/yyyy");
            builder.AddAttribute(29, "Date", (DateTime?)VoucherDTO.VoucherDate);
            builder.AddAttribute(30, "TextChanged", EventCallback.Factory.Create<string>(this, DateChanged));
            builder.AddAttribute(31, "MinDate", (DateTime?)CenteringInvoiceDetails.FromDate);
            builder.AddAttribute(32, "MaxDate", (DateTime?)CenteringInvoiceDetails.ToDate);
            builder.CloseComponent();

            // This select is disabled and offers only "Dr", so the value fixed in
            // OnInitializedAsync is what gets submitted. That value must match the item's value
            // for the text to show.
            builder.OpenComponent<MudSelect<string>>(33);
            builder.AddAttribute(34, "Margin", Margin.Dense);
            builder.AddAttribute(35, "Label", "Type of Vouchers");
            builder.AddAttribute(36, "MultiSelection", false);
            builder.AddAttribute(37, "Variant", Variant.Outlined);
            builder.AddAttribute(38, "Adornment", Adornment.End);
            builder.AddAttribute(39, "AdornmentIcon", ContactIcon);
            builder.AddAttribute(40, "Validation", new Func<string>(() => VoucherDTO.DrCr));
            builder.AddAttribute(41, "Disabled", true);
            builder.AddAttribute(42, "Value", VoucherDTO.DrCr);
            builder.AddAttribute(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => VoucherDTO.DrCr = value));
            builder.AddAttribute(44, "ChildContent", (RenderFragment)(itemsBuilder =>
            {
                AddSelectItem(itemsBuilder, "Dr", "Debit/Payment");
            }));
            builder.CloseComponent();

            // This select is also disabled and offers only "CAV". VoucherDTO.Type therefore keeps
            // the value set at initialization.
            builder.OpenComponent<MudSelect<string>>(45);
            builder.AddAttribute(46, "Margin", Margin.Dense);
            builder.AddAttribute(47, "Label", "Select Voucher");
            builder.AddAttribute(48, "MultiSelection", false);
            builder.AddAttribute(49, "Variant", Variant.Outlined);
            builder.AddAttribute(50, "Adornment", Adornment.End);
            builder.AddAttribute(51, "AdornmentIcon", ContactIcon);
            builder.AddAttribute(52, "Validation", new Func<string>(() => VoucherDTO.Type));
            builder.AddAttribute(53, "Disabled", true);
            builder.AddAttribute(54, "Value", VoucherDTO.Type);
            builder.AddAttribute(55, "ValueChanged", EventCallback.Factory.Create<string>(this, value => VoucherDTO.Type = value));
            builder.AddAttribute(56, "ChildContent", (RenderFragment)(itemsBuilder =>
            {
                AddSelectItem(itemsBuilder, "CAV", "Payments (Db)");
            }));
            builder.CloseComponent();

            // Shows any data-annotation error that the validator reports for VoucherDTO.Type.
            builder.OpenComponent<ValidationMessage<string>>(57);
            builder.AddAttribute(58, "For", (Expression<Func<string>>)(() => VoucherDTO.Type));
            builder.AddAttribute(59, "style", "color:red");
            builder.CloseComponent();

            // This is the only editable select. It is marked Required and defaults to "Cash". The
            // stored value and the shown text differ only for "GPay", which is displayed as
            // "Gpay".
            builder.OpenComponent<MudSelect<string>>(60);
            builder.AddAttribute(61, "Margin", Margin.Dense);
            builder.AddAttribute(62, "Label", "Payment Mode");
            builder.AddAttribute(63, "MultiSelection", false);
            builder.AddAttribute(64, "Variant", Variant.Outlined);
            builder.AddAttribute(65, "Adornment", Adornment.End);
            builder.AddAttribute(66, "AdornmentIcon", ContactIcon);
            builder.AddAttribute(67, "Validation", new Func<string>(() => VoucherDTO.Code));
            builder.AddAttribute(68, "Required", true);
            builder.AddAttribute(69, "Value", VoucherDTO.Code);
            builder.AddAttribute(70, "ValueChanged", EventCallback.Factory.Create<string>(this, value => VoucherDTO.Code = value));
            builder.AddAttribute(71, "ChildContent", (RenderFragment)(itemsBuilder =>
            {
                AddSelectItem(itemsBuilder, "Cash", "Cash");
                AddSelectItem(itemsBuilder, "Bank", "Bank");
                AddSelectItem(itemsBuilder, "Check", "Check");
                AddSelectItem(itemsBuilder, "UPI", "UPI");
                AddSelectItem(itemsBuilder, "GPay", "Gpay");
                AddSelectItem(itemsBuilder, "PhonePe", "PhonePe");
            }));
            builder.CloseComponent();

            // Shows the invoice's ClosingBalance for reference. It has no ValueChanged, so typing
            // here changes nothing in VoucherDTO.
            builder.OpenComponent<MudTextField<decimal>>(72);
            builder.AddAttribute(73, "Margin", Margin.Dense);
            builder.AddAttribute(74, "Label", "Bill Balance Amount");
            builder.AddAttribute(75, "Value", CenteringInvoiceDetails.ClosingBalance);
            builder.AddAttribute(76, "Variant", Variant.Outlined);
            builder.AddAttribute(77, "Adornment", Adornment.End);
            builder.AddAttribute(78, "AdornmentIcon", MoneyIcon);
            builder.AddAttribute(79, "ReadOnly", true);
            builder.CloseComponent();

            // This field is prefilled with the full ClosingBalance, and each edit overwrites
            // VoucherDTO.Amount. For example, with a balance of 5000, typing 2000 submits a
            // voucher for 2000.
            builder.OpenComponent<MudNumericField<decimal>>(80);
            builder.AddAttribute(81, "Margin", Margin.Dense);
            builder.AddAttribute(82, "Label", "Payment Amount");
            builder.AddAttribute(83, "Variant", Variant.Outlined);
            builder.AddAttribute(84, "Adornment", Adornment.End);
            builder.AddAttribute(85, "AdornmentIcon", MoneyIcon);
            builder.AddAttribute(86, "Value", VoucherDTO.Amount);
            builder.AddAttribute(87, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => VoucherDTO.Amount = value));
            builder.CloseComponent();

            builder.OpenComponent<ValidationMessage<decimal>>(88);
            builder.AddAttribute(89, "For", (Expression<Func<decimal>>)(() => VoucherDTO.Amount));
            builder.AddAttribute(90, "style", "color:red");
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<string>>(91);
            builder.AddAttribute(92, "Margin", Margin.Dense);
            builder.AddAttribute(93, "Label", "Narration");
            builder.AddAttribute(94, "Variant", Variant.Outlined);
            builder.AddAttribute(95, "Adornment", Adornment.End);
            builder.AddAttribute(96, "AdornmentIcon", ContactIcon);
            builder.AddAttribute(97, "Lines", 3);
            builder.AddAttribute(98, "Value", VoucherDTO.Narration);
            builder.AddAttribute(99, "ValueChanged", EventCallback.Factory.Create<string>(this, value => VoucherDTO.Narration = value));
            builder.CloseComponent();

            builder.OpenComponent<ValidationMessage<string>>(100);
            builder.AddAttribute(101, "For", (Expression<Func<string>>)(() => VoucherDTO.Narration));
            builder.AddAttribute(102, "style", "color:red");
            builder.CloseComponent();
        }

        /// <summary>
        /// Cancel acts through OnClick. Ok is a submit button, so it goes through EditForm
        /// validation and reaches OnValidSubmit only when the model is valid.
        /// </summary>
        private void BuildButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "Size", Size.Small);
            builder.AddAttribute(2, "Variant", Variant.Filled);
            builder.AddAttribute(3, "Color", Color.Secondary);
            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, "Cancel")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(6);
            builder.AddAttribute(7, "Size", Size.Small);
            builder.AddAttribute(8, "Variant", Variant.Filled);
            builder.AddAttribute(9, "Color", Color.Primary);
            builder.AddAttribute(10, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, "Ok")));
            builder.CloseComponent();
        }

        /// <summary>
        /// The value is what the select stores and the text is what the user sees. Each call opens
        /// one MudSelectItem in the caller's builder.
        /// </summary>
        private static void AddSelectItem(RenderTreeBuilder builder, string value, string text)
        {
            builder.OpenComponent<MudSelectItem<string>>(0);
            builder.AddAttribute(1, "Value", value);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, text)));
            builder.CloseComponent();
        }

        /// <summary>
        /// The text is parsed against Constants.DateFormats with the invariant culture. If it does
        /// not match any format, VoucherDate keeps its previous value, so partially typed input
        /// leaves the last valid date in place.
        /// </summary>
        public void DateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result))
            {
                VoucherDTO.VoucherDate = result;
            }
        }

        /// <summary>
        /// Closes with a cancelled result. The caller gets no voucher, and any edits to VoucherDTO
        /// are dropped with the dialog.
        /// </summary>
        private void Cancel() => MudDialog.Cancel();
        /// <summary>
        /// The overlay is shown and the component re-rendered before closing. The closing result
        /// carries VoucherDTO as DialogResult.Ok data, which is the only way the entered voucher
        /// leaves this component.
        /// </summary>
        private void OnValidSubmit(EditContext context)
        {
            isVisible = true;
            success = true;
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(VoucherDTO));
        }


        /// <summary>
        /// This runs after parameters are set, so CenteringInvoiceDetails is already available. It
        /// contains no await and finishes synchronously before the first render.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isVisible = true;
            VoucherDTO.CenteringInvoiceDetailId=CenteringInvoiceDetails.Id;
            VoucherDTO.CustomerId=CenteringInvoiceDetails.CustomerId;
            VoucherDTO.SiteLocationId=CenteringInvoiceDetails.SiteLocationId;
            // The default date is the invoice's end date, which is also the date picker's MaxDate,
            // so the starting value lies inside the allowed range.
            VoucherDTO.VoucherDate =CenteringInvoiceDetails.ToDate;
            VoucherDTO.Amount=CenteringInvoiceDetails.ClosingBalance;
            VoucherDTO.IsMonthlyBill=true;
            // These three values must equal the item values offered by the selects in BuildFields.
            // The first two selects are disabled, so these are the only values they can submit.
            VoucherDTO.DrCr="Dr";
            VoucherDTO.Type="CAV";
            VoucherDTO.Code="Cash";
            isVisible = false;
            StateHasChanged();

        }
    }
}
