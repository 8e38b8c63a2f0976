/*
 * Shows a tenant's subscription status and plan options on an authenticated page that is built
 * entirely in C# render-tree code. OnInitializedAsync fetches the plan catalog and the account
 * details through the injected HttpClientBase, then derives the donut chart values and the
 * distinct plan names. Every render helper reads those shared fields. BuildRenderTree lays out
 * three MudTabs panels and hands each panel's content to RenderRenewal, RenderBilling or
 * RenderAmcPlans. Those methods in turn use the static helpers RenderPlanCard, AddFeatureList,
 * AddPaper and AddTextFieldItem. Blazor can render while the awaited calls are still pending, so
 * each helper must cope with the defaults set by the field initializers.
 */
#nullable disable
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.Models;
using MessageService = MudBlazor.ISnackbar;

namespace NORDADEX.Client.Pages.Upgrade
{
    /// <summary>
    /// Only authenticated users reach this page, and its route takes no parameters.
    /// </summary>
    [Authorize]
    [Route("/Upgrade/index")]
    public class Index : ComponentBase
    {
        /// <summary>
        /// SVG path markup used as the Icon of every feature list item that AddFeatureList writes.
        /// All three feature arrays share it.
        /// </summary>
        private const string CheckIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.2L4.8 12l-1.4 1.4L9 19 21 7l-1.4-1.4L9 16.2z\"/>";

        /// <summary>
        /// Feature text shown on a plan card. RenderPlanCard picks this array when the row's Seq is
        /// 1 and StandardFeatures when it is 2.
        /// </summary>
        private static readonly string[] BasicFeatures = new string[] { "Outward", "Inwards", "Basic Reports", "Print Settings" };
        private static readonly string[] StandardFeatures = new string[] { "All basic plans", "Create Note and Vouchers", "Expenses", "Unlimited Reports" };
        /// <summary>
        /// This is the fallback list: a Seq of 0, 3 or any value other than 1 and 2 selects it.
        /// </summary>
        private static readonly string[] ProfessionalFeatures = new string[] { "All professional plans", "Outsource management", "Company stock management", "Monthly Bill Generation", "Subdomain *.tenant.example", "Seperate Database MSSQL" };

        [Inject]
        private MessageService snackbar { get; set; }

        /// <summary>
        /// Wrapper that serves both GET calls in OnInitializedAsync. GetListItems and GetItem
        /// receive relative API paths and return the deserialized results.
        /// </summary>
        [Inject]
        private HttpClientBase httpContext { get; set; }
        [Inject]
        private IDialogService _dialogService { get; set; }

        /// <summary>
        /// Donut chart input, indexed in parallel with labels: element 0 is the days elapsed since
        /// activation and element 1 is the days left until expiry. The initializer values are what
        /// the chart and its centre text show until OnInitializedAsync replaces the array.
        /// </summary>
        public double[] data = new double[] { 100, 265 };
        /// <summary>
        /// Legend captions for the chart. The array must keep the same length and order as data.
        /// </summary>
        public string[] labels = new string[] { "Used Days", "Upgrade Days" };

        /// <summary>
        /// Holds every plan-type row returned by the API. RenderAmcPlans groups the rows by
        /// PlanName and GroupOrder and orders the cards within each group by Seq.
        /// </summary>
        IEnumerable<PlanTypes> Elements = new List<PlanTypes>();
        /// <summary>
        /// Distinct plan names in first-seen order, set from Elements at the end of
        /// OnInitializedAsync. It is a deferred LINQ query, so each enumeration re-runs Select and
        /// Distinct over the list.
        /// </summary>
        IEnumerable<string> Plan = new List<string>();
        /// <summary>
        /// Starts as an empty object so that render code can read it before the API call returns.
        /// Until then PlanTypes and the date fields are unset, which RenderCurrentPlan and
        /// RenderRemainingDays check for.
        /// </summary>
        AccountDetails accountDetails = new AccountDetails();
        /// <summary>
        /// Loads the catalog first and the account second, one after the other, then computes the
        /// chart numbers. ActiveTime and ExpiredTime must both have values, because reading Value
        /// on an empty nullable throws InvalidOperationException. That would stop initialization
        /// before data and Plan are set.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Elements = await httpContext.GetListItems<PlanTypes>("api/Tenant/GetPlanTypes");
            accountDetails = await httpContext.GetItem<AccountDetails>("api/Tenant/GetAccountDetails");

