/*
 * Shows an authorized user's account page as three MudBlazor tabs, Renewal, Billing and AMC Plans,
 * building the render tree in C# rather than markup. OnInitializedAsync loads plan types and
 * account details, turns the active and expiry times into day counts for the donut chart, and
 * lists the distinct plan names. The instance renderers then read those fields. Small static
 * helpers return RenderFragments (grid item, paper, section, read-only field, plan card, feature
 * list) that the tab renderers nest inside each other.
 */
#pragma warning disable 1591

namespace NORDADEX.Client.Pages.MyAccount
{
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.JSInterop;
    using MudBlazor;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http.Json;
    using System.Threading.Tasks;
    using NORDADEX.Client.Services;
    using NORDADEX.Shared.Models;

    [Route("/myaccount/index")]
    [Authorize]
    public class Index : ComponentBase
    {
        /// <summary>
        /// SVG path markup given as the Icon of every feature list item.
        /// </summary>
        private const string CheckIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.2L4.8 12l-1.4 1.4L9 19 21 7l-1.4-1.4L9 16.2z\"/>";

        [Inject] ISnackbar snackbar { get; set; }

        [Inject] HttpClientBase httpContext { get; set; }

        [Inject]
        IDialogService _dialogService { get; set; }

        /// <summary>
        /// Chart values follow the order of labels: index 0 is days used and index 1 is days left.
        /// Index 1 is also printed in the middle of the donut. OnInitializedAsync replaces these
        /// starting numbers with computed ones.
        /// </summary>
        public double[] data = new double[] { 100, 265 };
        public string[] labels = new string[] { "Used Days", "Upgrade Days" };

        /// <summary>
        /// Every plan type returned by the API. The AMC tab groups these by plan name, then by
        /// GroupOrder, then sorts them by Seq.
        /// </summary>
        IEnumerable<PlanTypes> Elements = new List<PlanTypes>();

        /// <summary>
        /// Distinct plan names, set in OnInitializedAsync as a deferred query over Elements, in the
        /// order each name first appears.
        /// </summary>
        IEnumerable<string> Plan = new List<string>();

        AccountDetails accountDetails= new AccountDetails();

        protected override async Task OnInitializedAsync()
        {
            Elements = await httpContext.GetListItems<PlanTypes>("api/Tenant/GetPlanTypes");

            accountDetails = await httpContext.GetItem<AccountDetails>("api/Tenant/GetAccountDetails");

            // ActiveTime and ExpiredTime must both have values, since .Value on an empty nullable
            // throws. TimeSpan.Days drops the partial day. Active 40 days 5 hours ago gives 40
            // used, expiring in 9 days 20 hours gives 9 left, and an expiry already past gives a
            // negative count.
            var used = DateTime.Now - accountDetails.ActiveTime.Value;
            var ba = accountDetails.ExpiredTime.Value - DateTime.Now;
            data = new double[] { used.Days, ba.Days };

            Plan = Elements.Select(x => x.PlanName).Distinct();
        }

        /// <summary>
        /// Sequence numbers restart at 0 inside every fragment lambda because each RenderFragment
        /// writes its own frame range. Within one builder they are fixed literals, so the diff can
        /// match frames between renders. The tabs' ChildContent adds the three panels in order, and
        /// the Billing panel is a paper around the billing section.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTabs>(0);
            builder.AddAttribute(1, "Elevation", 1);
            builder.AddAttribute(2, "Rounded", true);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<MudTabPanel>(0);
                tabs.AddAttribute(1, "Text", "Renewal");
                tabs.AddAttribute(2, "ToolTip", "");
                // A method group cast to RenderFragment. RenderRenewalTab runs each time the
                // panel's content renders, so it reads the current field values.
                tabs.AddAttribute(3, "ChildContent", (RenderFragment)RenderRenewalTab);
                tabs.CloseComponent();

                tabs.OpenComponent<MudTabPanel>(4);
                tabs.AddAttribute(5, "Text", "Billing");
                tabs.AddAttribute(6, "ToolTip", "ToolTip Two");
                tabs.AddAttribute(7, "ChildContent", ElevatedPaper(content: DetailsSection("Billing address", RenderBillingFields)));
                tabs.CloseComponent();

