/*
 * Builds the add-or-edit form for one outward entry as a hand-written render tree. It shows a
 * breadcrumb header, then an EditForm over InOutwardDetailDTO with a left column of fields and a
 * right column listing stock per godown or supplier. The material row adds lines to _items, and
 * the optional scaffolding block adds lines to _scaffoldingItems; both lists go to child list
 * components further down. Most inputs pair a Value read from component state with a ValueChanged
 * callback that writes it back or calls a named handler on this class. Flags in settingsViewModel
 * decide which blocks appear. A non-empty type, or any added item, locks the lookups that the
 * lines depend on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Newtonsoft.Json;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Transactions.Outward;

public partial class AddOrUpdate : ComponentBase
{
    /// <summary>
    /// Runs on every render and writes the whole tree again; the renderer diffs it against the last
    /// one. The integer on each Open/Add call is a sequence number that marks that call's place in
    /// the source, not its place in the output, so numbers must stay unique and keep rising through
    /// the method. Attributes must follow their OpenComponent or OpenElement before any child
    /// content, and each Open needs its matching Close, or the builder throws.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // These local constants hold SVG markup, not icon names. They are passed as AdornmentIcon
        // or Icon values, and every nested fragment lambda below can use them. Editing one changes
        // only how that adornment draws.
        const string dateIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";
        const string textIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><g><path d=\"M2.5,4v3h5v12h3V7h5V4H2.5z M21.5,9h-9v3h3v7h3v-7h3V9z\"/></g></g></g>";
        const string addIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
        const string materialTypeIcon = "<path d=\"M0 0h24v24H0zm0 0h24v24H0zm0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 0H4v2h16V0zM4 24h16v-2H4v2zM20 4H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zm-8 2.75c1.24 0 2.25 1.01 2.25 2.25s-1.01 2.25-2.25 2.25S9.75 10.24 9.75 9 10.76 6.75 12 6.75zM17 17H7v-1.5c0-1.67 3.33-2.5 5-2.5s5 .83 5 2.5V17z\"/>";
        const string numberIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 8h2v8H5zm7 0H9c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4zm7-6h-3c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4z\"/><path d=\"M4 6h16v12H4z\" fill=\"none\"/><path d=\"M2 4v16h20V4H2zm2 14V6h16v12H4z\"/>";
        const string descriptionIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M14 2H6c-1.1 0-1.99.9-1.99 2L4 20c0 1.1.89 2 1.99 2H18c1.1 0 2-.9 2-2V8l-6-6zm2 16H8v-2h8v2zm0-4H8v-2h8v2zm-3-5V3.5L18.5 9H13z\"/>";
        const string amountIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M13.66,7C13.1,5.82,11.9,5,10.5,5L6,5V3h12v2l-3.26,0c0.48,0.58,0.84,1.26,1.05,2L18,7v2l-2.02,0c-0.25,2.8-2.61,5-5.48,5 H9.77l6.73,7h-2.77L7,14v-2h3.5c1.76,0,3.22-1.3,3.46-3L6,9V7L13.66,7z\"/></g></g>";
        // One flex layout class, shared by the loading overlay and most rows of fields. Changing
        // it restyles all of them at once. The wrap and gap let the fields in a row flow onto new
        // lines on narrow screens.
        const string itemClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1";

        builder.OpenComponent<MudPaper>(0);
        // ChildContent is a delegate that MudPaper runs when it renders itself. Each nesting level
        // gets its own builder parameter (builder2, builder3 and so on), so every lambda writes
        // into the frame tree of the component that invoked it, never into an outer one.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(builder2 =>
        {
            builder2.OpenComponent<MudBreadcrumbs>(2);
            builder2.AddAttribute(3, "Items", _breadcrumbItems);
            builder2.CloseComponent();

            // EditForm wraps InOutwardDetailDTO in an EditContext, which the validator and
            // ValidationSummary below read through a cascade. The extra onclick attribute is
            // passed through to the rendered form element, so FormClick runs on a click anywhere
            // inside the form, including clicks on inputs and buttons.
            builder2.OpenComponent<EditForm>(5);
            builder2.AddAttribute(6, "Model", InOutwardDetailDTO);
            // OnValidSubmit is called only after the EditContext validates cleanly. The only
            // trigger inside this form is the ButtonType.Submit button near the end, which is
            // itself rendered only when there are lines to save.
            builder2.AddAttribute(7, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            builder2.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FormClick));
            // The generic fragment form receives the EditContext that the EditForm creates. Every
            // field beneath is rendered inside that context.
            builder2.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => builder3 =>
            {
                // The validator must sit inside the EditForm to pick up the cascaded EditContext.
                // Without it, data-annotation rules on the DTO are never checked, and
                // OnValidSubmit fires for any model.
                builder3.OpenComponent<DataAnnotationsValidator>(10);
                builder3.CloseComponent();

                builder3.OpenComponent<MudGrid>(12);
                builder3.AddAttribute(13, "ChildContent", (RenderFragment)(builder4 =>
                {
                    // A dark overlay with an indeterminate spinner covers the grid while isVisible
                    // is true. Absolute makes it position against its container instead of the
                    // whole viewport, so only this form is blocked while handlers do their work.
                    builder4.OpenComponent<MudOverlay>(14);
                    builder4.AddAttribute(15, "Visible", isVisible);
                    builder4.AddAttribute(16, "Class", itemClass);
                    builder4.AddAttribute(17, "DarkBackground", true);
                    builder4.AddAttribute(18, "Absolute", true);
                    builder4.AddAttribute(19, "ChildContent", (RenderFragment)(builder5 =>
                    {
                        builder5.OpenComponent<MudProgressCircular>(20);
                        builder5.AddAttribute(21, "Color", Color.Secondary);
                        builder5.AddAttribute(22, "Indeterminate", true);
                        builder5.CloseComponent();
                    }));
                    builder4.CloseComponent();

                    // The grid splits into 9 columns for the form and 3 for the stock table
                    // (below) on medium screens and up. Both use 12 on xs and sm, so they stack
                    // there.
                    builder4.OpenComponent<MudItem>(24);
                    builder4.AddAttribute(25, "xs", 12);
                    builder4.AddAttribute(26, "sm", 12);
                    builder4.AddAttribute(27, "md", 9);
                    builder4.AddAttribute(28, "ChildContent", (RenderFragment)(builder5 =>
                    {
                        builder5.OpenComponent<MudPaper>(29);
                        builder5.AddAttribute(30, "Elevation", 1);
                        builder5.AddAttribute(31, "ChildContent", (RenderFragment)(builder6 =>
                        {
                            builder6.OpenComponent<MudItem>(32);
                            builder6.AddAttribute(33, "Class", itemClass);
                            builder6.AddAttribute(34, "xs", 12);
                            builder6.AddAttribute(35, "sm", 12);
                            builder6.AddAttribute(36, "md", 12);
                            builder6.AddAttribute(37, "ChildContent", (RenderFragment)(builder7 =>
                            {
                                // Each switch in this row appears only when its settings flag is
                                // on. Each writes straight into the DTO, and the next render uses
                                // the new value: IsMonthlyBill picks the date layout, and
                                // IsScaffolding shows the scaffolding blocks.
                                if (settingsViewModel.IsMonthlyBill)
                                {
                                    builder7.OpenComponent<MudSwitch<bool>>(38);
                                    builder7.AddAttribute(39, "Label", "Monthly Bill");
                                    builder7.AddAttribute(40, "Color", Color.Success);
                                    builder7.AddAttribute(41, "UnCheckedColor", Color.Error);
                                    // This is an exact, case-sensitive string comparison. The
                                    // switch is enabled only when TypeOfMaterial is exactly
                                    // "Pieces", one of the two values offered by the select below;
                                    // "Feet", null or any other spelling leaves it disabled.
                                    builder7.AddAttribute(42, "Disabled", InOutwardDetailDTO.TypeOfMaterial != "Pieces");
                                    builder7.AddAttribute(43, "Value", InOutwardDetailDTO.IsMonthlyBill);
                                    builder7.AddAttribute(44, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => InOutwardDetailDTO.IsMonthlyBill = value));
                                    builder7.CloseComponent();
                                }
                                if (settingsViewModel.IsOutwardTaxBill)
                                {
                                    builder7.OpenComponent<MudSwitch<bool>>(45);
                                    builder7.AddAttribute(46, "Label", "Day Tax Bill");
                                    builder7.AddAttribute(47, "Color", Color.Success);
                                    builder7.AddAttribute(48, "UnCheckedColor", Color.Error);
                                    // The Disabled state reads the settings flag, not the DTO's
                                    // IsMonthlyBill. Turning the Monthly Bill switch on or off for
                                    // this entry therefore does not enable or disable this switch.
                                    builder7.AddAttribute(49, "Disabled", !settingsViewModel.IsMonthlyBill);
                                    builder7.AddAttribute(50, "Value", InOutwardDetailDTO.IsOutwardTaxBill);
                                    builder7.AddAttribute(51, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => InOutwardDetailDTO.IsOutwardTaxBill = value));
                                    builder7.CloseComponent();
                                }
                                if (settingsViewModel.OutwardFormScaffoldingCheckBoxVisible)
                                {
                                    builder7.OpenComponent<MudSwitch<bool>>(52);
                                    builder7.AddAttribute(53, "Label", "Scaffolding");
                                    builder7.AddAttribute(54, "Color", Color.Success);
                                    builder7.AddAttribute(55, "UnCheckedColor", Color.Error);
                                    builder7.AddAttribute(56, "Value", InOutwardDetailDTO.IsScaffolding);
                                    builder7.AddAttribute(57, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => InOutwardDetailDTO.IsScaffolding = value));
                                    builder7.CloseComponent();
                                }
                            }));
                            builder6.CloseComponent();

                            builder6.OpenComponent<MudItem>(59);
                            builder6.AddAttribute(60, "Class", itemClass);
                            builder6.AddAttribute(61, "xs", 12);
                            builder6.AddAttribute(62, "sm", 12);
                            builder6.AddAttribute(63, "md", 12);
                            builder6.AddAttribute(64, "ChildContent", (RenderFragment)(builder7 =>
                            {
                                builder7.OpenComponent<MudHidden>(65);
                                builder7.AddAttribute(66, "Value", InOutwardDetailDTO.OutwardDetailId);
                                builder7.AddAttribute(67, "ValueChanged", EventCallback.Factory.Create<long>(this, value => InOutwardDetailDTO.OutwardDetailId = value));
                                builder7.CloseComponent();

                                // A monthly bill gets a single date-only picker and no due date.
                                // Any other bill gets a date-and-time pair for both the outward
                                // date and the due date, each made of a visible date picker and a
                                // hidden time picker.
                                if (InOutwardDetailDTO.IsMonthlyBill)
                                {
                                    builder7.OpenElement(68, "div");
                                    builder7.AddAttribute(69, "style", "position:relative;");
                                    builder7.OpenComponent<MudDatePicker>(70);
                                    // The same rule recurs throughout the form: whenever type is
                                    // non-empty, this field and the other lookups below become
                                    // read-only.
                                    builder7.AddAttribute(71, "ReadOnly", !string.IsNullOrEmpty(type));
                                    builder7.AddAttribute(72, "PickerVariant", PickerVariant.Dialog);
                                    builder7.AddAttribute(73, "Margin", Margin.Dense);
                                    builder7.AddAttribute(74, "Variant", Variant.Outlined);
                                    builder7.AddAttribute(75, "Adornment", Adornment.End);
                                    builder7.AddAttribute(76, "AdornmentIcon", dateIcon);
                                    builder7.AddAttribute(77, "Label", "Outward Date");
                                    builder7.AddAttribute(78, "Editable", true);
                                    builder7.AddAttribute(79, "DateFormat", "dd/MM/yyyy");
                                    // Date is bound one way only. The picker's text goes to
                                    // DateChanged in the DateFormat given just above, so the DTO's
                                    // OutwardDate changes only if DateChanged writes it from that
                                    // text.
                                    builder7.AddAttribute(80, "Date", (DateTime?)InOutwardDetailDTO.OutwardDate);
                                    builder7.AddAttribute(81, "TextChanged", EventCallback.Factory.Create<string>(this, DateChanged));
                                    // MaxDate caps the outward date at the current due date, and
                                    // the due date picker's MinDate mirrors it. Together they stop
                                    // the user from picking an outward date after the due date in
                                    // the picker. In the monthly branch no due date picker is
                                    // shown, but any DueDate already held still caps this date.
                                    builder7.AddAttribute(82, "MaxDate", InOutwardDetailDTO.DueDate);
                                    builder7.AddAttribute(83, "Color", Color.Warning);
                                    builder7.CloseComponent();
                                    builder7.CloseElement();
                                }
                                else
                                {
                                    builder7.OpenElement(84, "div");
                                    builder7.AddAttribute(85, "style", "position:relative;");
                                    builder7.OpenComponent<MudDatePicker>(86);
                                    builder7.AddAttribute(87, "ReadOnly", !string.IsNullOrEmpty(type));
                                    builder7.AddAttribute(88, "PickerVariant", PickerVariant.Dialog);
                                    builder7.AddAttribute(89, "Margin", Margin.Dense);
                                    builder7.AddAttribute(90, "Variant", Variant.Outlined);
                                    builder7.AddAttribute(91, "Adornment", Adornment.End);
                                    builder7.AddAttribute(92, "AdornmentIcon", dateIcon);
                                    builder7.AddAttribute(93, "Label", "Outward Date");
                                    builder7.AddAttribute(94, "Editable", true);
                                    // "hh" with "tt" gives a 12-hour clock with an AM/PM marker,
                                    // so a time of 14:30 shows as 02:30 PM. DateChanged receives
                                    // the text in this format, not the date-only one used for
                                    // monthly bills.
                                    builder7.AddAttribute(95, "DateFormat", "dd/MM/yyyy hh:mm tt");
                                    builder7.AddAttribute(96, "Date", (DateTime?)InOutwardDetailDTO.OutwardDate);
                                    builder7.AddAttribute(97, "TextChanged", EventCallback.Factory.Create<string>(this, DateChanged));
                                    builder7.AddAttribute(98, "MaxDate", InOutwardDetailDTO.DueDate);
                                    builder7.AddAttribute(99, "Color", Color.Warning);
                                    // Closing the date picker calls OpenTimer. The time picker
                                    // that follows is the second half of the entry; it has no
                                    // visible input of its own.
                                    builder7.AddAttribute(100, "PickerClosed", EventCallback.Factory.Create(this, OpenTimer));
                                    builder7.CloseComponent();
                                    // display:none hides this picker's input box. Its chosen value
                                    // is kept in TimeS through TimeChanged, and closing it calls
                                    // AddTimeToDatetime, which receives TimeS after the user's
                                    // pick.
                                    builder7.OpenComponent<MudTimePicker>(102);
                                    builder7.AddAttribute(103, "PickerVariant", PickerVariant.Dialog);
                                    builder7.AddAttribute(104, "Margin", Margin.Dense);
                                    builder7.AddAttribute(105, "Style", "display:none;");
                                    builder7.AddAttribute(106, "Variant", Variant.Outlined);
                                    builder7.AddAttribute(107, "Adornment", Adornment.End);
                                    builder7.AddAttribute(108, "PickerClosed", EventCallback.Factory.Create(this, AddTimeToDatetime));
                                    builder7.AddAttribute(109, "Time", TimeS);
                                    builder7.AddAttribute(110, "TimeChanged", EventCallback.Factory.Create<TimeSpan?>(this, value => TimeS = value));
                                    // The reference is assigned only after this component has
                                    // rendered, so TimePicket is null during the first
                                    // initialisation. It is set again whenever this branch renders
                                    // again after the monthly switch is turned off.
                                    builder7.AddComponentReferenceCapture(111, value => TimePicket = (MudTimePicker)value);
                                    builder7.CloseComponent();
                                    builder7.CloseElement();

                                    // The due date uses the same two-step pattern with its own
                                    // state: TimeSDD, TimePicketDD, OpenTimerDD and
                                    // AddTimeToDatetimeDD. Unlike the outward date, it has no
                                    // ReadOnly tie to type.
                                    builder7.OpenElement(113, "div");
                                    builder7.AddAttribute(114, "style", "position:relative;");
                                    builder7.OpenComponent<MudDatePicker>(115);
                                    builder7.AddAttribute(116, "PickerVariant", PickerVariant.Dialog);
                                    builder7.AddAttribute(117, "Margin", Margin.Dense);
                                    builder7.AddAttribute(118, "Variant", Variant.Outlined);
                                    builder7.AddAttribute(119, "Adornment", Adornment.End);
                                    builder7.AddAttribute(120, "AdornmentIcon", dateIcon);
                                    builder7.AddAttribute(121, "Label", "Due Date");
                                    builder7.AddAttribute(122, "Editable", true);
                                    builder7.AddAttribute(123, "DateFormat", "dd/MM/yyyy hh:mm tt");
                                    builder7.AddAttribute(124, "Date", InOutwardDetailDTO.DueDate);
                                    builder7.AddAttribute(125, "TextChanged", EventCallback.Factory.Create<string>(this, DueDateChanged));
                                    builder7.AddAttribute(126, "MinDate", (DateTime?)InOutwardDetailDTO.OutwardDate);
                                    builder7.AddAttribute(127, "Color", Color.Warning);
                                    builder7.AddAttribute(128, "PickerClosed", EventCallback.Factory.Create(this, OpenTimerDD));
                                    builder7.CloseComponent();
                                    builder7.OpenComponent<MudTimePicker>(130);
                                    builder7.AddAttribute(131, "PickerVariant", PickerVariant.Dialog);
                                    builder7.AddAttribute(132, "Margin", Margin.Dense);
                                    builder7.AddAttribute(133, "Style", "display:none;");
                                    builder7.AddAttribute(134, "Variant", Variant.Outlined);
                                    builder7.AddAttribute(135, "Adornment", Adornment.End);
                                    builder7.AddAttribute(136, "PickerClosed", EventCallback.Factory.Create(this, AddTimeToDatetimeDD));
                                    builder7.AddAttribute(137, "Time", TimeSDD);
                                    builder7.AddAttribute(138, "TimeChanged", EventCallback.Factory.Create<TimeSpan?>(this, value => TimeSDD = value));
                                    builder7.AddComponentReferenceCapture(139, value => TimePicketDD = (MudTimePicker)value);
                                    builder7.CloseComponent();
                                    builder7.CloseElement();
                                }

                                builder7.OpenComponent<MudTextField<string>>(140);
                                builder7.AddAttribute(141, "Margin", Margin.Dense);
                                builder7.AddAttribute(142, "Variant", Variant.Outlined);
                                builder7.AddAttribute(143, "Adornment", Adornment.End);
                                builder7.AddAttribute(144, "AdornmentIcon", textIcon);
                                builder7.AddAttribute(145, "Label", "No");
                                builder7.AddAttribute(146, "Value", InOutwardDetailDTO.DCode);
                                builder7.AddAttribute(147, "Clearable", true);
                                builder7.CloseComponent();

                                builder7.OpenComponent<MudTextField<string>>(149);
                                builder7.AddAttribute(150, "Margin", Margin.Dense);
                                builder7.AddAttribute(151, "Variant", Variant.Outlined);
                                builder7.AddAttribute(152, "Adornment", Adornment.End);
                                builder7.AddAttribute(153, "AdornmentIcon", textIcon);
                                builder7.AddAttribute(154, "Label", "Ref No");
                                builder7.AddAttribute(155, "Value", InOutwardDetailDTO.DcNo);
                                builder7.AddAttribute(156, "ValueChanged", EventCallback.Factory.Create<string>(this, value => InOutwardDetailDTO.DcNo = value));
                                builder7.CloseComponent();

                                // The godown/supplier picker appears here only when every inward
                                // or outward movement goes into stock entries. In that mode, the
                                // material row below stays hidden until SelectedOutSourceDetails
                                // is set.
                                if (settingsViewModel.EveryInOutInsertIntoStockEntryInOut)
                                {
                                    builder7.OpenComponent<MudAutocomplete<DropDownDTO>>(157);
                                    // A null MaxItems lets the autocomplete list every match the
                                    // search function returns, instead of cutting the list at a
                                    // fixed count.
                                    builder7.AddAttribute(158, "MaxItems", default(int?));
                                    builder7.AddAttribute(159, "Variant", Variant.Outlined);
                                    builder7.AddAttribute(160, "Adornment", Adornment.End);
                                    builder7.AddAttribute(161, "AnchorOrigin", Origin.BottomCenter);
                                    builder7.AddAttribute(162, "Margin", Margin.Dense);
                                    builder7.AddAttribute(163, "ReadOnly", !string.IsNullOrEmpty(type));
                                    builder7.AddAttribute(164, "Label", "Godown/Supplier");
                                    builder7.AddAttribute(165, "Value", SelectedOutSourceDetails);
                                    builder7.AddAttribute(166, "ValueChanged", EventCallback.Factory.Create<DropDownDTO>(this, OutSourceIdHasChage));
                                    builder7.AddAttribute(167, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<DropDownDTO>>>(OutSourceDetailsSearch));
                                    // With exactly one source in outSourceDetails, the picker is
                                    // locked, since there is nothing else to choose. Count()
                                    // enumerates the sequence again on every render.
                                    builder7.AddAttribute(168, "Disabled", outSourceDetails.Count() == 1);
                                    builder7.AddAttribute(169, "ToStringFunc", new Func<DropDownDTO, string>(e => e.Text));
                                    builder7.AddAttribute(170, "Strict", false);
                                    builder7.CloseComponent();
                                }
                            }));
                            builder6.CloseComponent();

                            builder6.OpenComponent<MudItem>(172);
                            builder6.AddAttribute(173, "Class", itemClass);
                            builder6.AddAttribute(174, "xs", 12);
                            builder6.AddAttribute(175, "sm", 12);
                            builder6.AddAttribute(176, "md", 12);
                            builder6.AddAttribute(177, "ChildContent", (RenderFragment)(builder7 =>
                            {
                                builder7.OpenComponent<MudAutocomplete<DropDownDTO>>(178);
                                builder7.AddAttribute(179, "MaxItems", default(int?));
                                builder7.AddAttribute(180, "Variant", Variant.Outlined);
                                builder7.AddAttribute(181, "Adornment", Adornment.End);
                                builder7.AddAttribute(182, "AnchorOrigin", Origin.BottomCenter);
                                builder7.AddAttribute(183, "Margin", Margin.Dense);
                                builder7.AddAttribute(184, "ReadOnly", !string.IsNullOrEmpty(type));
                                builder7.AddAttribute(185, "Label", "Customers(s)");
                                builder7.AddAttribute(186, "Value", SelectedCustomerDetail);
                                builder7.AddAttribute(187, "ValueChanged", EventCallback.Factory.Create<DropDownDTO>(this, CustomerHasChanged));
                                // Once _items holds any line, the customer and site pickers are
                                // disabled, as is the material type select. Every added line
                                // therefore shares one customer, one site and one material type. A
                                // non-empty type also disables both pickers.
                                builder7.AddAttribute(188, "Disabled", _items.Any() || !string.IsNullOrEmpty(type));
                                builder7.AddAttribute(189, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<DropDownDTO>>>(CustomerSearch));
                                builder7.AddAttribute(190, "ToStringFunc", new Func<DropDownDTO, string>(e => e.Text));
                                builder7.AddAttribute(191, "Strict", false);
                                builder7.AddAttribute(192, "Clearable", true);
                                // Pressing the clear button calls ClearCustomerHasChanged, a
                                // handler separate from CustomerHasChanged, so clearing the field
                                // can run its own steps.
                                builder7.AddAttribute(193, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearCustomerHasChanged));
                                builder7.CloseComponent();

                                builder7.OpenComponent<MudIconButton>(195);
                                builder7.AddAttribute(196, "Icon", addIcon);
                                builder7.AddAttribute(197, "Size", Size.Small);
                                builder7.AddAttribute(198, "Variant", Variant.Filled);
                                builder7.AddAttribute(199, "Color", Color.Secondary);
                                // The lambda discards the click arguments and starts customer
                                // creation. The button next to the site picker does the same
                                // through CreateAsync.
                                builder7.AddAttribute(200, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => CreateCustomerAsync()));
                                builder7.CloseComponent();

                                builder7.OpenComponent<MudAutocomplete<DropDownDTO>>(202);
                                builder7.AddAttribute(203, "MaxItems", default(int?));
                                builder7.AddAttribute(204, "Variant", Variant.Outlined);
                                builder7.AddAttribute(205, "Adornment", Adornment.End);
                                builder7.AddAttribute(206, "AnchorOrigin", Origin.BottomCenter);
                                builder7.AddAttribute(207, "Margin", Margin.Dense);
                                builder7.AddAttribute(208, "ReadOnly", !string.IsNullOrEmpty(type));
                                builder7.AddAttribute(209, "Label", "Site(s)");
                                builder7.AddAttribute(210, "Value", SelectedSiteLocationDetail);
                                builder7.AddAttribute(211, "ValueChanged", EventCallback.Factory.Create<DropDownDTO>(this, SiteLocationHasChanged));
                                builder7.AddAttribute(212, "Disabled", _items.Any() || !string.IsNullOrEmpty(type));
                                builder7.AddAttribute(213, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<DropDownDTO>>>(SiteLocationSearch));
                                builder7.AddAttribute(214, "ToStringFunc", new Func<DropDownDTO, string>(e => e.Text));
                                builder7.AddAttribute(215, "Strict", false);
                                builder7.AddAttribute(216, "Clearable", true);
                                builder7.AddAttribute(217, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearSiteLocationHasChanged));
                                builder7.CloseComponent();

                                builder7.OpenComponent<MudIconButton>(219);
                                builder7.AddAttribute(220, "Icon", addIcon);
                                builder7.AddAttribute(221, "Size", Size.Small);
                                builder7.AddAttribute(222, "Variant", Variant.Filled);
                                builder7.AddAttribute(223, "Color", Color.Secondary);
                                builder7.AddAttribute(224, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => CreateAsync()));
                                builder7.CloseComponent();

                                // The select offers only the strings "Pieces" and "Feet", and
                                // other checks in this method compare against those exact values.
                                // Choices go through TypeOfMaterialValueChanged rather than a
                                // direct assignment.
                                if (settingsViewModel.MaterialMasterShowTypeOfMaterialDropDown)
                                {
                                    builder7.OpenComponent<MudSelect<string>>(225);
                                    builder7.AddAttribute(226, "ReadOnly", !string.IsNullOrEmpty(type));
                                    builder7.AddAttribute(227, "Margin", Margin.Dense);
                                    builder7.AddAttribute(228, "Label", "Type Of Material");
                                    builder7.AddAttribute(229, "MultiSelection", false);
                                    builder7.AddAttribute(230, "Variant", Variant.Outlined);
                                    builder7.AddAttribute(231, "Adornment", Adornment.End);
                                    builder7.AddAttribute(232, "AdornmentIcon", materialTypeIcon);
                                    builder7.AddAttribute(233, "Value", InOutwardDetailDTO.TypeOfMaterial);
                                    builder7.AddAttribute(234, "ValueChanged", EventCallback.Factory.Create<string>(this, TypeOfMaterialValueChanged));
                                    builder7.AddAttribute(235, "Validation", new Func<string>(() => InOutwardDetailDTO.TypeOfMaterial));
                                    builder7.AddAttribute(236, "Disabled", _items.Any() || !string.IsNullOrEmpty(type));
                                    builder7.AddAttribute(237, "ChildContent", (RenderFragment)(builder8 =>
                                    {
                                        builder8.OpenComponent<MudSelectItem<string>>(238);
                                        builder8.AddAttribute(239, "Value", "Pieces");
                                        builder8.AddAttribute(240, "ChildContent", (RenderFragment)(builder9 => builder9.AddContent(241, "Pieces")));
                                        builder8.CloseComponent();
                                        builder8.OpenComponent<MudSelectItem<string>>(243);
                                        builder8.AddAttribute(244, "Value", "Feet");
                                        builder8.AddAttribute(245, "ChildContent", (RenderFragment)(builder9 => builder9.AddContent(246, "Feet")));
                                        builder8.CloseComponent();
                                    }));
                                    builder7.CloseComponent();
                                }

                                // The summary lists every message the DataAnnotationsValidator has
                                // placed on the EditContext, whichever field it came from.
                                builder7.OpenComponent<ValidationSummary>(247);
                                builder7.CloseComponent();
                            }));
                            builder6.CloseComponent();

                            builder6.OpenComponent<MudItem>(249);
                            builder6.AddAttribute(250, "Class", itemClass);
                            builder6.AddAttribute(251, "xs", 12);
                            builder6.AddAttribute(252, "sm", 12);
                            builder6.AddAttribute(253, "md", 12);
                            builder6.AddAttribute(254, "ChildContent", (RenderFragment)(builder7 =>
                            {
                                // && binds tighter than ||. With stock-entry mode on, the material
                                // row needs a godown/supplier to be chosen first. With the mode
                                // off, the right-hand side is true and the row always shows. For
                                // example, mode on with no source picked evaluates to false ||
                                // false, and the row is hidden.
                                if (SelectedOutSourceDetails != null && settingsViewModel.EveryInOutInsertIntoStockEntryInOut || !settingsViewModel.EveryInOutInsertIntoStockEntryInOut)
                                {
                                    builder7.OpenComponent<MudAutocomplete<MaterialPriceDTO>>(255);
                                    builder7.AddAttribute(256, "MaxItems", default(int?));
                                    builder7.AddAttribute(257, "MultiSelection", "false");
                                    builder7.AddAttribute(258, "Variant", Variant.Outlined);
                                    builder7.AddAttribute(259, "Adornment", Adornment.End);
                                    builder7.AddAttribute(260, "AnchorOrigin", Origin.BottomCenter);
                                    builder7.AddAttribute(261, "Margin", Margin.Dense);
                                    builder7.AddAttribute(262, "ReadOnly", !string.IsNullOrEmpty(type));
                                    builder7.AddAttribute(263, "Label", "Material (s)");
                                    builder7.AddAttribute(264, "Value", SelectedMeterialMaster);
                                    builder7.AddAttribute(265, "ValueChanged", EventCallback.Factory.Create<MaterialPriceDTO>(this, MaterialHasChage));
                                    builder7.AddAttribute(266, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<MaterialPriceDTO>>>(MeterialSearch));
                                    // A null selection renders as null text, and a material with
                                    // no name renders as an empty string, so the box never shows
                                    // "null".
                                    builder7.AddAttribute(267, "ToStringFunc", new Func<MaterialPriceDTO, string>(e => e == null ? null : e.MaterialName ?? ""));
                                    builder7.AddAttribute(268, "Strict", false);
                                    builder7.CloseComponent();

                                    // In stock-entry mode, available stock and booked stock are
                                    // shown read-only next to the chosen material. Their setters
                                    // exist only to satisfy the field's binding.
                                    if (settingsViewModel.EveryInOutInsertIntoStockEntryInOut)
                                    {
                                        builder7.OpenComponent<MudTextField<decimal>>(269);
                                        builder7.AddAttribute(270, "Variant", Variant.Outlined);
                                        builder7.AddAttribute(271, "ReadOnly", true);
                                        builder7.AddAttribute(272, "Adornment", Adornment.End);
                                        builder7.AddAttribute(273, "AdornmentIcon", numberIcon);
                                        builder7.AddAttribute(274, "Label", "Available Stocks");
                                        builder7.AddAttribute(275, "Margin", Margin.Dense);
                                        builder7.AddAttribute(276, "Value", Stock);
                                        builder7.AddAttribute(277, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Stock = value));
                                        builder7.CloseComponent();

                                        builder7.OpenComponent<MudTextField<decimal>>(279);
                                        builder7.AddAttribute(280, "Variant", Variant.Outlined);
                                        builder7.AddAttribute(281, "ReadOnly", true);
                                        builder7.AddAttribute(282, "Adornment", Adornment.End);
                                        builder7.AddAttribute(283, "AdornmentIcon", numberIcon);
                                        builder7.AddAttribute(284, "Label", "Booking Stock");
                                        builder7.AddAttribute(285, "Margin", Margin.Dense);
                                        builder7.AddAttribute(286, "Value", BookingStock);
                                        builder7.AddAttribute(287, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => BookingStock = value));
                                        builder7.CloseComponent();
                                    }

                                    // A paragraph lists extra details for the current material,
                                    // one list entry per element of additionalInfoJson, written as
                                    // Description, " - ", Qty.
                                    builder7.OpenElement(288, "p");
                                    List<ColumnBoxDetailsModel> columnBoxDetails = new List<ColumnBoxDetailsModel>();
                                    if (additionalInfoJson != null)
                                    {
                                        // The JSON is parsed again on every render. A null
                                        // additionalInfoJson leaves an empty list and renders an
                                        // empty ul. The JSON literal null parses to null, so the
                                        // ul is skipped altogether. Malformed JSON throws from
                                        // inside rendering.
                                        columnBoxDetails = JsonConvert.DeserializeObject<List<ColumnBoxDetailsModel>>(additionalInfoJson);
                                    }
                                    if (columnBoxDetails != null)
                                    {
                                        builder7.OpenElement(289, "ul");
                                        // The sequence numbers inside the loop repeat on every
                                        // pass. That is expected, since they mark a place in the
                                        // code, not an item.
                                        foreach (ColumnBoxDetailsModel columnBoxDetail in columnBoxDetails)
                                        {
                                            builder7.OpenElement(290, "li");
                                            builder7.AddContent(291, columnBoxDetail.Description);
                                            builder7.AddContent(292, " - ");
                                            builder7.AddContent(293, columnBoxDetail.Qty);
                                            builder7.CloseElement();
                                        }
                                        builder7.CloseElement();
                                    }
                                    builder7.CloseElement();

                                    // A read-only Feet value appears only when the settings allow
                                    // it and the type is exactly "Feet".
                                    if (settingsViewModel.MaterialMasterFeetInputBoxVisible && InOutwardDetailDTO.TypeOfMaterial == "Feet")
                                    {
                                        builder7.OpenComponent<MudTextField<decimal>>(294);
                                        builder7.AddAttribute(295, "ReadOnly", true);
                                        builder7.AddAttribute(296, "Variant", Variant.Outlined);
                                        builder7.AddAttribute(297, "Adornment", Adornment.End);
                                        builder7.AddAttribute(298, "AdornmentIcon", numberIcon);
                                        builder7.AddAttribute(299, "Label", "Feet");
                                        builder7.AddAttribute(300, "Margin", Margin.Dense);
                                        builder7.AddAttribute(301, "Value", Feet);
                                        builder7.AddAttribute(302, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Feet = value));
                                        builder7.CloseComponent();
                                    }

                                    // The include/out-source entry applies only when the setting
                                    // allows it, the bill is not monthly, and stock-entry mode is
                                    // off. Every other case falls through to the plain Qty field
                                    // in the else branch.
                                    if (settingsViewModel.OutwardMaterialIncludeExcludeEligible && !InOutwardDetailDTO.IsMonthlyBill && !settingsViewModel.EveryInOutInsertIntoStockEntryInOut)
                                    {
                                        builder7.OpenComponent<MudTextField<decimal>>(303);
                                        builder7.AddAttribute(304, "Variant", Variant.Outlined);
                                        builder7.AddAttribute(305, "ReadOnly", true);
                                        builder7.AddAttribute(306, "Adornment", Adornment.End);
                                        builder7.AddAttribute(307, "AdornmentIcon", numberIcon);
                                        builder7.AddAttribute(308, "Label", "Available Stocks");
                                        builder7.AddAttribute(309, "Margin", Margin.Dense);
                                        builder7.AddAttribute(310, "Value", Stock);
                                        builder7.AddAttribute(311, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Stock = value));
                                        builder7.CloseComponent();

                                        // Rendering this branch sets OutSourceHidden to true as a
                                        // side effect. The else branch sets it to false only for
                                        // monthly bills, so a non-monthly bill in that branch
                                        // keeps whatever value was last set. The flag reaches
                                        // PartialViewItems below.
                                        OutSourceHidden = true;

                                        builder7.OpenComponent<MudSwitch<bool>>(312);
                                        // IncludeEligible is the switch's value, and its text
                                        // reads "Include" when on and "Out Source" when off. While
                                        // it is off, a godown/supplier picker appears so the
                                        // quantity can be sourced from elsewhere. IncludeDisable
                                        // can lock the switch.
                                        builder7.AddAttribute(313, "Disabled", IncludeDisable);
                                        builder7.AddAttribute(314, "Size", Size.Medium);
                                        builder7.AddAttribute(315, "Color", Color.Success);
                                        builder7.AddAttribute(316, "UnCheckedColor", Color.Error);
                                        builder7.AddAttribute(317, "Value", IncludeEligible);
                                        builder7.AddAttribute(318, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => IncludeEligible = value));
                                        builder7.AddAttribute(319, "ChildContent", (RenderFragment)(builder8 => builder8.AddContent(320, IncludeEligible ? "Include" : "Out Source")));
                                        builder7.CloseComponent();

                                        if (!IncludeEligible)
                                        {
                                            builder7.OpenComponent<MudAutocomplete<DropDownDTO>>(321);
                                            builder7.AddAttribute(322, "MaxItems", default(int?));
                                            builder7.AddAttribute(323, "Variant", Variant.Outlined);
                                            builder7.AddAttribute(324, "Adornment", Adornment.End);
                                            builder7.AddAttribute(325, "AnchorOrigin", Origin.BottomCenter);
                                            builder7.AddAttribute(326, "Margin", Margin.Dense);
                                            builder7.AddAttribute(327, "ReadOnly", !string.IsNullOrEmpty(type));
                                            builder7.AddAttribute(328, "Label", "Godown/Supplier");
                                            builder7.AddAttribute(329, "Value", SelectedOutSourceDetails);
                                            builder7.AddAttribute(330, "ValueChanged", EventCallback.Factory.Create<DropDownDTO>(this, OutSourceIdHasChage));
                                            builder7.AddAttribute(331, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<DropDownDTO>>>(OutSourceDetailsSearch));
                                            builder7.AddAttribute(332, "ToStringFunc", new Func<DropDownDTO, string>(e => e.Text));
                                            builder7.AddAttribute(333, "Strict", false);
                                            builder7.CloseComponent();
                                        }

                                        builder7.OpenComponent<MudTextField<decimal>>(334);
                                        // Qty is not assigned directly; every edit goes through
                                        // QtyChange. Unlike the else branch, this field carries no
                                        // Error flag for zero.
                                        builder7.AddAttribute(335, "ValueChanged", EventCallback.Factory.Create<decimal>(this, QtyChange));
                                        builder7.AddAttribute(336, "Variant", Variant.Outlined);
                                        builder7.AddAttribute(337, "Adornment", Adornment.End);
                                        builder7.AddAttribute(338, "AdornmentIcon", numberIcon);
                                        builder7.AddAttribute(339, "Label", "Qty");
                                        builder7.AddAttribute(340, "Value", Qty);
                                        builder7.AddAttribute(341, "Margin", Margin.Dense);
                                        builder7.CloseComponent();
                                    }
                                    else
                                    {
                                        if (InOutwardDetailDTO.IsMonthlyBill)
                                        {
                                            OutSourceHidden = false;
                                        }

                                        builder7.OpenComponent<MudTextField<decimal>>(342);
                                        builder7.AddAttribute(343, "Variant", Variant.Outlined);
                                        builder7.AddAttribute(344, "Adornment", Adornment.End);
                                        builder7.AddAttribute(345, "AdornmentIcon", numberIcon);
                                        builder7.AddAttribute(346, "Label", "Qty");
                                        // The field is flagged as an error while Qty is exactly
                                        // zero, so a fresh form with Qty 0 shows red until a
                                        // quantity is typed.
                                        builder7.AddAttribute(347, "Error", Qty == decimal.Zero);
                                        builder7.AddAttribute(348, "Margin", Margin.Dense);
                                        builder7.AddAttribute(349, "Value", Qty);
                                        builder7.AddAttribute(350, "ValueChanged", EventCallback.Factory.Create<decimal>(this, QtyChange));
                                        builder7.CloseComponent();
                                    }

                                    // Include and Exclude are passed on only when each is above
                                    // zero and the include/exclude setting is on.
                                    if (Include > decimal.Zero && settingsViewModel.OutwardMaterialIncludeExcludeEligible)
                                    {
                                        builder7.OpenComponent<MudHidden>(351);
                                        builder7.AddAttribute(352, "Variant", "Variant.Outlined");
                                        builder7.AddAttribute(353, "ReadOnly", "true");
                                        builder7.AddAttribute(354, "Adornment", "Adornment.End");
                                        builder7.AddAttribute(355, "AdornmentIcon", numberIcon);
                                        builder7.AddAttribute(356, "Label", "Include");
                                        builder7.AddAttribute(357, "Margin", "Margin.Dense");
                                        builder7.AddAttribute(358, "Value", Include);
                                        builder7.AddAttribute(359, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Include = value));
                                        builder7.CloseComponent();
                                    }

                                    if (Exclude > decimal.Zero && settingsViewModel.OutwardMaterialIncludeExcludeEligible)
                                    {
                                        builder7.OpenComponent<MudHidden>(360);
                                        builder7.AddAttribute(361, "Variant", "Variant.Outlined");
                                        builder7.AddAttribute(362, "ReadOnly", "true");
                                        builder7.AddAttribute(363, "Adornment", "Adornment.End");
                                        builder7.AddAttribute(364, "AdornmentIcon", numberIcon);
                                        builder7.AddAttribute(365, "Label", "Exclude");
                                        builder7.AddAttribute(366, "Margin", "Margin.Dense");
                                        builder7.AddAttribute(367, "Value", Exclude);
                                        builder7.AddAttribute(368, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Exclude = value));
                                        builder7.CloseComponent();
                                    }

                                    builder7.OpenComponent<MudTextField<decimal>>(369);
                                    builder7.AddAttribute(370, "Variant", Variant.Outlined);
                                    builder7.AddAttribute(371, "Adornment", Adornment.End);
                                    builder7.AddAttribute(372, "AdornmentIcon", numberIcon);
                                    // Rate stays read-only, and the add button stays disabled,
                                    // while Qty is zero, so a zero-quantity line cannot be added
                                    // from this row. Any non-zero Qty, including a negative one,
                                    // enables both.
                                    builder7.AddAttribute(373, "ReadOnly", Qty == decimal.Zero);
                                    builder7.AddAttribute(374, "Label", "Rate");
                                    builder7.AddAttribute(375, "Margin", Margin.Dense);
                                    builder7.AddAttribute(376, "Value", Rate);
                                    builder7.AddAttribute(377, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Rate = value));
                                    builder7.CloseComponent();

                                    builder7.OpenComponent<MudIconButton>(379);
                                    builder7.AddAttribute(380, "Size", Size.Small);
                                    builder7.AddAttribute(381, "Variant", Variant.Filled);
                                    builder7.AddAttribute(382, "Icon", addIcon);
                                    builder7.AddAttribute(383, "Disabled", Qty == decimal.Zero);
                                    // AddItem takes the current material, Qty and Rate into
                                    // _items. As soon as _items is non-empty, the customer, site
                                    // and type pickers lock on the next render, and the submit
                                    // button appears.
                                    builder7.AddAttribute(384, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddItem));
                                    builder7.AddAttribute(385, "Color", Color.Secondary);
                                    builder7.CloseComponent();
                                }
                            }));
                            builder6.CloseComponent();

                            // The scaffolding entry block and its list below render only when the
                            // setting shows the scaffolding switch and the user has turned it on.
                            // Turning the switch off hides both, but does not clear
                            // _scaffoldingItems.
                            if (settingsViewModel.OutwardFormScaffoldingCheckBoxVisible && InOutwardDetailDTO.IsScaffolding)
                            {
                                builder6.OpenComponent<MudItem>(386);
                                builder6.AddAttribute(387, "Class", itemClass);
                                builder6.AddAttribute(388, "xs", 12);
                                builder6.AddAttribute(389, "sm", 12);
                                builder6.AddAttribute(390, "md", 12);
                                builder6.AddAttribute(391, "ChildContent", (RenderFragment)(builder7 =>
                                {
                                    builder7.OpenComponent<MudPaper>(392);
                                    builder7.AddAttribute(393, "Elevation", 1);
                                    builder7.AddAttribute(394, "Class", itemClass);
                                    builder7.AddAttribute(395, "xs", "12");
                                    builder7.AddAttribute(396, "sm", "12");
                                    builder7.AddAttribute(397, "md", "12");
                                    builder7.AddAttribute(398, "ChildContent", (RenderFragment)(builder8 =>
                                    {
                                        builder8.OpenComponent<MudText>(399);
                                        builder8.AddAttribute(400, "ChildContent", (RenderFragment)(builder9 => builder9.AddContent(401, "Scaffolding")));
                                        builder8.CloseComponent();

                                        builder8.OpenComponent<MudTextField<string>>(403);
                                        builder8.AddAttribute(404, "Variant", Variant.Outlined);
                                        builder8.AddAttribute(405, "Adornment", Adornment.End);
                                        builder8.AddAttribute(406, "AdornmentIcon", descriptionIcon);
                                        builder8.AddAttribute(407, "Label", "Description");
                                        // The three text fields write Info1, Info2 and Info3 of
                                        // extraInfoJsonDTO. Their placeholders form one consistent
                                        // sample, 24 × 40 = 960 and 960 × 15 = 14400, but Amount
                                        // is typed by the user and nothing here computes it.
                                        builder8.AddAttribute(408, "Placeholder", "Saram");
                                        builder8.AddAttribute(409, "Margin", Margin.Dense);
                                        builder8.AddAttribute(410, "Value", extraInfoJsonDTO.Info1);
                                        builder8.AddAttribute(411, "ValueChanged", EventCallback.Factory.Create<string>(this, value => extraInfoJsonDTO.Info1 = value));
                                        builder8.CloseComponent();

                                        builder8.OpenComponent<MudTextField<string>>(413);
                                        builder8.AddAttribute(414, "Variant", Variant.Outlined);
                                        builder8.AddAttribute(415, "Adornment", Adornment.End);
                                        builder8.AddAttribute(416, "AdornmentIcon", descriptionIcon);
                                        builder8.AddAttribute(417, "Label", "Length Width Desc");
                                        builder8.AddAttribute(418, "Placeholder", "24' X 40'");
                                        builder8.AddAttribute(419, "Margin", Margin.Dense);
                                        builder8.AddAttribute(420, "Value", extraInfoJsonDTO.Info2);
                                        builder8.AddAttribute(421, "ValueChanged", EventCallback.Factory.Create<string>(this, value => extraInfoJsonDTO.Info2 = value));
                                        builder8.CloseComponent();

                                        builder8.OpenComponent<MudTextField<string>>(423);
                                        builder8.AddAttribute(424, "Variant", Variant.Outlined);
                                        builder8.AddAttribute(425, "Adornment", Adornment.End);
                                        builder8.AddAttribute(426, "AdornmentIcon", descriptionIcon);
                                        builder8.AddAttribute(427, "Label", "Rate");
                                        builder8.AddAttribute(428, "Placeholder", "960 X 15");
                                        builder8.AddAttribute(429, "Margin", Margin.Dense);
                                        builder8.AddAttribute(430, "Value", extraInfoJsonDTO.Info3);
                                        builder8.AddAttribute(431, "ValueChanged", EventCallback.Factory.Create<string>(this, value => extraInfoJsonDTO.Info3 = value));
                                        builder8.CloseComponent();

                                        builder8.OpenComponent<MudTextField<decimal>>(433);
                                        builder8.AddAttribute(434, "Variant", Variant.Outlined);
                                        builder8.AddAttribute(435, "Adornment", Adornment.End);
                                        builder8.AddAttribute(436, "AdornmentIcon", amountIcon);
                                        builder8.AddAttribute(437, "Label", "Amount");
                                        builder8.AddAttribute(438, "Placeholder", "14400");
                                        builder8.AddAttribute(439, "Margin", Margin.Dense);
                                        builder8.AddAttribute(440, "Value", extraInfoJsonDTO.Amount);
                                        builder8.AddAttribute(441, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => extraInfoJsonDTO.Amount = value));
                                        builder8.CloseComponent();

                                        builder8.OpenComponent<MudIconButton>(443);
                                        builder8.AddAttribute(444, "Size", Size.Small);
                                        builder8.AddAttribute(445, "Variant", Variant.Filled);
                                        builder8.AddAttribute(446, "Icon", addIcon);
                                        // AddScaffoldingItem has no Disabled condition, so it can
                                        // run with empty text fields and a zero amount.
                                        builder8.AddAttribute(447, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddScaffoldingItem));
                                        builder8.AddAttribute(448, "Color", Color.Secondary);
                                        builder8.CloseComponent();
                                    }));
                                    builder7.CloseComponent();
                                }));
                                builder6.CloseComponent();
                            }

                            builder6.OpenComponent<MudItem>(449);
                            builder6.AddAttribute(450, "Class", itemClass);
                            builder6.AddAttribute(451, "xs", 12);
                            builder6.AddAttribute(452, "sm", 12);
                            builder6.AddAttribute(453, "md", 12);
                            builder6.AddAttribute(454, "ChildContent", (RenderFragment)(builder7 =>
                            {
                                // The line list gets _items itself, along with the read-only flag
                                // and the two column-visibility flags set earlier in this render:
                                // FeetHidden, and OutSourceHidden from the include branch.
                                builder7.OpenComponent<PartialViewItems>(455);
                                builder7.AddAttribute(456, "LoadDatas", _items);
                                builder7.AddAttribute(457, "ReadOnly", isReadOnly);
                                builder7.AddAttribute(458, "FeetHidden", FeetHidden);
                                builder7.AddAttribute(459, "OutSourceHidden", OutSourceHidden);
                                builder7.CloseComponent();
                            }));
                            builder6.CloseComponent();

                            if (settingsViewModel.OutwardFormScaffoldingCheckBoxVisible && InOutwardDetailDTO.IsScaffolding)
                            {
                                builder6.OpenComponent<MudItem>(460);
                                builder6.AddAttribute(461, "Class", itemClass);
                                builder6.AddAttribute(462, "xs", 12);
                                builder6.AddAttribute(463, "sm", 12);
                                builder6.AddAttribute(464, "md", 12);
                                builder6.AddAttribute(465, "ChildContent", (RenderFragment)(builder7 =>
                                {
                                    // ExtraInformation shows the scaffolding lines from
                                    // _scaffoldingItems. Together with _items, they decide whether
                                    // the submit button is shown.
                                    builder7.OpenComponent<ExtraInformation>(466);
                                    builder7.AddAttribute(467, "LoadDatas", _scaffoldingItems);
                                    builder7.AddAttribute(468, "ReadOnly", isReadOnly);
                                    builder7.CloseComponent();
                                }));
                                builder6.CloseComponent();
                            }

                            builder6.OpenComponent<MudItem>(469);
                            builder6.AddAttribute(470, "Class", itemClass);
                            builder6.AddAttribute(471, "xs", 12);
                            builder6.AddAttribute(472, "sm", 12);
                            builder6.AddAttribute(473, "md", 12);
                            builder6.AddAttribute(474, "ChildContent", (RenderFragment)(builder7 =>
                            {
                                if (settingsViewModel.OutwardFreightChargesVisible)
                                {
                                    builder7.OpenComponent<MudNumericField<decimal>>(475);
                                    builder7.AddAttribute(476, "Margin", Margin.Dense);
                                    builder7.AddAttribute(477, "Label", "Freight/Transport Charges");
                                    builder7.AddAttribute(478, "MultiSelection", "false");
                                    builder7.AddAttribute(479, "Variant", Variant.Outlined);
                                    builder7.AddAttribute(480, "Adornment", Adornment.End);
                                    builder7.AddAttribute(481, "AdornmentIcon", numberIcon);
                                    builder7.AddAttribute(482, "Validation", new Func<decimal>(() => InOutwardDetailDTO.FreightCharges));
                                    // Both conditions must hold to lock this field: at least one
                                    // line exists and the setting DisableOutwardCharges is on.
                                    // With the setting off, the charge stays editable after lines
                                    // are added. The loading and estimate fields follow the same
                                    // rule.
                                    builder7.AddAttribute(483, "Disabled", _items.Any() && settingsViewModel.DisableOutwardCharges);
                                    builder7.AddAttribute(484, "Value", InOutwardDetailDTO.FreightCharges);
                                    builder7.AddAttribute(485, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => InOutwardDetailDTO.FreightCharges = value));
                                    builder7.CloseComponent();
                                }
                                if (settingsViewModel.OutwardLoadingChargesVisible)
                                {
                                    builder7.OpenComponent<MudNumericField<decimal>>(486);
                                    builder7.AddAttribute(487, "Margin", Margin.Dense);
                                    builder7.AddAttribute(488, "Label", "Loading Charge");
                                    builder7.AddAttribute(489, "MultiSelection", "false");
                                    builder7.AddAttribute(490, "Variant", Variant.Outlined);
                                    builder7.AddAttribute(491, "Adornment", Adornment.End);
                                    builder7.AddAttribute(492, "AdornmentIcon", numberIcon);
                                    builder7.AddAttribute(493, "Validation", new Func<decimal>(() => InOutwardDetailDTO.LoadingCharges));
                                    builder7.AddAttribute(494, "Disabled", _items.Any() && settingsViewModel.DisableOutwardCharges);
                                    builder7.AddAttribute(495, "Value", InOutwardDetailDTO.LoadingCharges);
                                    builder7.AddAttribute(496, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => InOutwardDetailDTO.LoadingCharges = value));
                                    builder7.CloseComponent();

                                    builder7.OpenComponent<MudSwitch<bool>>(498);
                                    // The automatic/manual switch locks as soon as any line
                                    // exists, whatever the DisableOutwardCharges setting says. Its
                                    // text follows IsAutoCalculateLoadingCharges.
                                    builder7.AddAttribute(499, "Disabled", _items.Any());
                                    builder7.AddAttribute(500, "Size", Size.Medium);
                                    builder7.AddAttribute(501, "Color", Color.Success);
                                    builder7.AddAttribute(502, "UnCheckedColor", Color.Error);
                                    builder7.AddAttribute(503, "Value", InOutwardDetailDTO.IsAutoCalculateLoadingCharges);
                                    builder7.AddAttribute(504, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => InOutwardDetailDTO.IsAutoCalculateLoadingCharges = value));
                                    builder7.AddAttribute(505, "ChildContent", (RenderFragment)(builder8 => builder8.AddContent(506, InOutwardDetailDTO.IsAutoCalculateLoadingCharges ? "Automatic" : "Manual")));
                                    builder7.CloseComponent();
                                }
                            }));
                            builder6.CloseComponent();

                            builder6.OpenComponent<MudItem>(508);
                            builder6.AddAttribute(509, "Class", itemClass);
                            builder6.AddAttribute(510, "xs", 12);
                            builder6.AddAttribute(511, "sm", 12);
                            builder6.AddAttribute(512, "md", 12);
                            builder6.AddAttribute(513, "ChildContent", (RenderFragment)(builder7 =>
                            {
                                // The two additional charges are free-form pairs of a key and a
                                // value. Of the four fields, only Additional Charge 2 locks under
                                // the items-plus-setting rule.
                                builder7.OpenComponent<MudTextField<string>>(514);
                                builder7.AddAttribute(515, "Margin", Margin.Dense);
                                builder7.AddAttribute(516, "Label", "Additional Charge Key 1");
                                builder7.AddAttribute(517, "Variant", Variant.Outlined);
                                builder7.AddAttribute(518, "Adornment", Adornment.End);
                                builder7.AddAttribute(519, "Validation", new Func<string>(() => InOutwardDetailDTO.AdditionalChargeKey1));
                                builder7.AddAttribute(520, "Value", InOutwardDetailDTO.AdditionalChargeKey1);
                                builder7.AddAttribute(521, "ValueChanged", EventCallback.Factory.Create<string>(this, value => InOutwardDetailDTO.AdditionalChargeKey1 = value));
                                builder7.CloseComponent();

                                builder7.OpenComponent<MudNumericField<decimal>>(523);
                                builder7.AddAttribute(524, "Margin", Margin.Dense);
                                builder7.AddAttribute(525, "Label", "Additional Charge 1");
                                builder7.AddAttribute(526, "Variant", Variant.Outlined);
                                builder7.AddAttribute(527, "Adornment", Adornment.End);
                                builder7.AddAttribute(528, "Validation", new Func<decimal>(() => InOutwardDetailDTO.AdditionalChargeValue1));
                                builder7.AddAttribute(529, "Value", InOutwardDetailDTO.AdditionalChargeValue1);
                                builder7.AddAttribute(530, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => InOutwardDetailDTO.AdditionalChargeValue1 = value));
                                builder7.CloseComponent();

                                builder7.OpenComponent<MudTextField<string>>(532);
                                builder7.AddAttribute(533, "Margin", Margin.Dense);
                                builder7.AddAttribute(534, "Label", "Additional Charge Key 2");
                                builder7.AddAttribute(535, "Variant", Variant.Outlined);
                                builder7.AddAttribute(536, "Adornment", Adornment.End);
                                builder7.AddAttribute(537, "Validation", new Func<string>(() => InOutwardDetailDTO.AdditionalChargeKey2));
                                builder7.AddAttribute(538, "Value", InOutwardDetailDTO.AdditionalChargeKey2);
                                builder7.AddAttribute(539, "ValueChanged", EventCallback.Factory.Create<string>(this, value => InOutwardDetailDTO.AdditionalChargeKey2 = value));
                                builder7.CloseComponent();

                                builder7.OpenComponent<MudNumericField<decimal>>(541);
                                builder7.AddAttribute(542, "Margin", Margin.Dense);
                                builder7.AddAttribute(543, "Label", "Additional Charge 2");
                                builder7.AddAttribute(544, "Variant", Variant.Outlined);
                                builder7.AddAttribute(545, "Adornment", Adornment.End);
                                builder7.AddAttribute(546, "Validation", new Func<decimal>(() => InOutwardDetailDTO.AdditionalChargeValue2));
                                builder7.AddAttribute(547, "Disabled", _items.Any() && settingsViewModel.DisableOutwardCharges);
                                builder7.AddAttribute(548, "Value", InOutwardDetailDTO.AdditionalChargeValue2);
                                builder7.AddAttribute(549, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => InOutwardDetailDTO.AdditionalChargeValue2 = value));
                                builder7.CloseComponent();
                            }));
                            builder6.CloseComponent();

                            builder6.OpenComponent<MudItem>(551);
                            builder6.AddAttribute(552, "Class", itemClass);
                            builder6.AddAttribute(553, "xs", 12);
                            builder6.AddAttribute(554, "sm", 12);
                            builder6.AddAttribute(555, "md", 12);
                            builder6.AddAttribute(556, "ChildContent", (RenderFragment)(builder7 =>
                            {
                                if (settingsViewModel.OutwardEstimateValueVisible)
                                {
                                    // The estimate value is shown only when the setting enables
                                    // it, and its spin buttons are hidden. It locks under the same
                                    // rule as the other outward charges.
                                    builder7.OpenComponent<MudNumericField<decimal>>(557);
                                    builder7.AddAttribute(558, "Margin", Margin.Dense);
                                    builder7.AddAttribute(559, "Label", "Estimate Value");
                                    builder7.AddAttribute(560, "HideSpinButtons", true);
                                    builder7.AddAttribute(561, "MultiSelection", "false");
                                    builder7.AddAttribute(562, "Variant", Variant.Outlined);
                                    builder7.AddAttribute(563, "Adornment", Adornment.End);
                                    builder7.AddAttribute(564, "AdornmentIcon", numberIcon);
                                    builder7.AddAttribute(565, "Validation", new Func<decimal>(() => InOutwardDetailDTO.EstimateValue));
                                    builder7.AddAttribute(566, "Disabled", _items.Any() && settingsViewModel.DisableOutwardCharges);
                                    builder7.AddAttribute(567, "Value", InOutwardDetailDTO.EstimateValue);
                                    builder7.AddAttribute(568, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => InOutwardDetailDTO.EstimateValue = value));
                                    builder7.CloseComponent();
                                }

                                builder7.OpenComponent<MudNumericField<decimal>>(569);
                                builder7.AddAttribute(570, "Margin", Margin.Dense);
                                builder7.AddAttribute(571, "Label", "Security Deposit");
                                builder7.AddAttribute(572, "Variant", Variant.Outlined);
                                builder7.AddAttribute(573, "Adornment", Adornment.End);
                                builder7.AddAttribute(574, "AdornmentIcon", numberIcon);
                                builder7.AddAttribute(575, "Validation", new Func<decimal>(() => InOutwardDetailDTO.SecurityDeposit));
                                builder7.AddAttribute(576, "Value", InOutwardDetailDTO.SecurityDeposit);
                                builder7.AddAttribute(577, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => InOutwardDetailDTO.SecurityDeposit = value));
                                builder7.CloseComponent();

                                builder7.OpenComponent<MudSwitch<bool>>(579);
                                builder7.AddAttribute(580, "Size", Size.Medium);
                                builder7.AddAttribute(581, "Color", Color.Success);
                                builder7.AddAttribute(582, "UnCheckedColor", Color.Error);
                                builder7.AddAttribute(583, "Value", InOutwardDetailDTO.IsSignature);
                                builder7.AddAttribute(584, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => InOutwardDetailDTO.IsSignature = value));
                                builder7.AddAttribute(585, "ChildContent", (RenderFragment)(builder8 => builder8.AddContent(586, " Customer Signature Required ")));
                                builder7.CloseComponent();

                                // Assign To searches users through UserSearch. A null selection or
                                // a null Text renders safely as null or as an empty string.
                                builder7.OpenComponent<MudAutocomplete<DropDownDTO>>(588);
                                builder7.AddAttribute(589, "MaxItems", default(int?));
                                builder7.AddAttribute(590, "Variant", Variant.Outlined);
                                builder7.AddAttribute(591, "Adornment", Adornment.End);
                                builder7.AddAttribute(592, "AnchorOrigin", Origin.BottomCenter);
                                builder7.AddAttribute(593, "Margin", Margin.Dense);
                                builder7.AddAttribute(594, "ReadOnly", !string.IsNullOrEmpty(type));
                                builder7.AddAttribute(595, "Label", "Assign To");
                                builder7.AddAttribute(596, "Value", SelectedUserDetails);
                                builder7.AddAttribute(597, "ValueChanged", EventCallback.Factory.Create<DropDownDTO>(this, UserHasChanged));
                                builder7.AddAttribute(598, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<DropDownDTO>>>(UserSearch));
                                builder7.AddAttribute(599, "ToStringFunc", new Func<DropDownDTO, string>(e => e == null ? null : e.Text ?? ""));
                                builder7.AddAttribute(600, "Strict", false);
                                builder7.CloseComponent();
                            }));
                            builder6.CloseComponent();

                            builder6.OpenComponent<MudItem>(602);
                            builder6.AddAttribute(603, "Class", itemClass);
                            builder6.AddAttribute(604, "xs", 12);
                            builder6.AddAttribute(605, "sm", 12);
                            builder6.AddAttribute(606, "md", 6);
                            builder6.AddAttribute(607, "ChildContent", (RenderFragment)(builder7 =>
                            {
                                builder7.OpenComponent<MudTextField<string>>(608);
                                builder7.AddAttribute(609, "Margin", Margin.Dense);
                                builder7.AddAttribute(610, "Variant", Variant.Outlined);
                                builder7.AddAttribute(611, "Adornment", Adornment.End);
                                builder7.AddAttribute(612, "Label", "Vehicle Number");
                                // The field labelled Vehicle Number reads and writes LrNo, and
                                // Driver Number writes DriverNumber.
                                builder7.AddAttribute(613, "Value", InOutwardDetailDTO.LrNo);
                                builder7.AddAttribute(614, "ValueChanged", EventCallback.Factory.Create<string>(this, value => InOutwardDetailDTO.LrNo = value));
                                builder7.CloseComponent();

                                builder7.OpenComponent<MudTextField<string>>(616);
                                builder7.AddAttribute(617, "Margin", Margin.Dense);
                                builder7.AddAttribute(618, "Variant", Variant.Outlined);
                                builder7.AddAttribute(619, "Adornment", Adornment.End);
                                builder7.AddAttribute(620, "Label", "Driver Number");
                                builder7.AddAttribute(621, "Value", InOutwardDetailDTO.DriverNumber);
                                builder7.AddAttribute(622, "ValueChanged", EventCallback.Factory.Create<string>(this, value => InOutwardDetailDTO.DriverNumber = value));
                                builder7.CloseComponent();
                            }));
                            builder6.CloseComponent();

                            builder6.OpenComponent<MudItem>(624);
                            builder6.AddAttribute(625, "Class", itemClass);
                            builder6.AddAttribute(626, "xs", 12);
                            builder6.AddAttribute(627, "sm", 12);
                            builder6.AddAttribute(628, "md", 6);
                            builder6.AddAttribute(629, "ChildContent", (RenderFragment)(builder7 =>
                            {
                                builder7.OpenComponent<MudTextField<string>>(630);
                                builder7.AddAttribute(631, "Lines", 3);
                                builder7.AddAttribute(632, "Margin", Margin.Dense);
                                builder7.AddAttribute(633, "Variant", Variant.Outlined);
                                builder7.AddAttribute(634, "Adornment", Adornment.Start);
                                builder7.AddAttribute(635, "Label", "Description");
                                builder7.AddAttribute(636, "Value", InOutwardDetailDTO.Description);
                                builder7.AddAttribute(637, "ValueChanged", EventCallback.Factory.Create<string>(this, value => InOutwardDetailDTO.Description = value));
                                builder7.CloseComponent();
                            }));
                            builder6.CloseComponent();

                            builder6.OpenComponent<MudItem>(639);
                            builder6.AddAttribute(640, "xs", 12);
                            builder6.AddAttribute(641, "sm", 12);
                            builder6.AddAttribute(642, "md", 12);
                            builder6.AddAttribute(643, "Class", "d-flex justify-center mb-2");
                            builder6.AddAttribute(644, "ChildContent", (RenderFragment)(builder7 =>
                            {
                                // MudButton defaults to a plain button type, so Cancel calls
                                // Cancel without submitting or validating the form.
                                builder7.OpenComponent<MudButton>(645);
                                builder7.AddAttribute(646, "Size", Size.Small);
                                builder7.AddAttribute(647, "Variant", Variant.Filled);
                                builder7.AddAttribute(648, "Color", Color.Secondary);
                                builder7.AddAttribute(649, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                                builder7.AddAttribute(650, "ChildContent", (RenderFragment)(builder8 => builder8.AddContent(651, "Cancel")));
                                builder7.CloseComponent();

                                // The submit button exists only when there is at least one
                                // material or scaffolding line. Its text comes from the button
                                // field, and pressing it runs EditForm validation before
                                // OnValidSubmit.
                                if (_items.Any() || _scaffoldingItems.Any())
                                {
                                    builder7.OpenComponent<MudButton>(652);
                                    builder7.AddAttribute(653, "Size", Size.Small);
                                    builder7.AddAttribute(654, "Variant", Variant.Filled);
                                    builder7.AddAttribute(655, "Color", Color.Primary);
                                    builder7.AddAttribute(656, "ButtonType", ButtonType.Submit);
                                    builder7.AddAttribute(657, "ChildContent", (RenderFragment)(builder8 => builder8.AddContent(658, button)));
                                    builder7.CloseComponent();
                                }
                            }));
                            builder6.CloseComponent();
                        }));
                        builder5.CloseComponent();
                    }));
                    builder4.CloseComponent();

                    builder4.OpenComponent<MudItem>(660);
                    builder4.AddAttribute(661, "xs", 12);
                    builder4.AddAttribute(662, "sm", 12);
                    builder4.AddAttribute(663, "md", 3);
                    builder4.AddAttribute(664, "ChildContent", (RenderFragment)(builder5 =>
                    {
                        // The right-hand table lists stockDetailDTOs with one row per godown or
                        // supplier. _rowStyleFunc styles whole rows, and _cellStyleFunc styles
                        // only the stock cell.
                        builder5.OpenComponent<MudDataGrid<StockDetailDTO>>(665);
                        builder5.AddAttribute(666, "Items", stockDetailDTOs);
                        builder5.AddAttribute(667, "Dense", true);
                        builder5.AddAttribute(668, "Hover", true);
                        builder5.AddAttribute(669, "Striped", true);
                        builder5.AddAttribute(670, "RowStyleFunc", _rowStyleFunc);
                        builder5.AddAttribute(671, "Columns", (RenderFragment)(builder6 =>
                        {
                            builder6.OpenComponent<PropertyColumn<StockDetailDTO, string>>(672);
                            // PropertyColumn takes an expression, not a delegate, so it can read
                            // the property itself. Title overrides the header it would otherwise
                            // derive from the property name.
                            builder6.AddAttribute(673, "Property", (Expression<Func<StockDetailDTO, string>>)(x => x.GodownOrSupplier));
                            builder6.AddAttribute(674, "Title", "Godown/Supplier");
                            builder6.CloseComponent();

                            builder6.OpenComponent<PropertyColumn<StockDetailDTO, decimal>>(676);
                            builder6.AddAttribute(677, "Property", (Expression<Func<StockDetailDTO, decimal>>)(x => x.AvailableStock));
                            builder6.AddAttribute(678, "Title", "Stock");
                            builder6.AddAttribute(679, "CellStyleFunc", _cellStyleFunc);
                            builder6.CloseComponent();
                        }));
                        builder5.CloseComponent();
                    }));
                    builder4.CloseComponent();
                }));
                builder3.CloseComponent();
            }));
            builder2.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
