/*
 * Shows a MudBlazor dialog for recording a payment against one invoice detail row. On
 * initialization it fills a fresh VoucherDTO from the supplied CenteringInvoiceDetails: the
 * voucher date defaults to the period end, the amount to the closing balance, and the kind is
 * fixed to Dr/CAV. The form fields edit that DTO in place through ValueChanged callbacks.
 * Validation comes from the DTO's data annotations. On a valid submit the dialog closes and
 * returns the DTO as its result, so saving is left to whoever opened the dialog.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using static NORDADEX.Shared.Constants;

namespace NORDADEX.Client.Pages.Transactions.MonthlyInvoice
{
    /// <summary>
    /// outstanding Centering Invoice Detail ADD Payment
    /// </summary>
    [Authorize]
    public class AddPayment : ComponentBase
    {
        #region Private members

        private bool success;
        private string button = "Save";
        /// <summary>
        /// Bound to the MudOverlay's Visible attribute, so true shows a dark overlay with a spinner
        /// over the form.
        /// </summary>
        private bool isVisible;
        private bool isReadOnly = false;

        /// <summary>
        /// SVG path markup handed to MudBlazor as AdornmentIcon; BillIcon is used by the read-only
        /// fields and the amount field, ContactIcon by the selects and the narration box.
        /// </summary>
        private const string BillIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 8h2v8H5zm7 0H9c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4zm7-6h-3c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4z\"/><path d=\"M4 6h16v12H4z\" fill=\"none\"/><path d=\"M2 4v16h20V4H2zm2 14V6h16v12H4z\"/>";
        private const string CalendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";
        private const string ContactIcon = "<path d=\"M0 0h24v24H0zm0 0h24v24H0zm0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 0H4v2h16V0zM4 24h16v-2H4v2zM20 4H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zm-8 2.75c1.24 0 2.25 1.01 2.25 2.25s-1.01 2.25-2.25 2.25S9.75 10.24 9.75 9 10.76 6.75 12 6.75zM17 17H7v-1.5c0-1.67 3.33-2.5 5-2.5s5 .83 5 2.5V17z\"/>";
        #endregion

        #region public members
        /// <summary>
        /// Not a parameter: the component creates and owns this voucher, fills it in
        /// OnInitializedAsync and hands it back through the dialog result.
        /// </summary>
        public VoucherDTO VoucherDTO { get; set; } = new();
        /// <summary>
        /// Source row for the payment; its Id, customer, site, period and closing balance seed
        /// VoucherDTO. If the opener passes nothing, the default new instance supplies default
        /// values.
        /// </summary>
        [Parameter]
        public CenteringInvoiceDetails CenteringInvoiceDetails { get; set; } = new();
        /// <summary>
        /// Supplied by the MudBlazor dialog host; Cancel and OnValidSubmit both end the dialog
        /// through it.
        /// </summary>
        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; }
        #endregion

        #region DI
        [Inject]
        private HttpClientBase httpContext { get; set; }
        #endregion

        #region Layout
        /// <summary>
        /// Builds the UI by hand instead of from markup: a MudDialog whose content is an EditForm
        /// over VoucherDTO holding the validator, a grid of fields and buttons, and the busy
        /// overlay. Sequence numbers are literals so the renderer's diffing can match frames
        /// between renders. Each RenderFragment gets its own builder, so numbers only need to be
        /// unique within one lambda or helper call.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<EditForm>(2);
                dialog.AddAttribute(3, "Model", VoucherDTO);
                // EditForm calls OnValidSubmit only after every validator on the form reports no
                // errors; an invalid submit keeps the dialog open and shows the messages.
                dialog.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, (Action<EditContext>)OnValidSubmit));
                // The form passes its EditContext into this fragment, but the fields bind directly
                // to VoucherDTO and do not read it.
                dialog.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    // Runs the data annotations declared on VoucherDTO; the ValidationMessage
                    // components in BuildFields display its results for Type, Amount and
                    // Narration.
                    form.OpenComponent<DataAnnotationsValidator>(6);
                    form.CloseComponent();

                    form.OpenComponent<MudGrid>(8);
                    form.AddAttribute(9, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(10);
                        grid.AddAttribute(11, "xs", 12);
                        grid.AddAttribute(12, "sm", 12);
                        grid.AddAttribute(13, "md", 12);
                        grid.AddAttribute(14, "ChildContent", (RenderFragment)BuildFields);
                        grid.CloseComponent();

                        // The jump to 168 is harmless because this MudItem sits in the same
                        // builder as the one at 10, and the two only need distinct numbers.
                        grid.OpenComponent<MudItem>(168);
                        grid.AddAttribute(169, "xs", 12);
                        grid.AddAttribute(170, "sm", 12);
                        grid.AddAttribute(171, "md", 12);
                        grid.AddAttribute(172, "Class", "d-flex justify-center mb-2");
                        grid.AddAttribute(173, "ChildContent", (RenderFragment)BuildButtons);
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();

                    // Placed absolutely over the form, so while isVisible is true the spinner
                    // covers the fields and buttons.
                    form.OpenComponent<MudOverlay>(190);
                    form.AddAttribute(191, "Visible", isVisible);
                    form.AddAttribute(192, "DarkBackground", true);
                    form.AddAttribute(193, "Absolute", true);
                    form.AddAttribute(194, "ChildContent", (RenderFragment)(overlay =>
                    {
                        overlay.OpenComponent<MudProgressCircular>(195);
                        overlay.AddAttribute(196, "Color", Color.Secondary);
                        overlay.AddAttribute(197, "Indeterminate", true);
                        overlay.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildFields(RenderTreeBuilder builder)
        {
            // Carries VoucherDTO.Id through the form; its ValueChanged callback writes any change
            // back to the DTO.
            builder.OpenComponent<MudHidden>(15);
            builder.AddAttribute(16, "T", "long");
            builder.AddAttribute(17, "Value", VoucherDTO.Id);
            builder.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<long>(this, value => VoucherDTO.Id = value));
            builder.CloseComponent();

            // Each read-only field takes eight sequence numbers starting at the base passed in, so
            // base 20 uses 20 to 27 and base 30 uses 30 to 37. That is why the next component
            // starts at 38. A null DraftCode is shown as an empty box.
            AddReadOnlyTextField(builder, 20, "Bill No", CenteringInvoiceDetails.DraftCode ?? "");
            // Shows the billing period as from and to dates, each formatted day-month-year with
            // dashes and separated by a slash.
            AddReadOnlyTextField(builder, 30, "Dates",
                CenteringInvoiceDetails.FromDate.ToString("dd-MM-yyyy") + " / " + CenteringInvoiceDetails.ToDate.ToString("dd-MM-yyyy"));

            // Voucher date picker, restricted to the invoice period by MinDate and MaxDate. It
            // displays VoucherDTO.VoucherDate, but it writes back only through TextChanged.
            builder.OpenComponent<MudDatePicker>(38);
            builder.AddAttribute(39, "PickerVariant", PickerVariant.Dialog);
            builder.AddAttribute(40, "Margin", Margin.Dense);
            builder.AddAttribute(41, "Variant", Variant.Outlined);
            builder.AddAttribute(42, "Adornment", Adornment.End);
            builder.AddAttribute(43, "AdornmentIcon", CalendarIcon);
            builder.AddAttribute(44, "Label", "Voucher Date");
            builder.AddAttribute(45, "Editable", true);
            builder.AddAttribute(46, "DateFormat", "dd/MM/yyyy");
            builder.AddAttribute(47, "Date", (DateTime?)VoucherDTO.VoucherDate);
            // Typed or picked text goes to DateChanged, which updates VoucherDate only when the
            // text parses; other text leaves the previous date in place.
            builder.AddAttribute(48, "TextChanged", EventCallback.Factory.Create<string>(this, (Action<string>)DateChanged));
            builder.AddAttribute(49, "MinDate", (DateTime?)CenteringInvoiceDetails.FromDate);
            builder.AddAttribute(50, "MaxDate", (DateTime?)CenteringInvoiceDetails.ToDate);
            builder.CloseComponent();

            // Disabled single-item select; its only option "Dr" matches the value
            // OnInitializedAsync assigns, so it simply displays the fixed debit side.
            builder.OpenComponent<MudSelect<string>>(52);
            builder.AddAttribute(53, "Margin", Margin.Dense);
            builder.AddAttribute(54, "Label", "Type of Vouchers");
            builder.AddAttribute(55, "MultiSelection", false);
            builder.AddAttribute(56, "Variant", Variant.Outlined);
            builder.AddAttribute(57, "Adornment", Adornment.End);
            builder.AddAttribute(58, "AdornmentIcon", ContactIcon);
            builder.AddAttribute(59, "Validation", new Func<string>(() => VoucherDTO.DrCr));
            builder.AddAttribute(60, "Disabled", true);
            builder.AddAttribute(61, "Value", VoucherDTO.DrCr);
            builder.AddAttribute(62, "ValueChanged", EventCallback.Factory.Create<string>(this, value => VoucherDTO.DrCr = value));
            builder.AddAttribute(63, "ChildContent", (RenderFragment)(items =>
            {
                AddSelectItem(items, 64, "Dr", "Debit/Payment");
            }));
            builder.CloseComponent();

            // Also disabled, with "CAV" as its only option, matching the Type set during
            // initialization.
            builder.OpenComponent<MudSelect<string>>(69);
            builder.AddAttribute(70, "Margin", Margin.Dense);
            builder.AddAttribute(71, "Label", "Select Voucher");
            builder.AddAttribute(72, "MultiSelection", false);
            builder.AddAttribute(73, "Variant", Variant.Outlined);
            builder.AddAttribute(74, "Adornment", Adornment.End);
            builder.AddAttribute(75, "AdornmentIcon", ContactIcon);
            builder.AddAttribute(76, "Validation", new Func<string>(() => VoucherDTO.Type));
            builder.AddAttribute(77, "Disabled", true);
            builder.AddAttribute(78, "Value", VoucherDTO.Type);
            builder.AddAttribute(79, "ValueChanged", EventCallback.Factory.Create<string>(this, value => VoucherDTO.Type = value));
            builder.AddAttribute(80, "ChildContent", (RenderFragment)(items =>
            {
                AddSelectItem(items, 81, "CAV", "Payments (Db)");
            }));
            builder.CloseComponent();

            // Shows red validation text for VoucherDTO.Type, tied to the field by the For
            // expression.
            builder.OpenComponent<ValidationMessage<string>>(86);
            builder.AddAttribute(87, "For", (Expression<Func<string>>)(() => VoucherDTO.Type));
            builder.AddAttribute(88, "style", "color:red");
            builder.CloseComponent();

            // The only editable select. It defaults to "Cash" from OnInitializedAsync, and the
            // chosen option's value string is stored in VoucherDTO.Code.
            builder.OpenComponent<MudSelect<string>>(90);
            builder.AddAttribute(91, "Margin", Margin.Dense);
            builder.AddAttribute(92, "Label", "Payment Mode");
            builder.AddAttribute(93, "MultiSelection", false);
            builder.AddAttribute(94, "Variant", Variant.Outlined);
            builder.AddAttribute(95, "Adornment", Adornment.End);
            builder.AddAttribute(96, "AdornmentIcon", ContactIcon);
            builder.AddAttribute(97, "Validation", new Func<string>(() => VoucherDTO.Code));
            builder.AddAttribute(98, "Required", true);
            builder.AddAttribute(99, "Value", VoucherDTO.Code);
            builder.AddAttribute(100, "ValueChanged", EventCallback.Factory.Create<string>(this, value => VoucherDTO.Code = value));
            builder.AddAttribute(101, "ChildContent", (RenderFragment)(items =>
            {
                AddSelectItem(items, 102, "Cash", "Cash");
                AddSelectItem(items, 107, "Bank", "Bank");
                AddSelectItem(items, 112, "Check", "Check");
                AddSelectItem(items, 117, "UPI", "UPI");
                AddSelectItem(items, 122, "GPay", "Gpay");
                AddSelectItem(items, 127, "PhonePe", "PhonePe");
            }));
            builder.CloseComponent();

            // Read-only display of the remaining bill balance; the generic helper takes the field
            // type from ClosingBalance itself.
            AddReadOnlyTextField(builder, 132, "Bill Balance Amount", CenteringInvoiceDetails.ClosingBalance);

            // Payment amount as a decimal. It starts at the closing balance, so paying the full
            // balance needs no input, and edits are written straight to VoucherDTO.Amount.
            builder.OpenComponent<MudNumericField<decimal>>(141);
            builder.AddAttribute(142, "Margin", Margin.Dense);
            builder.AddAttribute(143, "Label", "Payment Amount");
            builder.AddAttribute(144, "Variant", Variant.Outlined);
            builder.AddAttribute(145, "Adornment", Adornment.End);
            builder.AddAttribute(146, "AdornmentIcon", BillIcon);
            builder.AddAttribute(147, "Value", VoucherDTO.Amount);
            builder.AddAttribute(148, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => VoucherDTO.Amount = value));
            builder.CloseComponent();

            builder.OpenComponent<ValidationMessage<decimal>>(150);
            builder.AddAttribute(151, "For", (Expression<Func<decimal>>)(() => VoucherDTO.Amount));
            builder.AddAttribute(152, "style", "color:red");
            builder.CloseComponent();

            // Three-line free-text narration bound to VoucherDTO.Narration, with its own
            // validation message below.
            builder.OpenComponent<MudTextField<string>>(154);
            builder.AddAttribute(155, "Margin", Margin.Dense);
            builder.AddAttribute(156, "Label", "Narration");
            builder.AddAttribute(157, "Variant", Variant.Outlined);
            builder.AddAttribute(158, "Adornment", Adornment.End);
            builder.AddAttribute(159, "AdornmentIcon", ContactIcon);
            builder.AddAttribute(160, "Lines", 3);
            builder.AddAttribute(161, "Value", VoucherDTO.Narration);
            builder.AddAttribute(162, "ValueChanged", EventCallback.Factory.Create<string>(this, value => VoucherDTO.Narration = value));
            builder.CloseComponent();

            builder.OpenComponent<ValidationMessage<string>>(164);
            builder.AddAttribute(165, "For", (Expression<Func<string>>)(() => VoucherDTO.Narration));
            builder.AddAttribute(166, "style", "color:red");
            builder.CloseComponent();
        }

        /// <summary>
        /// Cancel closes the dialog without a result; Ok is a submit button, so it triggers
        /// EditForm validation rather than calling a handler directly.
        /// </summary>
        private void BuildButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(174);
            builder.AddAttribute(175, "Size", Size.Small);
            builder.AddAttribute(176, "Variant", Variant.Filled);
            builder.AddAttribute(177, "Color", Color.Secondary);
            builder.AddAttribute(178, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (Action)Cancel));
            builder.AddAttribute(179, "ChildContent", (RenderFragment)(content => content.AddContent(180, "Cancel")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(182);
            builder.AddAttribute(183, "Size", Size.Small);
            builder.AddAttribute(184, "Variant", Variant.Filled);
            builder.AddAttribute(185, "Color", Color.Primary);
            builder.AddAttribute(186, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(187, "ChildContent", (RenderFragment)(content => content.AddContent(188, "Ok")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one read-only outlined MudTextField of type T. It uses sequence through sequence +
        /// 7, so callers must leave a gap of at least eight before their next number.
        /// </summary>
        private static void AddReadOnlyTextField<T>(RenderTreeBuilder builder, int sequence, string label, T value)
        {
            builder.OpenComponent<MudTextField<T>>(sequence);
            builder.AddAttribute(sequence + 1, "Margin", Margin.Dense);
            builder.AddAttribute(sequence + 2, "Label", label);
            builder.AddAttribute(sequence + 3, "Value", value);
            builder.AddAttribute(sequence + 4, "Variant", Variant.Outlined);
            builder.AddAttribute(sequence + 5, "Adornment", Adornment.End);
            builder.AddAttribute(sequence + 6, "AdornmentIcon", BillIcon);
            builder.AddAttribute(sequence + 7, "ReadOnly", true);
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one select option. Value is the stored string and text is the label shown, so
        /// ("GPay", "Gpay") stores GPay while displaying Gpay. The base and its next two numbers
        /// are used here, and sequence + 3 lives in the inner fragment's builder; callers step by
        /// five.
        /// </summary>
        private static void AddSelectItem(RenderTreeBuilder builder, int sequence, string value, string text)
        {
            builder.OpenComponent<MudSelectItem<string>>(sequence);
            builder.AddAttribute(sequence + 1, "Value", value);
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(content => content.AddContent(sequence + 3, text)));
            builder.CloseComponent();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Handles the date picker's TextChanged. It tries to parse the entered text against the
        /// DateFormats patterns using the invariant culture.
        /// </summary>
        public void DateChanged(string value)
        {

            // Exact parsing means only text matching one of the listed patterns is accepted. On
            // failure, or on null or empty text, VoucherDate is not changed.
            if (DateTime.TryParseExact(value, DateFormats,
                         System.Globalization.CultureInfo.InvariantCulture,
                         System.Globalization.DateTimeStyles.None, out var dt))
            {
                VoucherDTO.VoucherDate = dt;
            }

        }
        /// <summary>
        /// Ends the dialog as cancelled, so the opener gets a cancelled result and no voucher.
        /// </summary>
        private void Cancel()
        {

            MudDialog.Cancel();

        }

        /// <summary>
        /// Reached only after validation passes. It raises the overlay, renders once, then closes
        /// the dialog with the filled voucher.
        /// </summary>
        private void OnValidSubmit(EditContext context)
        {
            isVisible = true;
            success = true;
            StateHasChanged();

            // The DTO instance itself is the dialog's OK data; persisting it is the opener's job.
            MudDialog.Close(DialogResult.Ok(VoucherDTO));
        }

        #endregion

        /// <summary>
        /// Runs once, after the parameters are set, so CenteringInvoiceDetails must already be
        /// supplied. A later change to that parameter does not copy its values here again.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isVisible = true;
            VoucherDTO.CenteringInvoiceDetailId = CenteringInvoiceDetails.Id;
            VoucherDTO.CustomerId = CenteringInvoiceDetails.CustomerId;
            VoucherDTO.SiteLocationId = CenteringInvoiceDetails.SiteLocationId;
            // Defaults the voucher date to the end of the period, which is the picker's MaxDate,
            // so the starting value is always inside the allowed range.
            VoucherDTO.VoucherDate = CenteringInvoiceDetails.ToDate;
            // Starting the amount at the closing balance proposes paying the bill in full.
            VoucherDTO.Amount = CenteringInvoiceDetails.ClosingBalance;
            VoucherDTO.IsMonthlyBill = true;
            // These three values match the single options of the two disabled selects and the
            // first Payment Mode option, so each select opens with a valid selection shown.
            VoucherDTO.DrCr = "Dr";
            VoucherDTO.Type = "CAV";
            VoucherDTO.Code = "Cash";
            isVisible = false;
            StateHasChanged();
        }
    }
}
