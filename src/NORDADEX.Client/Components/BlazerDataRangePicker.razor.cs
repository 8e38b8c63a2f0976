/*
 * Renders a date-range selector made of a MudBlazor range picker, two single-date pickers and an
 * inline jQuery daterangepicker script that writes the chosen dates into the single-date pickers'
 * inputs. The single-date pickers keep FromDate and ToDate, which DateRangeHasChanged folds into a
 * new DateRange and raises through DateRangeChanged. Both dates are static, so every instance of
 * the component reads and writes the same pair.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace NORDADEX.Client.Components
{
    public class BlazerDataRangePicker : ComponentBase
    {
        #pragma warning disable 1998
        /// <summary>
        /// Sequence numbers passed to the builder identify each frame for Blazor's diffing and must
        /// stay constant and unique within this method, so new frames need fresh numbers rather
        /// than renumbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The script below finds this wrapper by the id reportrange and attaches the jQuery
            // picker to it.
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "id", "reportrange");
            __builder.OpenComponent<MudDateRangePicker>(2);
            __builder.AddAttribute(3, "DateRange", DateRange);
            // Two-way binding: the new range is stored locally before DateRangeChanged fires, so a
            // parent that re-renders gets the updated value back.
            __builder.AddAttribute(4, "DateRangeChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MudBlazor.DateRange>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => { DateRange = __value; return DateRangeChanged.InvokeAsync(__value); }, DateRange)));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(5, "\r\n");
            __builder.OpenComponent<MudDatePicker>(6);
            __builder.AddAttribute(7, "id", "fromDate");
            // Both single-date pickers route their onchange to DateRangeHasChanged, so changing
            // either end rebuilds the whole range.
            __builder.AddAttribute(8, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, DateRangeHasChanged));
            __builder.AddAttribute(9, "Value", FromDate);
            // The ValueChanged callback only stores the picked date; it does not raise
            // DateRangeChanged.
            __builder.AddAttribute(10, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<System.DateTime?>(this, __value => FromDate = __value, FromDate));
            __builder.CloseComponent();
            __builder.AddMarkupContent(11, "\r\n");
            __builder.OpenComponent<MudDatePicker>(12);
            __builder.AddAttribute(13, "id", "toDate");
            __builder.AddAttribute(14, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, DateRangeHasChanged));
            __builder.AddAttribute(15, "Value", ToDate);
            __builder.AddAttribute(16, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<System.DateTime?>(this, __value => ToDate = __value, ToDate));
            __builder.CloseComponent();
            __builder.AddMarkupContent(17, "\r\n");
            __builder.OpenElement(18, "script");
            __builder.AddAttribute(19, "type", "text/javascript");
            // The picker opens on the previous month, from its first to its last day, and each
            // preset is inclusive, so 'Last 7 Days' is today minus 6 days through today, seven
            // days in all. On apply, both ends are written as YYYY-MM-DD into the #fromDate and
            // #toDate inputs.
            __builder.AddMarkupContent(20, "\r\n    $(function () {\r\n\r\n        var start = moment().subtract(1, 'month').startOf('month');\r\n        var end = moment().subtract(1, 'month').endOf('month');\r\n\r\n        function cb(start, end) {\r\n            // $('.reportrange span').html(start.format('YYYY-MM-DD') + ' - ' + end.format('YYYY-MM-DD'));\r\n        }\r\n\r\n        $('#reportrange').daterangepicker({\r\n            //timePicker: true,\r\n            alwaysShowCalendars: true,\r\n            // // applyButtonClasses:'OK',\r\n            // // cancelButtonClasses :'CANCEL',\r\n            // autoUpdateInput: true,\r\n            // applyOnMenuSelect:true,\r\n            // showCustomRangeLabel:false,\r\n            autoApply: true,\r\n            startDate: start,\r\n            endDate: end,\r\n            ranges: {\r\n                'Today': [moment(), moment()],\r\n                'Yesterday': [moment().subtract(1, 'days'), moment().subtract(1, 'days')],\r\n                'Last 7 Days': [moment().subtract(6, 'days'), moment()],\r\n                'Last 30 Days': [moment().subtract(29, 'days'), moment()],\r\n                'This Month': [moment().startOf('month'), moment().endOf('month')], \r\n                'Last Month': [moment().subtract(1, 'month').startOf('month'), moment().subtract(1, 'month').endOf('month')]\r\n            }\r\n        }, cb);\r\n\r\n        $('#reportrange').on('apply.daterangepicker', function (ev, picker) {\r\n            console.log(picker.startDate.format('YYYY-MM-DD')); \r\n            console.log(picker.endDate.format('YYYY-MM-DD'));\r\n            $(\"#fromDate\").val(picker.startDate.format('YYYY-MM-DD'));\r\n            $(\"#toDate\").val(picker.endDate.format('YYYY-MM-DD'));  \r\n        }); \r\n        cb(start, end); \r\n    });\r\n");
            __builder.CloseElement();
            __builder.AddMarkupContent(21, "\r\n\r\n");
            // Caps the preset list at 235px and lets it scroll.
            __builder.AddMarkupContent(22, "<style>\r\n    .ranges {\r\n        overflow: auto;\r\n        height: 235px;\r\n    }  \r\n</style>");
        }
        #pragma warning restore 1998

        /// <summary>
        /// Builds a fresh DateRange from the shared static dates and notifies the parent with it.
        /// </summary>
        public Task DateRangeHasChanged()
        {
            DateRange = new MudBlazor.DateRange(FromDate, ToDate);
            return DateRangeChanged.InvokeAsync(DateRange);
        }

        [Parameter]
        public DateRange DateRange { get; set; } = new DateRange(FromDate, ToDate);

        [Parameter]
        public EventCallback<DateRange> DateRangeChanged { get; set; }

        /// <summary>
        /// Static and defaulting to the current moment, so until a date is picked both ends of the
        /// range are the same instant.
        /// </summary>
        static DateTime? FromDate { get; set; } = DateTime.Now;
        static DateTime? ToDate { get; set; } = DateTime.Now;
    }
}
