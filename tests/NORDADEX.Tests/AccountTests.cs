/*
 * Drives the client's sign-in, account and dashboard pages through bUnit against the records held
 * in StandIn.Store, and checks both what the pages render and what they write back. SignInTests
 * start without a session, while AccountPagesTests pass no signedIn argument. Each test seeds
 * records with Add, renders a page and, where dialogs open, the provider that hosts them. It then
 * acts on inputs and buttons and waits for markup or stored records to change, since the pages
 * load and save asynchronously.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using NORDADEX.Client;
using NORDADEX.Client.Pages;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using NORDADEX.Shared.ViewModels;
using Xunit;

namespace NORDADEX.Tests
{
    public class SignInTests : PageTest
    {
        /// <summary>
        /// signedIn: false starts the test without a session; the first test relies on this to be
        /// sent to the login route.
        /// </summary>
        public SignInTests(StandIn standIn) : base(standIn, signedIn: false) { }

        [Fact]
        public void Unauthenticated_start_goes_to_login_and_wrong_password_is_refused_then_right_one_gets_in()
        {
            // AntDesign services are registered before anything renders, because bUnit no longer
            // accepts new services once the first component is rendered.
            Services.AddAntDesign();
            var navigation = Services.GetRequiredService<NavigationManager>();
            Render<App>();
            // The redirect happens asynchronously, so the URI is polled instead of being checked
            // once.
            WaitFor(() => navigation.Uri.EndsWith("/login"));

            // The login form is rendered on its own: input 0 is the user name and input 1 the
            // password, the order every index lookup below relies on.
            var login = Render<Login>();
            Act(login, () => login.FindAll("input")[0].Change("admin"));
            Act(login, () => login.FindAll("input")[1].Change("wrong"));
            Act(login, () => login.Find("form").Submit());
            // A wrong password must leave the form in place with the refusal text; afterwards only
            // the password is changed, so the user name stays "admin".
            login.WaitForAssertion(() => Assert.Contains("Wrong user name or password", login.Markup));

            Act(login, () => login.FindAll("input")[1].Change("admin123"));
            Act(login, () => login.Find("form").Submit());
            // Navigation to the root is read from the bUnit navigation manager's history, which
            // needs the cast; a localStorage.setItem call keyed "authToken" is the second sign
            // that a session was kept.
            WaitFor(() => ((Bunit.TestDoubles.BunitNavigationManager)navigation).History.Any(h => h.Uri == "/"));
            Assert.Contains(JSInterop.Invocations, i => i.Identifier == "localStorage.setItem" && (string)i.Arguments[0] == "authToken");
        }

        [Fact]
        public void New_account_dialog_refuses_an_empty_field_and_the_account_made_can_sign_in()
        {
            // The dialog host is rendered first, so the new-account form appears in the provider's
            // markup and not in the login component's.
            var provider = RenderProviders();
            var login = Render<Login>();
            Act(login, () => login.FindAll("button").First(b => b.TextContent.Contains("New account")).Click());
            provider.WaitForAssertion(() => provider.Find("form"));

            var dialog = provider.FindComponent<NewUserLogin>();
            // Nine inputs are filled in order; the last one, index 8, is the password and is left
            // empty so that the required message appears and no account reaches the store.
            var values = new[] { "Acme Hire", "Ravi", "1 Main St", "", "", "", "ravi@acme.test", "9876543210", "" };
            // Copying i into n gives each lambda its own index instead of the loop variable.
            for (var i = 0; i < values.Length; i++) { var n = i; Act(provider, () => provider.FindAll("input")[n].Change(values[n])); }
            Act(provider, () => provider.Find("form").Submit());
            provider.WaitForAssertion(() => Assert.Contains("The Password field is required", provider.Markup));
            Assert.DoesNotContain(StandIn.Store.List<AccountSetupRequest>("Account"), a => a.EmailId == "ravi@acme.test");

            // Only the password is filled before the second submit, so the other eight values,
            // including the email, stay as typed.
            Act(provider, () => provider.FindAll("input")[8].Change("secret1"));
            Act(provider, () => provider.Find("form").Submit());
            WaitFor(() => StandIn.Store.List<AccountSetupRequest>("Account").Any(a => a.EmailId == "ravi@acme.test"));

            // The new password is entered on the login form that is already rendered; the full
            // root URI shows that the sign-in went through.
            var navigation = Services.GetRequiredService<NavigationManager>();
            Act(login, () => login.FindAll("input")[1].Change("secret1"));
            Act(login, () => login.Find("form").Submit());
            WaitFor(() => navigation.Uri == "http://localhost/");
        }

        /// <summary>
        /// Polls every 50 ms for up to 10 seconds, then runs the check once more inside
        /// Assert.True, so a timeout fails as a normal assertion.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            // The navigation history may change while it is read: that read counts as not yet.
            bool Check() { try { return condition(); } catch (InvalidOperationException) { return false; } }
            var until = DateTime.Now.AddSeconds(10);
            while (!Check() && DateTime.Now < until) Thread.Sleep(50);
            Assert.True(Check());
        }
    }

    public class AccountPagesTests : PageTest
    {
        public AccountPagesTests(StandIn standIn) : base(standIn) { }

        [Fact]
        public void Dashboard_counts_stored_records_and_its_advance_dialog_posts_the_advance()
        {
            var store = StandIn.Store;
            // The first customer gets a site, an invoice and an outward transaction due in five
            // days; the second customer and the vendor only add to the counts checked below.
            var customer = Add("CustomerDetails", new { CustomerName = "Kumar Builders", ContactNumber = "9000011111" });
            Add("CustomerDetails", new { CustomerName = "Asha Constructions" });
            Add("Vendor", new { VendorName = "Steel Co" });
            var site = Add("SiteLocations", new { CustomerId = customer, SiteName = "Anna Nagar" });
            // This day invoice's total of 750 is the amount the advance dialog is later expected
            // to start from.
            var invoice = Add("CentringInvoice", new { CustomerId = customer, CustomerSiteId = site, TotalAmount = 750m, InvoiceDate = DateTime.Today });
            // With no CreatedAt given, Store.Add stamps the current time on it.
            Add("CentringInvoice", new { IsMonthlyBill = true, TotalAmount = 900m }); // a monthly bill made today
            Add("OutwardTransaction", new { CustomerId = customer, SiteLocationId = site, CenteringInvoiceId = invoice, OutwardDate = DateTime.Today, DueDate = DateTime.Today.AddDays(5) });

            var provider = RenderProviders();
            var dashboard = Render<NORDADEX.Client.Pages.Dashboard.Dashboard>();
            // The customer and site names joined by " - " come from the linked records; waiting
            // for them ensures the dashboard has loaded before the figures are read.
            dashboard.WaitForAssertion(() => Assert.Contains("Kumar Builders - Anna Nagar", dashboard.Markup));
            var counts = dashboard.FindAll(".mud-typography-h5").Select(e => e.TextContent.Trim()).ToList();
            // Two customers and one vendor were added, so the first two h5 figures must read 2 and
            // 1.
            Assert.Equal("2", counts[0]);
            Assert.Equal("1", counts[1]);
            // Card returns a card's text with its title removed; for example "Day Invoices 1"
            // becomes "1".
            string Card(string title) => dashboard.FindAll(".mud-paper.pa-4").First(p => p.TextContent.Contains(title)).TextContent.Replace(title, "").Trim();
            Assert.Equal(("1", "1"), (Card("Day Invoices"), Card("Monthly Invoices")));

            // The button labelled PA opens the advance dialog; Code is then set on the dialog's
            // model directly instead of through an input.
            Act(dashboard, () => dashboard.FindAll("button").First(b => b.TextContent.Trim() == "PA").Click());
            var dialog = provider.WaitForComponent<NORDADEX.Client.Pages.Transactions.Advances.AddOrUpdate>();
            dialog.WaitForAssertion(() => Assert.Equal(750m, dialog.Instance.customerAdvanceDto.Amount));
            dialog.Instance.customerAdvanceDto.Code = "Cash";
            Act(provider, () => provider.Find("form").Submit());

            // The stored advance must belong to the same customer, carry the prefilled 750 and the
            // chosen code.
            dashboard.WaitForAssertion(() => Assert.Contains(store.List<CustomerAdvanceDto>("CustomerAdvance"), a => a.CustomerId == customer && a.Amount == 750m && a.Code == "Cash"));
            dashboard.WaitForAssertion(() => Assert.Contains("Cash A/c Balance Statement", dashboard.Markup));
        }

        [Fact]
        public void Release_notes_show_the_stored_releases_newest_first()
        {
            // CreatedAt is given here, so Store.Add keeps it and the two releases differ in age;
            // the page must list the newer one first.
            Add("VelneRelData", new { VersionNo = "1.0.0", Type = "Info", Description = "First release", CreatedAt = new DateTime(2026, 1, 5) });
            Add("VelneRelData", new { VersionNo = "1.1.0", Type = "Feature", Description = "Price lists", CreatedAt = new DateTime(2026, 6, 5) });

            var page = Render<NORDADEX.Client.Pages.Release.Index>();

            page.WaitForAssertion(() => Assert.Equal(new[] { "#1.1.0", "#1.0.0" }, page.FindAll(".mud-typography-h6").Select(e => e.TextContent.Trim())));
        }

        [Fact]
        public void My_account_and_upgrade_show_the_stored_account_the_plans_and_no_paid_plan()
        {
            RenderProviders();
            var account = Render<NORDADEX.Client.Pages.MyAccount.Index>();
            account.WaitForAssertion(() => Assert.Contains("Remaining Days", account.Markup));
            // Each check waits after its tab click for that tab's content to appear in the markup.
            Act(account, () => account.FindAll(".mud-tab").First(t => t.TextContent.Contains("Billing")).Click());
            account.WaitForAssertion(() => Assert.Contains("NORDADEX Demo Rentals", account.Markup));
            Act(account, () => account.FindAll(".mud-tab").First(t => t.TextContent.Contains("AMC Plans")).Click());
            account.WaitForAssertion(() => Assert.Contains("Professional", account.Markup));

            var upgrade = Render<NORDADEX.Client.Pages.Upgrade.Index>();
            upgrade.WaitForAssertion(() => Assert.Contains("Remaining Days", upgrade.Markup));
            // The last input on the upgrade page holds the amount with tax, which must be 0 while
            // no paid plan is chosen.
            var amountWithTax = upgrade.FindAll("input").Last();
            Assert.Equal("0", amountWithTax.GetAttribute("value"));
        }
    }
}