            // Elapsed time since activation, measured against local DateTime.Now. The TimeSpan
            // keeps the fractional part that .Days drops below.
            var daysSpent = DateTime.Now - accountDetails.ActiveTime.Value;

            // Time left until expiry. The value becomes negative once ExpiredTime has passed.
            var totalDays = accountDetails.ExpiredTime.Value - DateTime.Now;
            // TimeSpan.Days keeps only the whole-day part and truncates toward zero. An account
            // activated 100 days 18 hours ago that expires in 9 days 5 hours gives { 100, 9 }. One
            // that expired 3 days 2 hours ago gives a remaining value of -3.
            data = new double[] { daysSpent.Days, totalDays.Days };
            // Distinct keeps the order of first occurrence, so plan sections appear in the order
            // in which the API lists their first rows.
            Plan = Elements.Select(x => x.PlanName).Distinct();
        }

        /// <summary>
        /// Builds the page as three MudTabPanels inside one MudTabs. The sequence numbers are fixed
        /// literals that the renderer uses to match frames between renders, so they must never come
        /// from counters or change from one render to the next. The tabs start at 4, 156 and 260,
        /// and the numbers inside each content method continue upward from those starting points.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTabs>(0);
            builder.AddAttribute(1, "Elevation", 1);
            builder.AddAttribute(2, "Rounded", true);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<MudTabPanel>(4);
                tabs.AddAttribute(5, "Text", "Renewal");
                tabs.AddAttribute(6, "ToolTip", "");
                // The method group is converted to a RenderFragment, and Blazor calls it with a
                // builder scoped to the panel's content.
                tabs.AddAttribute(7, "ChildContent", (RenderFragment)RenderRenewal);
                tabs.CloseComponent();

                tabs.OpenComponent<MudTabPanel>(156);
                tabs.AddAttribute(157, "Text", "Billing");
                tabs.AddAttribute(158, "ToolTip", "ToolTip Two");
                tabs.AddAttribute(159, "ChildContent", (RenderFragment)RenderBilling);
                tabs.CloseComponent();