                tabs.OpenComponent<MudTabPanel>(8);
                tabs.AddAttribute(9, "Text", "AMC Plans");
                tabs.AddAttribute(10, "ToolTip", "Renewal AMC charges");
                tabs.AddAttribute(11, "ChildContent", (RenderFragment)RenderAmcPlansTab);
                tabs.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out a grid of seven items: the usage chart, the current plan details, a nested grid
        /// of two fixed-height papers, and four papers with no content. GridItem's default xs of 12
        /// makes each item full width at the smallest breakpoint. sm and md narrow the column span
        /// on larger screens; for example, sm 6 and md 4 give half, then a third, of the 12
        /// columns.
        /// </summary>
        private void RenderRenewalTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudContainer>(0);
            builder.AddAttribute(1, "Class", "mt-16 px-8");
            builder.AddAttribute(2, "MaxWidth", MaxWidth.False);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<MudGrid>(0);
                container.AddAttribute(1, "ChildContent", (RenderFragment)(items =>
                {
                    items.AddContent(0, GridItem(ElevatedPaper(content: RenderUsageChart), sm: 6, md: 4));
                    items.AddContent(1, GridItem(ElevatedPaper(content: DetailsSection("Current Plan Details", RenderCurrentPlanFields)), sm: 6, md: 8));
                    // The third item holds its own MudGrid with two 200px papers stacked as
                    // full-width rows.
                    items.AddContent(2, GridItem(stack =>
                    {
                        stack.OpenComponent<MudGrid>(0);
                        stack.AddAttribute(1, "ChildContent", (RenderFragment)(rows =>
                        {
                            rows.AddContent(0, GridItem(ElevatedPaper("height: 200px;")));
                            rows.AddContent(1, GridItem(ElevatedPaper("height: 200px;")));
                        }));
                        stack.CloseComponent();
                    }, sm: 6));
                    items.AddContent(3, GridItem(ElevatedPaper("height: 100%"), sm: 6));
                    items.AddContent(4, GridItem(ElevatedPaper("height: 200px;"), sm: 6, md: 4));
                    items.AddContent(5, GridItem(ElevatedPaper("height: 200px;"), sm: 6, md: 4));
                    items.AddContent(6, GridItem(ElevatedPaper("height: 200px;"), sm: 12, md: 4));
                }));
                container.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws a donut from data and labels and overlays two SVG text elements near its centre: a
        /// fixed caption and data[1], the days left.
        /// </summary>
        private void RenderUsageChart(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudChart>(0);
            builder.AddAttribute(1, "ChartType", ChartType.Donut);
            builder.AddAttribute(2, "LegendPosition", Position.Left);
            builder.AddAttribute(3, "Width", "300px");
            builder.AddAttribute(4, "Height", "300px");
            builder.AddAttribute(5, "InputData", data);
            builder.AddAttribute(6, "InputLabels", labels);
            builder.AddAttribute(7, "CustomGraphics", (RenderFragment)(graphics =>
            {
                graphics.AddMarkupContent(0, "<text class=\"donut-inner-text\" x=\"50%\" y=\"45%\" dominant-baseline=\"middle\" text-anchor=\"middle\" fill=\"black\" font-family=\"Helvetica\" font-size=\"2\">Remaining Days</text>");
                graphics.OpenElement(1, "text");
                graphics.AddAttribute(2, "class", "donut-inner-text");
                graphics.AddAttribute(3, "x", "50%");
                graphics.AddAttribute(4, "y", "60%");
                graphics.AddAttribute(5, "dominant-baseline", "middle");
                graphics.AddAttribute(6, "text-anchor", "middle");
                graphics.AddAttribute(7, "fill", "black");
                graphics.AddAttribute(8, "font-family", "Helvetica");
                graphics.AddAttribute(9, "font-size", "5");
                graphics.AddContent(10, data[1].ToString());
                graphics.CloseElement();
            }));
            builder.CloseComponent();

            // A Pay Now button is added only when expiry is ten days away or less, or already
            // past. For an expiry on day 20, the button shows from day 10 onward. HasValue makes a
            // missing expiry simply omit the button.
            if (accountDetails.ExpiredTime.HasValue && accountDetails.ExpiredTime.Value.AddDays(-10) <= DateTime.Now)
            {
                builder.OpenComponent<MudButton>(8);
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Pay Now")));
                builder.CloseComponent();
            }
        }

