/*
 * Shows a MudBlazor dialog that records a discount voucher against one monthly invoice detail and
 * returns the filled VoucherDTO to the code that opened the dialog. OnInitializedAsync copies the
 * link ids, the period end date and the closing balance from the CenteringInvoiceDetails parameter
 * into VoucherDTO, and fixes its debit/credit, type and code values. BuildRenderTree then draws
 * the form from that one shared object, and the field callbacks write the user's edits back into
 * it. A valid submit closes the dialog with VoucherDTO as the Ok result, and Cancel closes it with
 * no result.
 */
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Transactions.MonthlyGSTInvoice
{

    [Authorize]
    public class AddDiscount : ComponentBase
    {
        /// <summary>
        /// The enclosing MudBlazor dialog supplies this cascading value. Cancel and OnValidSubmit
        /// both go through it, so the component only works when it is shown as a dialog.
        /// </summary>
        [CascadingParameter] MudDialogInstance MudDialog { get; set; } = null!;
        /// <summary>
        /// Receives the date picker's raw text, because the picker gets no DateChanged callback.
        /// Typed or picked dates reach VoucherDTO only through this method.
        /// </summary>
        public void DateChanged(string value)
        {
            // The text must match one of Constants.DateFormats exactly under the invariant
            // culture. The picker shows dates as dd/MM/yyyy, so that format has to be in the list.
            // If parsing fails, for example on empty or half-typed text, VoucherDate keeps its
            // last good value and nothing is reported.
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out var localDate))
            {
                VoucherDTO.VoucherDate = localDate;
            }
        }
        [Inject] private HttpClientBase httpContext { get; set; } = null!;

        private bool success;
        string button = ("Save");
        /// <summary>
        /// Controls the spinner overlay drawn over the form. It is read on each render, so a change
        /// shows only after StateHasChanged or an event-driven re-render.
        /// </summary>
        private bool isVisible;
        /// <summary>
        /// Serves as the EditForm model and the single store for every editable field. The
        /// callbacks and the submit result all use this same instance.
        /// </summary>
        public VoucherDTO VoucherDTO { get; set; } = new ();
        bool isReadOnly = false;

        /// <summary>
        /// The invoice detail the discount applies to. Blazor sets it before OnInitializedAsync
        /// runs. If the caller passes none, the empty default instance supplies the ids, dates and
        /// balance.
        /// </summary>
        [Parameter]
        public CenteringInvoiceDetails CenteringInvoiceDetails { get; set; } = new();

        /// <summary>
        /// Builds the markup by hand with RenderTreeBuilder calls. Each call carries a literal
        /// sequence number that Blazor compares between renders to match frames. The numbers must
        /// stay fixed per call site and keep increasing in source order, so code added later needs
        /// new unused numbers rather than renumbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Holds SVG path markup that the MudBlazor fields take as their AdornmentIcon strings.
            const string numberIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 8h2v8H5zm7 0H9c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4zm7-6h-3c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4z\"/><path d=\"M4 6h16v12H4z\" fill=\"none\"/><path d=\"M2 4v16h20V4H2zm2 14V6h16v12H4z\"/>";
            const string calendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";
            const string contactIcon = "<path d=\"M0 0h24v24H0zm0 0h24v24H0zm0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 0H4v2h16V0zM4 24h16v-2H4v2zM20 4H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zm-8 2.75c1.24 0 2.25 1.01 2.25 2.25s-1.01 2.25-2.25 2.25S9.75 10.24 9.75 9 10.76 6.75 12 6.75zM17 17H7v-1.5c0-1.67 3.33-2.5 5-2.5s5 .83 5 2.5V17z\"/>";

            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<EditForm>(2);
                // EditForm builds its EditContext from this object, so validation and the submit
                // callback both look at VoucherDTO.
                dialog.AddAttribute(3, "Model", VoucherDTO);
                // EditForm calls this only after the validators report no errors. An invalid form
                // stays open and shows its messages instead.
                dialog.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                dialog.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    // Checks the data annotation attributes on VoucherDTO's properties whenever
                    // the form validates.
                    form.OpenComponent<DataAnnotationsValidator>(6);
                    form.CloseComponent();

                    form.OpenComponent<MudGrid>(8);
                    form.AddAttribute(9, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(10);
                        grid.AddAttribute(11, "xs", 12);
                        grid.AddAttribute(12, "sm", 12);
                        grid.AddAttribute(13, "md", 12);
                        grid.AddAttribute(14, "ChildContent", (RenderFragment)(fields =>
                        {
                            fields.OpenComponent<MudHidden>(15);
                            fields.AddAttribute(16, "T", "long");
                            fields.AddAttribute(17, "Value", VoucherDTO.Id);
                            // Carries VoucherDTO.Id in the form and writes any change straight
                            // back to the model.
                            fields.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<long>(this, (long value) => VoucherDTO.Id = value));
                            fields.CloseComponent();

                            fields.OpenComponent<MudTextField<string>>(20);
                            fields.AddAttribute(21, "Margin", Margin.Dense);
                            fields.AddAttribute(22, "Label", "Bill No");
                            // A null DraftCode is shown as empty text. This read-only field is
                            // disabled and has no ValueChanged.
                            fields.AddAttribute(23, "Value", CenteringInvoiceDetails.DraftCode ?? "");
                            fields.AddAttribute(24, "Variant", Variant.Outlined);
                            fields.AddAttribute(25, "Adornment", Adornment.End);
                            fields.AddAttribute(26, "AdornmentIcon", numberIcon);
                            fields.AddAttribute(27, "Disabled", true);
                            fields.CloseComponent();

                            fields.OpenComponent<MudTextField<string>>(29);
                            fields.AddAttribute(30, "Margin", Margin.Dense);
                            fields.AddAttribute(31, "Label", "Dates");
                            // Shows the invoice period as two dates joined by " / ", each written
                            // day-month-year with dashes. It is display only.
                            fields.AddAttribute(32, "Value", CenteringInvoiceDetails.FromDate.ToString("dd-MM-yyyy") + " / " + CenteringInvoiceDetails.ToDate.ToString("dd-MM-yyyy"));
                            fields.AddAttribute(33, "Variant", Variant.Outlined);
                            fields.AddAttribute(34, "Adornment", Adornment.End);
                            fields.AddAttribute(35, "AdornmentIcon", numberIcon);
                            fields.AddAttribute(36, "Disabled", true);
                            fields.CloseComponent();

                            fields.OpenComponent<MudDatePicker>(38);
                            fields.AddAttribute(39, "PickerVariant", PickerVariant.Dialog);
                            fields.AddAttribute(40, "Margin", Margin.Dense);
                            fields.AddAttribute(41, "Variant", Variant.Outlined);
                            fields.AddAttribute(42, "Adornment", Adornment.End);
                            fields.AddAttribute(43, "AdornmentIcon", calendarIcon);
                            fields.AddAttribute(44, "Label", "Voucher Date");
                            fields.AddAttribute(45, "Editable", true);
                            fields.AddAttribute(46, "DateFormat", "dd/MM/yyyy");
                            // Starts the picker at VoucherDate. Changes come back only through the
                            // TextChanged handler below.
                            fields.AddAttribute(47, "Date", (DateTime?)VoucherDTO.VoucherDate);
                            fields.AddAttribute(48, "TextChanged", EventCallback.Factory.Create<string>(this, DateChanged));
                            // Limits picking to the invoice period. The initial VoucherDate equals
                            // ToDate, so it starts inside this range.
                            fields.AddAttribute(49, "MinDate", (DateTime?)CenteringInvoiceDetails.FromDate);
                            fields.AddAttribute(50, "MaxDate", (DateTime?)CenteringInvoiceDetails.ToDate);
                            fields.CloseComponent();

                            fields.OpenComponent<MudSelect<string>>(52);
                            fields.AddAttribute(53, "Margin", Margin.Dense);
                            fields.AddAttribute(54, "Label", "Type of Vouchers");
                            fields.AddAttribute(55, "MultiSelection", false);
                            fields.AddAttribute(56, "Variant", Variant.Outlined);
                            fields.AddAttribute(57, "Adornment", Adornment.End);
                            fields.AddAttribute(58, "AdornmentIcon", contactIcon);
                            // This select and the next two are disabled and each offers a single
                            // item. That item matches the value OnInitializedAsync assigns (Dr,
                            // CDC, Discount), so the user can only see these values.
                            fields.AddAttribute(59, "Validation", new Func<string>(() => VoucherDTO.DrCr));
                            fields.AddAttribute(60, "Disabled", true);
                            fields.AddAttribute(61, "Value", VoucherDTO.DrCr);
                            fields.AddAttribute(62, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => VoucherDTO.DrCr = value));
                            fields.AddAttribute(63, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<MudSelectItem<string>>(64);
                                items.AddAttribute(65, "Value", "Dr");
                                items.AddAttribute(66, "ChildContent", (RenderFragment)(item => item.AddContent(67, "Debit/Payment")));
                                items.CloseComponent();
                            }));
                            fields.CloseComponent();

                            fields.OpenComponent<MudSelect<string>>(69);
                            fields.AddAttribute(70, "Margin", Margin.Dense);
                            fields.AddAttribute(71, "Label", "Select Voucher");
                            fields.AddAttribute(72, "MultiSelection", false);
                            fields.AddAttribute(73, "Variant", Variant.Outlined);
                            fields.AddAttribute(74, "Adornment", Adornment.End);
                            fields.AddAttribute(75, "AdornmentIcon", contactIcon);
                            fields.AddAttribute(76, "Validation", new Func<string>(() => VoucherDTO.Type));
                            fields.AddAttribute(77, "Disabled", true);
                            fields.AddAttribute(78, "Value", VoucherDTO.Type);
                            fields.AddAttribute(79, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => VoucherDTO.Type = value));
                            fields.AddAttribute(80, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<MudSelectItem<string>>(81);
                                items.AddAttribute(82, "Value", "CDC");
                                items.AddAttribute(83, "ChildContent", (RenderFragment)(item => item.AddContent(84, "Discount (Db)")));
                                items.CloseComponent();
                            }));
                            fields.CloseComponent();

                            // Shows any validation error the form records for VoucherDTO.Type, in
                            // red.
                            fields.OpenComponent<ValidationMessage<string>>(86);
                            fields.AddAttribute(87, "For", (Expression<Func<string>>)(() => VoucherDTO.Type));
                            fields.AddAttribute(88, "style", "color:red");
                            fields.CloseComponent();

                            fields.OpenComponent<MudSelect<string>>(90);
                            fields.AddAttribute(91, "Margin", Margin.Dense);
                            fields.AddAttribute(92, "Label", "Payment Mode");
                            fields.AddAttribute(93, "MultiSelection", false);
                            fields.AddAttribute(94, "Variant", Variant.Outlined);
                            fields.AddAttribute(95, "Adornment", Adornment.End);
                            fields.AddAttribute(96, "AdornmentIcon", contactIcon);
                            fields.AddAttribute(97, "Validation", new Func<string>(() => VoucherDTO.Code));
                            fields.AddAttribute(98, "Required", true);
                            fields.AddAttribute(99, "Disabled", true);
                            fields.AddAttribute(100, "Value", VoucherDTO.Code);
                            fields.AddAttribute(101, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => VoucherDTO.Code = value));
                            fields.AddAttribute(102, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<MudSelectItem<string>>(103);
                                items.AddAttribute(104, "Value", "Discount");
                                items.AddAttribute(105, "ChildContent", (RenderFragment)(item => item.AddContent(106, " Discount")));
                                items.CloseComponent();
                            }));
                            fields.CloseComponent();

                            fields.OpenComponent<MudTextField<decimal>>(108);
                            fields.AddAttribute(109, "Margin", Margin.Dense);
                            fields.AddAttribute(110, "Label", "Bill Balance Amount");
                            // Shows the bill's closing balance for reference. It is disabled and
                            // not bound back.
                            fields.AddAttribute(111, "Value", CenteringInvoiceDetails.ClosingBalance);
                            fields.AddAttribute(112, "Variant", Variant.Outlined);
                            fields.AddAttribute(113, "Adornment", Adornment.End);
                            fields.AddAttribute(114, "AdornmentIcon", numberIcon);
                            fields.AddAttribute(115, "Disabled", true);
                            fields.CloseComponent();

                            fields.OpenComponent<MudNumericField<decimal>>(117);
                            fields.AddAttribute(118, "Margin", Margin.Dense);
                            fields.AddAttribute(119, "Label", "Payment Amount");
                            fields.AddAttribute(120, "Variant", Variant.Outlined);
                            fields.AddAttribute(121, "Adornment", Adornment.End);
                            fields.AddAttribute(122, "AdornmentIcon", numberIcon);
                            // Starts at the closing balance set in OnInitializedAsync. The user
                            // can lower or raise it, and each change is written to
                            // VoucherDTO.Amount.
                            fields.AddAttribute(123, "Value", VoucherDTO.Amount);
                            // Callbacks made with EventCallback.Factory and this component as
                            // receiver re-render the component after they run, so the form
                            // reflects the new value.
                            fields.AddAttribute(124, "ValueChanged", EventCallback.Factory.Create<decimal>(this, (decimal value) => VoucherDTO.Amount = value));
                            fields.CloseComponent();

                            fields.OpenComponent<ValidationMessage<decimal>>(126);
                            fields.AddAttribute(127, "For", (Expression<Func<decimal>>)(() => VoucherDTO.Amount));
                            fields.AddAttribute(128, "style", "color:red");
                            fields.CloseComponent();

                            fields.OpenComponent<MudTextField<string>>(130);
                            fields.AddAttribute(131, "Margin", Margin.Dense);
                            fields.AddAttribute(132, "Label", "Narration");
                            fields.AddAttribute(133, "Variant", Variant.Outlined);
                            fields.AddAttribute(134, "Adornment", Adornment.End);
                            fields.AddAttribute(135, "AdornmentIcon", contactIcon);
                            fields.AddAttribute(136, "Lines", 3);
                            fields.AddAttribute(137, "Value", VoucherDTO.Narration);
                            fields.AddAttribute(138, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => VoucherDTO.Narration = value));
                            fields.CloseComponent();

                            fields.OpenComponent<ValidationMessage<string>>(140);
                            fields.AddAttribute(141, "For", (Expression<Func<string>>)(() => VoucherDTO.Narration));
                            fields.AddAttribute(142, "style", "color:red");
                            fields.CloseComponent();
                        }));
                        grid.CloseComponent();

                        grid.OpenComponent<MudItem>(144);
                        grid.AddAttribute(145, "xs", 12);
                        grid.AddAttribute(146, "sm", 12);
                        grid.AddAttribute(147, "md", 12);
                        // Centres the Cancel and Ok buttons in a full-width row under the fields.
                        grid.AddAttribute(148, "Class", "d-flex justify-center mb-2");
                        grid.AddAttribute(149, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<MudButton>(150);
                            buttons.AddAttribute(151, "Size", Size.Small);
                            buttons.AddAttribute(152, "Variant", Variant.Filled);
                            buttons.AddAttribute(153, "Color", Color.Secondary);
                            // Closes the dialog without validating or returning the voucher.
                            buttons.AddAttribute(154, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                            buttons.AddAttribute(155, "ChildContent", (RenderFragment)(text => text.AddContent(156, "Cancel")));
                            buttons.CloseComponent();

                            buttons.OpenComponent<MudButton>(158);
                            buttons.AddAttribute(159, "Size", Size.Small);
                            buttons.AddAttribute(160, "Variant", Variant.Filled);
                            buttons.AddAttribute(161, "Color", Color.Primary);
                            // As a submit button it triggers EditForm validation, which leads to
                            // OnValidSubmit only when the form is valid.
                            buttons.AddAttribute(162, "ButtonType", ButtonType.Submit);
                            buttons.AddAttribute(163, "ChildContent", (RenderFragment)(text => text.AddContent(164, "Ok")));
                            buttons.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<MudOverlay>(166);
                    // Dims the form and shows an indeterminate spinner while isVisible is true. It
                    // is placed inside the EditForm so it covers that area.
                    form.AddAttribute(167, "Visible", isVisible);
                    form.AddAttribute(168, "DarkBackground", true);
                    form.AddAttribute(169, "Absolute", true);
                    form.AddAttribute(170, "ChildContent", (RenderFragment)(overlay =>
                    {
                        overlay.OpenComponent<MudProgressCircular>(171);
                        overlay.AddAttribute(172, "Color", Color.Secondary);
                        overlay.AddAttribute(173, "Indeterminate", true);
                        overlay.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Ends the dialog as cancelled. The caller gets a cancelled result and no VoucherDTO.
        /// </summary>
        private void Cancel()
        {
           
             MudDialog.Cancel();
        }

        /// <summary>
        /// Shows the overlay and re-renders before closing. It then hands VoucherDTO back as the
        /// dialog's Ok data, and the caller decides what to do with it.
        /// </summary>
        private void OnValidSubmit(EditContext context)
        {
            isVisible = true;
            success = true;
            StateHasChanged();

            // Closing ends the dialog. The returned object is the same model the form fields were
            // writing into.
            MudDialog.Close(DialogResult.Ok(VoucherDTO));
        }
        /// <summary>
        /// Fills VoucherDTO from the invoice detail before the first render. Every statement here
        /// runs synchronously, so the form opens already populated. The overlay flag is set and
        /// cleared in the same pass.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            
            isVisible = true;

            VoucherDTO.CenteringInvoiceDetailId =CenteringInvoiceDetails.Id;
            VoucherDTO.CustomerId = CenteringInvoiceDetails.CustomerId;
            VoucherDTO.SiteLocationId=CenteringInvoiceDetails.SiteLocationId;
            // Defaults the voucher to the last day of the invoice period. That value is the
            // picker's MaxDate, so it passes the range limit.
            VoucherDTO.VoucherDate=CenteringInvoiceDetails.ToDate;
            VoucherDTO.Amount = CenteringInvoiceDetails.ClosingBalance;
            VoucherDTO.IsMonthlyBill = true;
            // These three fixed values match the only item in each disabled select. They mark the
            // voucher as a debit-side discount and cannot be changed in the form.
            VoucherDTO.DrCr = "Dr";
            VoucherDTO.Type = "CDC";
            VoucherDTO.Code = "Discount";
            isVisible = false;
            StateHasChanged();
        }

    }
}
