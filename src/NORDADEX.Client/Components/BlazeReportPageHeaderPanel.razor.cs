/*
 * Renders a report header card whose left side lets the user pick a date range and see a table of
 * the rows dated inside it, with caller-supplied action buttons on the right and caller-supplied
 * content underneath. Rows come from a fixed in-memory list built in OnInitialized. The picker
 * writes into _dateRange as soon as it changes, but the table only reflects that after the View
 * button runs FilterData and replaces _filteredData. FilterData must run once before the first
 * render so the table has a list to show, which OnInitialized does right after filling _allData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Microsoft.AspNetCore.Components.Rendering;
namespace NORDADEX.Client.Components
{
    public class BlazeReportPageHeaderPanel : ComponentBase
    {
        /// <summary>
        /// Row shape for the table: Item fills the first column and Date the second, shown as
        /// yyyy-MM-dd so any time-of-day part stays hidden even though it still takes part in
        /// filtering.
        /// </summary>
        public class MyData
        {
            public string Item { get; set; }
            public DateTime Date { get; set; }
        }

        /// <summary>
        /// Starts as the seven days up to the moment the component is created, with the time of day
        /// kept on both ends; the picker's two-way binding overwrites it and FilterData reads it.
        /// </summary>
        private DateRange _dateRange = new DateRange(DateTime.Now.AddDays(-7), DateTime.Now);
        private List<MyData> _allData;
        /// <summary>
        /// The table binds to this list; FilterData replaces it wholesale and never edits it in
        /// place, so _allData stays the full source list.
        /// </summary>
        private List<MyData> _filteredData;

        #pragma warning disable 1998
        /// <summary>
        /// Each integer first argument is the sequence number Blazor uses to match frames between
        /// renders, so a new frame needs its own number and existing numbers should not be
        /// reordered.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MudPaper>(0);
            __builder.AddAttribute(1, "Elevation", 0);
            __builder.AddAttribute(2, "Class", "flex flex-col pa-4 rounded-lg");
            __builder.AddAttribute(3, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<MudStack>(4);
                __builder2.AddAttribute(5, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<MudStack>(6);
                    __builder3.AddAttribute(7, "Row", true);
                    __builder3.AddAttribute(8, "Class", "flex");
                    __builder3.AddAttribute(9, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MudStack>(10);
                        __builder4.AddAttribute(11, "Spacing", 0);
                        __builder4.AddAttribute(12, "Class", "my-auto");
                        __builder4.AddAttribute(13, "AlignItems", AlignItems.Start);
                        __builder4.AddAttribute(14, "ChildContent", (RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<MudContainer>(15);
                            __builder5.AddAttribute(16, "ChildContent", (RenderFragment)((__builder6) => {
                                __builder6.OpenComponent<MudDateRangePicker>(17);
                                __builder6.AddAttribute(18, "Label", "Select Date Range");
                                // Read on every render, so the latest selectable day moves forward
                                // with the clock instead of being fixed at creation.
                                __builder6.AddAttribute(19, "MaxDate", DateTime.Now);
                                __builder6.AddAttribute(20, "DateRange", _dateRange);
                                // Two-way binding only assigns _dateRange; the table does not
                                // change until View is clicked.
                                __builder6.AddAttribute(21, "DateRangeChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MudBlazor.DateRange>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _dateRange = __value, _dateRange)));
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(22, "\r\n                    ");
                                __builder6.OpenComponent<MudButton>(23);
                                // Created through EventCallback.Factory with this component as
                                // receiver, so once FilterData returns the component re-renders
                                // and the table shows the new _filteredData.
                                __builder6.AddAttribute(24, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, FilterData));
                                __builder6.AddAttribute(25, "ChildContent", (RenderFragment)((__builder7) => {
                                    __builder7.AddContent(26, "View");
                                }));
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(27, "\r\n                    ");
                                __builder6.OpenComponent<MudTable<MyData>>(28);
                                // Bound to the current filtered list, which OnInitialized sets
                                // before the first render so it is not null at that point.
                                __builder6.AddAttribute(29, "Items", _filteredData);
                                __builder6.AddAttribute(30, "Hover", true);
                                __builder6.AddAttribute(31, "HeaderContent", (RenderFragment)((__builder7) => {
                                    __builder7.OpenComponent<MudTh>(32);
                                    __builder7.AddAttribute(33, "ChildContent", (RenderFragment)((__builder8) => {
                                        __builder8.AddContent(34, "Item");
                                    }));
                                    __builder7.CloseComponent();
                                    __builder7.AddMarkupContent(35, "\r\n                            ");
                                    __builder7.OpenComponent<MudTh>(36);
                                    __builder7.AddAttribute(37, "ChildContent", (RenderFragment)((__builder8) => {
                                        __builder8.AddContent(38, "Date");
                                    }));
                                    __builder7.CloseComponent();
                                }));
                                __builder6.AddAttribute(39, "RowTemplate", (RenderFragment<MyData>)((context) => ((RenderFragment)((__builder7) => {
                                    __builder7.OpenComponent<MudTd>(40);
                                    __builder7.AddAttribute(41, "ChildContent", (RenderFragment)((__builder8) => {
                                        __builder8.AddContent(42, context.Item);
                                    }));
                                    __builder7.CloseComponent();
                                    __builder7.AddMarkupContent(43, "\r\n                            ");
                                    __builder7.OpenComponent<MudTd>(44);
                                    __builder7.AddAttribute(45, "ChildContent", (RenderFragment)((__builder8) => {
                                        __builder8.AddContent(46, context.Date.ToString("yyyy-MM-dd"));
                                    }));
                                    __builder7.CloseComponent();
                                }))));
                                __builder6.CloseComponent();
                            }));
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(47, "\r\n            ");
                        __builder4.OpenComponent<MudSpacer>(48);
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(49, "\r\n            ");
                        __builder4.OpenComponent<MudStack>(50);
                        // An unset PanelActionsSpacing arrives here as 0.
                        __builder4.AddAttribute(51, "Spacing", PanelActionsSpacing);
                        __builder4.AddAttribute(52, "Row", true);
                        __builder4.AddAttribute(53, "Class", "my-auto");
                        __builder4.AddAttribute(54, "ChildContent", (RenderFragment)((__builder5) => {
                            // A null PanelActionsTemplate adds nothing to the action stack.
                            __builder5.AddContent(55, PanelActionsTemplate);
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(56, "\r\n        ");
                    // Placed after the header row but inside the outer stack, so caller content
                    // appears below the picker and the actions.
                    __builder3.AddContent(57, ChildContent);
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
        #pragma warning restore 1998

        [Parameter] public string Title { get; set; }
        [Parameter] public string Description { get; set; }
        [Parameter] public int PanelActionsSpacing { get; set; }
        [Parameter] public RenderFragment PanelActionsTemplate { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public RenderFragment ToggleArea { get; set; }

        /// <summary>
        /// Seeds four sample rows relative to the current time, then filters once so the first
        /// render already respects the default seven-day range.
        /// </summary>
        protected override void OnInitialized()
        {
            // Only the first row is truncated to midnight; the others keep the current time of
            // day, which matters for the Start comparison in FilterData.
            _allData = new List<MyData>
            {
                new MyData { Item = "Today", Date = ( DateTime.Now ).Date },
                new MyData { Item = "Yesterday", Date = DateTime.Now.AddDays(-1) },
                new MyData { Item = "Item 3", Date = DateTime.Now.AddDays(-5) },
                new MyData { Item = "Item 4", Date = DateTime.Now.AddDays(-10) }
            };

            FilterData();
        }

        /// <summary>
        /// Keeps rows whose full Date timestamp is at or after Start and whose calendar day is at
        /// or before End. With the default range (now minus 7 days through now), Today, Yesterday
        /// and Item 3 (5 days back) pass, and Item 4 (10 days back) fails the Start test, so three
        /// rows show. Because Start is compared with its time of day, a row earlier on the start
        /// day is dropped. If Start or End is null, the lifted comparison yields false and the list
        /// comes out empty.
        /// </summary>
        private void FilterData()
        {
            _filteredData = _allData.Where(data =>
                data.Date >= _dateRange.Start &&
                data.Date.Date <= _dateRange.End
            ).ToList();
        }
    }
}