        private void RenderCurrentPlanFields(RenderTreeBuilder builder)
        {
            // The Plan field reads Month when IsMonthlyPlan is true and Year otherwise. For
            // example, Month 3 on a monthly plan gives "(3) " followed by PlanName. Type Of Plan
            // appends Amount in brackets, and the tax field shows TotalAmount as received; nothing
            // here computes the 18% named in its label.
            builder.AddContent(0, GridItem(ReadOnlyField<string>("Plan",
                "(" + (accountDetails.PlanTypes.IsMonthlyPlan ? accountDetails.PlanTypes.Month : accountDetails.PlanTypes.Year).ToString() + ") " + accountDetails.PlanTypes.PlanName)));
            builder.AddContent(1, GridItem(ReadOnlyField<string>("Type Of Plan",
                accountDetails.PlanTypes.PlanType + " (" + accountDetails.PlanTypes.Amount.ToString() + ")")));
            builder.AddContent(2, GridItem(ReadOnlyField<decimal>("Amount With Tax 18%", accountDetails.PlanTypes.TotalAmount)));
        }

        /// <summary>
        /// Nine full-width read-only fields from accountDetails come first, followed by a disabled
        /// Update Address button. cssClass puts the flex-centering classes on the MudItem that
        /// holds the button.
        /// </summary>
        private void RenderBillingFields(RenderTreeBuilder builder)
        {
            builder.AddContent(0, GridItem(ReadOnlyField<string>("Name", accountDetails.ConcernName)));
            builder.AddContent(1, GridItem(ReadOnlyField<string>("Address1", accountDetails.Address1)));
            builder.AddContent(2, GridItem(ReadOnlyField<string>("Address2", accountDetails.Address2)));
            builder.AddContent(3, GridItem(ReadOnlyField<string>("City", accountDetails.City)));
            builder.AddContent(4, GridItem(ReadOnlyField<string>("State", accountDetails.State)));
            builder.AddContent(5, GridItem(ReadOnlyField<string>("PinCode", accountDetails.PinCode)));
            builder.AddContent(6, GridItem(ReadOnlyField<string>("GSTIN", accountDetails.GSTIN)));
            builder.AddContent(7, GridItem(ReadOnlyField<string>("PANCard", accountDetails.PANCard)));
            builder.AddContent(8, GridItem(ReadOnlyField<string>("Mobile number", accountDetails.MobileNumber)));
            builder.AddContent(9, GridItem(button =>
            {
                button.OpenComponent<MudButton>(0);
                button.AddAttribute(1, "Disabled", true);
                button.AddAttribute(2, "Variant", Variant.Filled);
                button.AddAttribute(3, "DropShadow", false);
                button.AddAttribute(4, "Color", Color.Primary);
                button.AddAttribute(5, "Size", Size.Large);
                button.AddAttribute(6, "Class", "mt-8");
                button.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Update Address")));
                button.CloseComponent();
            }, cssClass: "d-flex justify-center"));
        }