                tabs.OpenComponent<MudTabPanel>(260);
                tabs.AddAttribute(261, "Text", "AMC Plans");
                tabs.AddAttribute(262, "ToolTip", "Renewal AMC charges");
                // The AMC panel wraps every plan section in a single MudText, whose ChildContent
                // is RenderAmcPlans.
                tabs.AddAttribute(263, "ChildContent", (RenderFragment)(panel =>
                {
                    panel.OpenComponent<MudText>(264);
                    panel.AddAttribute(265, "ChildContent", (RenderFragment)RenderAmcPlans);
                    panel.CloseComponent();
                }));
                tabs.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out the Renewal tab as a responsive MudGrid with seven items. They are the
        /// remaining-days chart, the current plan details, a stacked pair of 200px papers, a
        /// full-height paper, and three 200px papers. The papers from AddPaper have no content,
        /// only elevation, padding and a style.
        /// </summary>
        private void RenderRenewal(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudContainer>(8);
            builder.AddAttribute(9, "Class", "mt-16 px-8");
            builder.AddAttribute(10, "MaxWidth", MaxWidth.False);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<MudGrid>(12);
                container.AddAttribute(13, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(14);
                    // Columns out of 12 at each breakpoint: full width on extra-small screens,
                    // half from sm, and a third from md.
                    grid.AddAttribute(15, "xs", 12);
                    grid.AddAttribute(16, "sm", 6);
                    grid.AddAttribute(17, "md", 4);
                    grid.AddAttribute(18, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudPaper>(19);
                        item.AddAttribute(20, "Elevation", 2);
                        item.AddAttribute(21, "Class", "pa-4");
                        item.AddAttribute(22, "ChildContent", (RenderFragment)RenderRemainingDays);
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    // Paired with the chart item at md, 4 + 8 columns fill one row.
                    grid.OpenComponent<MudItem>(46);
                    grid.AddAttribute(47, "xs", 12);
                    grid.AddAttribute(48, "sm", 6);
                    grid.AddAttribute(49, "md", 8);
                    grid.AddAttribute(50, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudPaper>(51);
                        item.AddAttribute(52, "Elevation", 2);
                        item.AddAttribute(53, "Class", "pa-4");
                        item.AddAttribute(54, "ChildContent", (RenderFragment)RenderCurrentPlan);
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(95);
                    grid.AddAttribute(96, "xs", 12);
                    grid.AddAttribute(97, "sm", 6);
                    grid.AddAttribute(98, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudGrid>(99);
                        item.AddAttribute(100, "ChildContent", (RenderFragment)(innerGrid =>
                        {
                            innerGrid.OpenComponent<MudItem>(101);
                            innerGrid.AddAttribute(102, "xs", 12);
                            // AddPaper takes 104 as its base and uses 104 to 107, so the next item
                            // starts at 109.
                            innerGrid.AddAttribute(103, "ChildContent", (RenderFragment)(inner => AddPaper(inner, 104, "height: 200px;")));
                            innerGrid.CloseComponent();

                            innerGrid.OpenComponent<MudItem>(109);
                            innerGrid.AddAttribute(110, "xs", 12);
                            innerGrid.AddAttribute(111, "ChildContent", (RenderFragment)(inner => AddPaper(inner, 112, "height: 200px;")));
                            innerGrid.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(117);
                    grid.AddAttribute(118, "xs", 12);
                    grid.AddAttribute(119, "sm", 6);
                    grid.AddAttribute(120, "ChildContent", (RenderFragment)(item => AddPaper(item, 121, "height: 100%")));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(126);
                    grid.AddAttribute(127, "xs", 12);
                    grid.AddAttribute(128, "sm", 6);
                    grid.AddAttribute(129, "md", 4);
                    grid.AddAttribute(130, "ChildContent", (RenderFragment)(item => AddPaper(item, 131, "height: 200px;")));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(136);
                    grid.AddAttribute(137, "xs", 12);
                    grid.AddAttribute(138, "sm", 6);
                    grid.AddAttribute(139, "md", 4);
                    grid.AddAttribute(140, "ChildContent", (RenderFragment)(item => AddPaper(item, 141, "height: 200px;")));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(146);
                    grid.AddAttribute(147, "xs", 12);
                    // This item spans the full row at sm, unlike the two before it. Between sm and
                    // md the last three papers therefore wrap as 6 + 6, then 12.
                    grid.AddAttribute(148, "sm", 12);
                    grid.AddAttribute(149, "md", 4);
                    grid.AddAttribute(150, "ChildContent", (RenderFragment)(item => AddPaper(item, 151, "height: 200px;")));
                    grid.CloseComponent();
                }));
                container.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws the donut from data and labels and overlays two centred SVG text elements through
        /// CustomGraphics: a fixed caption and data[1], the remaining days. After the chart it may
        /// add a Pay Now button.
        /// </summary>
        private void RenderRemainingDays(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudChart>(23);
            builder.AddAttribute(24, "ChartType", ChartType.Donut);
            builder.AddAttribute(25, "LegendPosition", Position.Left);
            builder.AddAttribute(26, "Width", "300px");
            builder.AddAttribute(27, "Height", "300px");
            builder.AddAttribute(28, "InputData", data);
            builder.AddAttribute(29, "InputLabels", labels);
            builder.AddAttribute(30, "CustomGraphics", (RenderFragment)(graphics =>
            {
                // The caption never changes, so it is added as one markup string. The count below
                // it is built element by element because its content comes from data.
                graphics.AddMarkupContent(31, "<text class=\"donut-inner-text\" x=\"50%\" y=\"45%\" dominant-baseline=\"middle\" text-anchor=\"middle\" fill=\"black\" font-family=\"Helvetica\" font-size=\"2\">Remaining Days</text>");
                graphics.OpenElement(32, "text");
                graphics.AddAttribute(33, "class", "donut-inner-text");
                graphics.AddAttribute(34, "x", "50%");
                graphics.AddAttribute(35, "y", "60%");
                graphics.AddAttribute(36, "dominant-baseline", "middle");
                graphics.AddAttribute(37, "text-anchor", "middle");
                graphics.AddAttribute(38, "fill", "black");
                graphics.AddAttribute(39, "font-family", "Helvetica");
                graphics.AddAttribute(40, "font-size", "5");
                // data[1] is printed as a plain double. With the initial array this reads 265, and
                // once the account loads with 9 days left it reads 9.
                graphics.AddContent(41, data[1].ToString());
                graphics.CloseElement();
            }));
            builder.CloseComponent();
            // The button appears once the current time is within 10 days of expiry or past it.
            // With ExpiredTime on the 20th at noon, it shows from noon on the 10th onward. A
            // missing ExpiredTime hides the button instead of throwing.
            if (accountDetails.ExpiredTime.HasValue && accountDetails.ExpiredTime.Value.AddDays(-10) <= DateTime.Now)
            {
                builder.OpenComponent<MudButton>(42);
                builder.AddAttribute(43, "ChildContent", (RenderFragment)(button => button.AddContent(44, "Pay Now")));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Shows the account's plan as three text fields. The strings are computed before the
        /// builder lambdas so the nested fragments capture finished values. When PlanTypes is null,
        /// as on a render before the account loads, the fields show empty strings and 0.
        /// </summary>
        private void RenderCurrentPlan(RenderTreeBuilder builder)
        {
            var planTypes = accountDetails.PlanTypes;
            // Shows the month count for monthly plans and the year count otherwise, in brackets
            // ahead of the name. IsMonthlyPlan true with Month 3 and PlanName Basic gives "(3)
            // Basic".
            string planName = planTypes == null ? "" : "(" + (planTypes.IsMonthlyPlan ? planTypes.Month : planTypes.Year).ToString() + ") " + planTypes.PlanName;
            // The plan type followed by Amount in brackets. For example, PlanType X with Amount
            // 5000 gives "X (5000)".
            string planType = planTypes == null ? "" : planTypes.PlanType + " (" + planTypes.Amount.ToString() + ")";
            // TotalAmount is shown as stored on the plan; this method does no tax arithmetic.
            decimal totalAmount = planTypes == null ? 0m : planTypes.TotalAmount;

            builder.OpenComponent<MudContainer>(55);
            builder.AddAttribute(56, "Class", "mt-4");
            builder.AddAttribute(57, "MaxWidth", MaxWidth.Small);
            builder.AddAttribute(58, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<MudGrid>(59);
                container.AddAttribute(60, "Spacing", 1);
                container.AddAttribute(61, "Class", "mt-2");
                container.AddAttribute(62, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(63);
                    grid.AddAttribute(64, "xs", 12);
                    grid.AddAttribute(65, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudText>(66);
                        item.AddAttribute(67, "Typo", Typo.h5);
                        item.AddAttribute(68, "GutterBottom", true);
                        item.AddAttribute(69, "ChildContent", (RenderFragment)(text => text.AddContent(70, "Current Plan Details")));
                        item.CloseComponent();

                        item.OpenComponent<MudGrid>(72);
                        item.AddAttribute(73, "ChildContent", (RenderFragment)(fields =>
                        {
                            // Each AddTextFieldItem call uses its base and the next two numbers,
                            // so the bases 74, 81 and 88 never overlap.
                            AddTextFieldItem(fields, 74, "Plan", planName);
                            AddTextFieldItem(fields, 81, "Type Of Plan", planType);
                            AddTextFieldItem(fields, 88, "Amount With Tax 18%", totalAmount);
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                container.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the Billing tab: a heading, nine text fields filled from accountDetails, and a
        /// disabled Update Address button. The fields receive Value but no ValueChanged, so
        /// anything typed into them is not written back to accountDetails.
        /// </summary>
        private void RenderBilling(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(160);
            builder.AddAttribute(161, "Elevation", 2);
            builder.AddAttribute(162, "Class", "pa-4");
            builder.AddAttribute(163, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudContainer>(164);
                paper.AddAttribute(165, "Class", "mt-4");
                paper.AddAttribute(166, "MaxWidth", MaxWidth.Small);
                paper.AddAttribute(167, "ChildContent", (RenderFragment)(container =>
                {
                    container.OpenComponent<MudGrid>(168);
                    container.AddAttribute(169, "Spacing", 1);
                    container.AddAttribute(170, "Class", "mt-2");
                    container.AddAttribute(171, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(172);
                        grid.AddAttribute(173, "xs", 12);
                        grid.AddAttribute(174, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudText>(175);
                            item.AddAttribute(176, "Typo", Typo.h5);
                            item.AddAttribute(177, "GutterBottom", true);
                            item.AddAttribute(178, "ChildContent", (RenderFragment)(text => text.AddContent(179, "Billing address")));
                            item.CloseComponent();

                            item.OpenComponent<MudGrid>(181);
                            item.AddAttribute(182, "ChildContent", (RenderFragment)(fields =>
                            {
                                // T is inferred from each property's type, so a non-string
                                // property gets a MudTextField of that type.
                                AddTextFieldItem(fields, 183, "Name", accountDetails.ConcernName);
                                AddTextFieldItem(fields, 190, "Address1", accountDetails.Address1);
                                AddTextFieldItem(fields, 197, "Address2", accountDetails.Address2);
                                AddTextFieldItem(fields, 204, "City", accountDetails.City);
                                AddTextFieldItem(fields, 211, "State", accountDetails.State);
                                AddTextFieldItem(fields, 218, "PinCode", accountDetails.PinCode);
                                AddTextFieldItem(fields, 225, "GSTIN", accountDetails.GSTIN);
                                AddTextFieldItem(fields, 232, "PANCard", accountDetails.PANCard);
                                AddTextFieldItem(fields, 239, "Mobile number", accountDetails.MobileNumber);

                                fields.OpenComponent<MudItem>(246);
                                fields.AddAttribute(247, "xs", 12);
                                fields.AddAttribute(248, "Class", "d-flex justify-center");
                                fields.AddAttribute(249, "ChildContent", (RenderFragment)(buttonItem =>
                                {
                                    buttonItem.OpenComponent<MudButton>(250);
                                    buttonItem.AddAttribute(251, "Disabled", true);
                                    buttonItem.AddAttribute(252, "Variant", Variant.Filled);
                                    buttonItem.AddAttribute(253, "DropShadow", false);
                                    buttonItem.AddAttribute(254, "Color", Color.Primary);
                                    buttonItem.AddAttribute(255, "Size", Size.Large);
                                    buttonItem.AddAttribute(256, "Class", "mt-8");
                                    buttonItem.AddAttribute(257, "ChildContent", (RenderFragment)(button => button.AddContent(258, "Update Address")));
                                    buttonItem.CloseComponent();
                                }));
                                fields.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    container.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Writes one section for each distinct pair of PlanName and GroupOrder. The outer loop
        /// walks Plan, and the inner loop walks the distinct GroupOrder values of that plan. Each
        /// section has a title, a GST note and a grid with one card per row of the pair, ordered by
        /// Seq. For example, rows A/1, A/1, A/2 and B/1 give three sections: A group 1 with two
        /// cards, and A group 2 and B group 1 with one card each.
        /// </summary>
        private void RenderAmcPlans(RenderTreeBuilder builder)
        {
            foreach (var plan in Plan)
            {
                foreach (var groupOrder in Elements.Where(x => x.PlanName == plan).Select(x => x.GroupOrder).Distinct())
                {
                    // planData is the first row of the pair and only supplies Year for the title.
                    // The pair always has at least one row, because groupOrder came from the same
                    // plan's rows.
                    var planData = Elements.Where(x => x.PlanName == plan && x.GroupOrder == groupOrder).FirstOrDefault();
                    // Every iteration reuses the same sequence numbers, as loops in render trees
                    // do. With no keys, sections are matched to the previous render by position.
                    builder.OpenComponent<MudContainer>(266);
                    builder.AddAttribute(267, "Class", "mt-16");
                    builder.AddAttribute(268, "ChildContent", (RenderFragment)(container =>
                    {
                        container.OpenComponent<MudText>(269);
                        container.AddAttribute(270, "Typo", Typo.h3);
                        container.AddAttribute(271, "Align", Align.Center);
                        container.AddAttribute(272, "GutterBottom", true);
                        container.AddAttribute(273, "ChildContent", (RenderFragment)(title =>
                        {
                            // A Year of 0 gives an empty string, so the title starts with a space,
                            // as in " Basic Pricing (AMC)". A Year of 2 gives "2 Basic Pricing
                            // (AMC)".
                            title.AddContent(274, planData.Year == 0 ? "" : planData.Year.ToString());
                            title.AddContent(275, " ");
                            title.AddContent(276, plan);
                            title.AddContent(277, " Pricing (AMC)");
                        }));
                        container.CloseComponent();

                        container.OpenComponent<MudText>(279);
                        container.AddAttribute(280, "Align", Align.Center);
                        container.AddAttribute(281, "ChildContent", (RenderFragment)(text => text.AddContent(282, "Rental Centering Material Billing Software. Exclude GST 18%")));
                        container.CloseComponent();

                        container.OpenComponent<MudGrid>(284);
                        container.AddAttribute(285, "Class", "mt-8");
                        container.AddAttribute(286, "ChildContent", (RenderFragment)(grid =>
                        {
                            // ToList runs the filter once before the loop. Each foreach iteration
                            // has its own planTypes variable, so every card's lambda captures its
                            // own row rather than the last one.
                            foreach (var planTypes in Elements.Where(x => x.PlanName == plan && x.GroupOrder == groupOrder).OrderBy(x => x.Seq).ToList())
                            {
                                grid.OpenComponent<MudItem>(287);
                                grid.AddAttribute(288, "xs", 12);
                                grid.AddAttribute(289, "sm", 6);
                                grid.AddAttribute(290, "md", 4);
                                grid.AddAttribute(291, "ChildContent", (RenderFragment)(item => RenderPlanCard(item, plan, planTypes)));
                                grid.CloseComponent();
                            }
                        }));
                        container.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
            }
        }

        /// <summary>
        /// Builds one pricing card from a single plan-type row. The card holds PlanType in its
        /// header, the price with a currency sign followed by a slash and the plan name, a feature
        /// list chosen by Seq, and an Upgrade now button. Being static, it reads only its arguments
        /// and the feature constants.
        /// </summary>
        private static void RenderPlanCard(RenderTreeBuilder builder, string plan, PlanTypes planTypes)
        {
            builder.OpenComponent<MudCard>(292);
            builder.AddAttribute(293, "Elevation", 25);
            builder.AddAttribute(294, "Class", "rounded-lg pb-4");
            builder.AddAttribute(295, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardHeader>(296);
                card.AddAttribute(297, "CardHeaderContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<MudText>(298);
                    header.AddAttribute(299, "Typo", Typo.h5);
                    header.AddAttribute(300, "Align", Align.Center);
                    header.AddAttribute(301, "ChildContent", (RenderFragment)(text => text.AddContent(302, planTypes.PlanType)));
                    header.CloseComponent();
                }));
                card.CloseComponent();

                card.OpenComponent<MudCardContent>(304);
                card.AddAttribute(305, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(306, "div");
                    content.AddAttribute(307, "class", "d-flex justify-center");
                    content.OpenComponent<MudText>(308);
                    content.AddAttribute(309, "Typo", Typo.h3);
                    content.AddAttribute(310, "ChildContent", (RenderFragment)(price =>
                    {
                        price.AddMarkupContent(311, "₹");
                        // The "#" format rounds to a whole number and prints nothing for zero:
                        // 1499.6 becomes "1500", and 0 becomes an empty string.
                        price.AddContent(312, planTypes.Amount.ToString("#"));
                    }));
                    content.CloseComponent();
                    content.OpenComponent<MudText>(314);
                    content.AddAttribute(315, "Typo", Typo.h5);
                    content.AddAttribute(316, "Class", "ml-1 mt-5");
                    content.AddAttribute(317, "Color", Color.Secondary);
                    content.AddAttribute(318, "ChildContent", (RenderFragment)(period =>
                    {
                        period.AddContent(319, "/");
                        period.AddContent(320, plan);
                    }));
                    content.CloseComponent();
                    content.CloseElement();

                    // Seq 1 and Seq 2 select their own lists, and every other Seq selects
                    // ProfessionalFeatures. The bases 321, 344 and 367 sit in separate branches,
                    // and each one uses four numbers.
                    if (planTypes.Seq == 1)
                    {
                        AddFeatureList(content, 321, BasicFeatures);
                    }
                    else if (planTypes.Seq == 2)
                    {
                        AddFeatureList(content, 344, StandardFeatures);
                    }
                    else
                    {
                        AddFeatureList(content, 367, ProfessionalFeatures);
                    }
                }));
                card.CloseComponent();

                card.OpenComponent<MudCardActions>(401);
                card.AddAttribute(402, "Class", "d-flex justify-center");
                card.AddAttribute(403, "ChildContent", (RenderFragment)(actions =>
                {
                    actions.OpenComponent<MudButton>(404);
                    actions.AddAttribute(405, "Variant", Variant.Filled);
                    actions.AddAttribute(406, "Color", Color.Primary);
                    actions.AddAttribute(407, "Size", Size.Large);
                    actions.AddAttribute(408, "Style", "width:50%;");
                    actions.AddAttribute(409, "ChildContent", (RenderFragment)(button => button.AddContent(410, "Upgrade now")));
                    actions.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds a MudList with one checked item per feature string, using sequence to sequence + 3
        /// in the caller's builder. The list items live in a new fragment, so their numbers restart
        /// at 0 and repeat on each pass of the loop. An empty array yields an empty list.
        /// </summary>
        private static void AddFeatureList(RenderTreeBuilder builder, int sequence, string[] features)
        {
            builder.OpenComponent<MudList<string>>(sequence);
            builder.AddAttribute(sequence + 1, "Class", "mx-auto mt-4");
            builder.AddAttribute(sequence + 2, "Style", "width:300px;");
            builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(list =>
            {
                foreach (var feature in features)
                {
                    list.OpenComponent<MudListItem<string>>(0);
                    list.AddAttribute(1, "Icon", CheckIcon);
                    list.AddAttribute(2, "ChildContent", (RenderFragment)(item => item.AddContent(3, feature)));
                    list.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds an empty MudPaper with elevation, padding and the given inline style, using
        /// sequence through sequence + 3. Callers that share a builder space their bases at least
        /// four apart.
        /// </summary>
        private static void AddPaper(RenderTreeBuilder builder, int sequence, string style)
        {
            builder.OpenComponent<MudPaper>(sequence);
            builder.AddAttribute(sequence + 1, "Elevation", 2);
            builder.AddAttribute(sequence + 2, "Class", "pa-4");
            builder.AddAttribute(sequence + 3, "Style", style);
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds a full-width MudItem holding a MudTextField&lt;T&gt; with a label and an initial
        /// value, using sequence through sequence + 2 in the caller's builder. The inner fragment
        /// restarts its numbers at 0. No ValueChanged is supplied, so values flow only from code to
        /// the field.
        /// </summary>
        private static void AddTextFieldItem<T>(RenderTreeBuilder builder, int sequence, string label, T value)
        {
            builder.OpenComponent<MudItem>(sequence);
            builder.AddAttribute(sequence + 1, "xs", 12);
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudTextField<T>>(0);
                item.AddAttribute(1, "Label", label);
                item.AddAttribute(2, "Value", value);
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