        /// <summary>
        /// For each plan name, then each distinct GroupOrder within it, adds one container with a
        /// heading, a fixed subtitle and a grid of cards ordered by Seq. groupPlan is the group's
        /// first entry and supplies the heading's year; a Year of 0 leaves it empty, so the heading
        /// starts with a space. With entries (P, group 1, Seq 2), (P, 1, 1) and (P, 2, 1), plan P
        /// gets two sections, the first holding Seq 1 then Seq 2.
        /// </summary>
        private void RenderAmcPlansTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
            {
                foreach (var plan in Plan)
                {
                    foreach (var groupOrder in Elements.Where(x => x.PlanName == plan).Select(x => x.GroupOrder).Distinct())
                    {
                        var groupPlan = Elements.Where(x => x.PlanName == plan && x.GroupOrder == groupOrder).FirstOrDefault();

                        // The lambdas below run later, during rendering. Each foreach iteration
                        // has its own plan and groupOrder variables, so every section keeps the
                        // values of its own iteration.
                        content.OpenComponent<MudContainer>(0);
                        content.AddAttribute(1, "Class", "mt-16");
                        content.AddAttribute(2, "ChildContent", (RenderFragment)(section =>
                        {
                            section.OpenComponent<MudText>(0);
                            section.AddAttribute(1, "Typo", Typo.h3);
                            section.AddAttribute(2, "Align", Align.Center);
                            section.AddAttribute(3, "GutterBottom", true);
                            section.AddAttribute(4, "ChildContent", (RenderFragment)(title =>
                            {
                                title.AddContent(0, groupPlan.Year == 0 ? "" : groupPlan.Year.ToString());
                                title.AddContent(1, " ");
                                title.AddContent(2, plan);
                                title.AddContent(3, " Pricing (AMC)");
                            }));
                            section.CloseComponent();

                            section.OpenComponent<MudText>(5);
                            section.AddAttribute(6, "Align", Align.Center);
                            section.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Rental Centering Material Billing Software. Exclude GST 18%")));
                            section.CloseComponent();

                            section.OpenComponent<MudGrid>(8);
                            section.AddAttribute(9, "Class", "mt-8");
                            section.AddAttribute(10, "ChildContent", (RenderFragment)(cards =>
                            {
                                foreach (var planTypes in Elements.Where(x => x.PlanName == plan && x.GroupOrder == groupOrder).OrderBy(x => x.Seq).ToList())
                                {
                                    // Each card is half width at sm and a third at md, so three
                                    // cards fill a row on medium screens.
                                    cards.AddContent(0, GridItem(PlanCard(planTypes, plan), sm: 6, md: 4));
                                }
                            }));
                            section.CloseComponent();
                        }));
                        content.CloseComponent();
                    }
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds one pricing card: the PlanType as title, the price, the plan name as the period,
        /// a feature list and an Upgrade now button. Amount uses the "#" format, which rounds to a
        /// whole number and drops a zero entirely: 4999.6 shows as 5000, and 0 shows as an empty
        /// string.
        /// </summary>
        private static RenderFragment PlanCard(PlanTypes planTypes, string plan) => builder =>
        {
            builder.OpenComponent<MudCard>(0);
            builder.AddAttribute(1, "Elevation", 25);
            builder.AddAttribute(2, "Class", "rounded-lg pb-4");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardHeader>(0);
                card.AddAttribute(1, "CardHeaderContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<MudText>(0);
                    header.AddAttribute(1, "Typo", Typo.h5);
                    header.AddAttribute(2, "Align", Align.Center);
                    header.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, planTypes.PlanType)));
                    header.CloseComponent();
                }));
                card.CloseComponent();

                card.OpenComponent<MudCardContent>(2);
                card.AddAttribute(3, "ChildContent", (RenderFragment)(body =>
                {
                    body.OpenElement(0, "div");
                    body.AddAttribute(1, "class", "d-flex justify-center");
                    body.OpenComponent<MudText>(2);
                    body.AddAttribute(3, "Typo", Typo.h3);
                    body.AddAttribute(4, "ChildContent", (RenderFragment)(price =>
                    {
                        price.AddContent(0, "₹");
                        price.AddContent(1, planTypes.Amount.ToString("#"));
                    }));
                    body.CloseComponent();
                    body.OpenComponent<MudText>(5);
                    body.AddAttribute(6, "Typo", Typo.h5);
                    body.AddAttribute(7, "Class", "ml-1 mt-5");
                    body.AddAttribute(8, "Color", Color.Secondary);
                    body.AddAttribute(9, "ChildContent", (RenderFragment)(period =>
                    {
                        period.AddContent(0, "/");
                        period.AddContent(1, plan);
                    }));
                    body.CloseComponent();
                    body.CloseElement();

                    // Seq picks the feature list. Seq 1 gives the basic list, Seq 2 the second
                    // list, and any other value, 0 and 3 included, gives the longest list. Each
                    // branch has its own sequence number, so the diff treats the three lists as
                    // different frames.
                    if (planTypes.Seq == 1)
                    {
                        body.AddContent(10, FeatureList("Outward", "Inwards", "Basic Reports", "Print Settings"));
                    }
                    else if (planTypes.Seq == 2)
                    {
                        body.AddContent(11, FeatureList("All basic plans", "Create Note and Vouchers", "Expenses", "Unlimited Reports"));
                    }
                    else
                    {
                        body.AddContent(12, FeatureList("All professional plans", "Outsource management", "Company stock management", "Monthly Bill Generation", "Subdomain *.billing.example", "Seperate Database MSSQL"));
                    }
                }));
                card.CloseComponent();

                card.OpenComponent<MudCardActions>(4);
                card.AddAttribute(5, "Class", "d-flex justify-center");
                card.AddAttribute(6, "ChildContent", (RenderFragment)(actions =>
                {
                    actions.OpenComponent<MudButton>(0);
                    actions.AddAttribute(1, "Variant", Variant.Filled);
                    actions.AddAttribute(2, "Color", Color.Primary);
                    actions.AddAttribute(3, "Size", Size.Large);
                    actions.AddAttribute(4, "Style", "width:50%;");
                    actions.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Upgrade now")));
                    actions.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Renders a MudList&lt;string&gt; with one MudListItem per feature, in the given order,
        /// each showing CheckIcon. Each item's lambda keeps its own feature because foreach creates
        /// a new variable per iteration. Passing no features gives an empty list.
        /// </summary>
        private static RenderFragment FeatureList(params string[] features) => builder =>
        {
            builder.OpenComponent<MudList<string>>(0);
            builder.AddAttribute(1, "Class", "mx-auto mt-4");
            builder.AddAttribute(2, "Style", "width:300px;");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(list =>
            {
                foreach (var feature in features)
                {
                    list.OpenComponent<MudListItem<string>>(0);
                    list.AddAttribute(1, "Icon", CheckIcon);
                    list.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, feature)));
                    list.CloseComponent();
                }
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Wraps a title and the given fields in a medium-width container. The fields fragment
        /// becomes the ChildContent of an inner MudGrid, so callers pass GridItem fragments as its
        /// items, as RenderCurrentPlanFields and RenderBillingFields do.
        /// </summary>
        private static RenderFragment DetailsSection(string title, RenderFragment fields) => builder =>
        {
            builder.OpenComponent<MudContainer>(0);
            builder.AddAttribute(1, "Class", "mt-4");
            builder.AddAttribute(2, "MaxWidth", MaxWidth.Medium);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<MudGrid>(0);
                container.AddAttribute(1, "Spacing", 1);
                container.AddAttribute(2, "Class", "mt-2");
                container.AddAttribute(3, "ChildContent", GridItem(section =>
                {
                    section.OpenComponent<MudText>(0);
                    section.AddAttribute(1, "Typo", Typo.h5);
                    section.AddAttribute(2, "GutterBottom", true);
                    section.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, title)));
                    section.CloseComponent();

                    section.OpenComponent<MudGrid>(4);
                    section.AddAttribute(5, "ChildContent", fields);
                    section.CloseComponent();
                }));
                container.CloseComponent();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Always sets xs, but sets sm, md and Class only when given, so omitted ones keep the
        /// MudItem defaults. Each optional attribute has its own fixed sequence number whether or
        /// not the earlier ones were added. For example, GridItem(c, sm: 6, md: 4) yields xs 12, sm
        /// 6 and md 4, with c as its content.
        /// </summary>
        private static RenderFragment GridItem(RenderFragment content, int xs = 12, int? sm = null, int? md = null, string cssClass = null) => builder =>
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", xs);
            if (sm.HasValue)
            {
                builder.AddAttribute(2, "sm", sm.Value);
            }
            if (md.HasValue)
            {
                builder.AddAttribute(3, "md", md.Value);
            }
            if (cssClass != null)
            {
                builder.AddAttribute(4, "Class", cssClass);
            }
            builder.AddAttribute(5, "ChildContent", content);
            builder.CloseComponent();
        };

        /// <summary>
        /// A MudPaper with elevation 2 and the pa-4 class. Style and ChildContent are added only
        /// when given, so the calls that pass just a style draw empty placeholder boxes.
        /// </summary>
        private static RenderFragment ElevatedPaper(string style = null, RenderFragment content = null) => builder =>
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Elevation", 2);
            builder.AddAttribute(2, "Class", "pa-4");
            if (style != null)
            {
                builder.AddAttribute(3, "Style", style);
            }
            if (content != null)
            {
                builder.AddAttribute(4, "ChildContent", content);
            }
            builder.CloseComponent();
        };

        /// <summary>
        /// Sets only Label and Value, with no ValueChanged, so text typed into the field is not
        /// written back to the value passed in or to accountDetails. Callers name T explicitly,
        /// string or decimal here.
        /// </summary>
        private static RenderFragment ReadOnlyField<T>(string label, T value) => builder =>
        {
            builder.OpenComponent<MudTextField<T>>(0);
            builder.AddAttribute(1, "Label", label);
            builder.AddAttribute(2, "Value", value);
            builder.CloseComponent();
        };
    }
}
