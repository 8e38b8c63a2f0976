using System.Net.Http.Json;
using AngleSharp.Dom;
using Bunit;
using MudBlazor;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using Xunit;
using Pages = NORDADEX.Client.Pages;

namespace NORDADEX.Tests
{
    public class SettingsAndUtilitiesTests : PageTest
    {
        public SettingsAndUtilitiesTests(StandIn standIn) : base(standIn) { }

        private SettingsViewModel StoredSettings() => StandIn.Store.List<SettingsViewModel>("Settings").Single();

        [Fact]
        public void Global_settings_save_a_typed_prefix_a_switched_option_and_a_picked_report_style()
        {
            RenderProviders();
            var page = Render<Pages.Settings.GlobalSetting.Update>();
            page.WaitForAssertion(() => Assert.Contains("OutwardReport-A5", page.Markup));

            // The store is checked without pressing Save, so picking a radio option persists it at
            // once; the TaxEligible switch below is checked the same way.
            Act(page, () => page.FindAll("label.mud-radio").First(l => l.TextContent.Contains("OutwardReport-A5")).QuerySelector("input").Click());
            page.WaitForAssertion(() => Assert.Equal("OutwardReport-A5", StoredSettings().OutwardReport));
            Act(page, () => page.FindAll("label.mud-switch").First(l => l.TextContent.Contains("TaxEligible")).QuerySelector("input").Change(true));
            page.WaitForAssertion(() => Assert.True(StoredSettings().TaxEligible));
            // The prefix is a MudAutocomplete, so its ValueChanged callback is invoked directly
            // rather than typed, and the input is then blurred before Save.
            var prefix = page.FindComponents<MudAutocomplete<string>>().First(a => a.Instance.Label == "Outward Prefix");
            Act(page, () => prefix.Instance.ValueChanged.InvokeAsync("OUT-"));
            Act(page, () => Input(page, "Outward Prefix").Blur());
            Act(page, () => Button(page, "Save").Click());
            page.WaitForAssertion(() => Assert.Equal("OUT-", StoredSettings().OutwardPrefix));
            // After the first save, the prefix history holds only the prefix just saved.
            Assert.Equal(new[] { "OUT-" }, StoredSettings().OutwardPrefixLists);

            // A fresh render reloads from the store, so the saved prefix shows up in the input's
            // value attribute.
            var again = Render<Pages.Settings.GlobalSetting.Update>();
            again.WaitForAssertion(() => Assert.Equal("OUT-", Input(again, "Outward Prefix").GetAttribute("value")));
            Act(again, () => Input(again, "Outward Prefix").Input("OUT2-")); // a stored prefix is changed by typing another
            Act(again, () => Input(again, "Outward Prefix").Blur());
            Act(again, () => Button(again, "Save").Click());
            again.WaitForAssertion(() => Assert.Equal("OUT2-", StoredSettings().OutwardPrefix));
            // Saving a second prefix appends it and keeps the first, so the history stays in
            // saving order: "OUT-" then "OUT2-".
            Assert.Equal(new[] { "OUT-", "OUT2-" }, StoredSettings().OutwardPrefixLists);
        }

        [Fact]
        public void Roles_refuse_an_empty_name_then_add_edit_save_permissions_and_delete()
        {
            var provider = RenderProviders();
            var page = Render<Pages.Settings.Roles.Index>();
            Act(page, () => Button(page, "Add").Click());
            // Submitting the empty Add dialog must show the required message inside the dialog
            // provider, and must not add a row to the page.
            Act(provider, () => provider.Find("form").Submit());
            provider.WaitForAssertion(() => Assert.Contains("The RoleName field is required", provider.Markup));
            Act(provider, () => Input(provider, "Role Name").Change("Site supervisor"));
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("Site supervisor", page.Markup));

            Act(page, () => Row(page, "Site supervisor").QuerySelectorAll("button").First(b => b.TextContent.Contains("Edit")).Click());
            Act(provider, () => Input(provider, "Role Name").Change("Yard supervisor"));
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("Yard supervisor", page.Markup));
            // The role is looked up after the rename, so its Id can tie the permission record to
            // it.
            var role = StandIn.Store.List<Roles>("Roles").Single(r => r.RoleName == "Yard supervisor");

            Act(page, () => Row(page, "Yard supervisor").QuerySelectorAll("button").First(b => b.TextContent.Contains("Permissions")).Click());
            // Only VendorEdit is ticked; the assertion below also checks that VendorDelete stayed
            // false, so one checkbox sets one flag.
            Act(provider, () => provider.FindAll("label.mud-checkbox").First(l => l.TextContent.Trim() == "VendorEdit").QuerySelector("input").Change(true));
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List<RolePermission>("RolePermission"), p => p.RoleId == role.Id && p.VendorEdit && !p.VendorDelete));

            Act(page, () => Row(page, "Yard supervisor").QuerySelectorAll("button").First(b => b.TextContent.Contains("Delete")).Click());
            // "Delete!" is the confirm button in the dialog that the row's Delete button opens.
            Act(provider, () => Button(provider, "Delete!").Click());
            page.WaitForAssertion(() => Assert.DoesNotContain("Yard supervisor", page.Markup));
        }

        [Fact]
        public async Task A_user_added_with_a_role_signs_in_and_the_vendor_page_hides_what_the_role_may_not_do()
        {
            // Add returns the stored Id, which becomes the permission's RoleId and is also typed
            // into the user's Role field as text.
            var role = Add("Roles", new Roles { RoleName = "Clerk", IsActive = true });
            Add("RolePermission", new RolePermission { RoleId = role, Vendors = true, VendorEdit = true });
            Add("Vendor", new { Name = "Kaveri Steel" });
            var provider = RenderProviders();
            var page = Render<Pages.Settings.Users.Index>();
            Act(page, () => Button(page, "Add").Click());
            Act(provider, () => Input(provider, "Name").Change("Anil"));
            Act(provider, () => Input(provider, "Email").Change("anil@yard.test"));
            Act(provider, () => Input(provider, "Password").Change("pw7"));
            // "pw8" differs from "pw7", so the first submit must fail with a "do not match"
            // message before the corrected one succeeds.
            Act(provider, () => Input(provider, "Confirm Password").Change("pw8"));
            Act(provider, () => Input(provider, "Role").Change($"{role}"));
            Act(provider, () => provider.Find("form").Submit());
            provider.WaitForAssertion(() => Assert.Contains("do not match", provider.Markup));
            Act(provider, () => Input(provider, "Confirm Password").Change("pw7"));
            Act(provider, () => provider.Find("form").Submit());
            // The user's row shows the role by name, Clerk, and not by its Id.
            page.WaitForAssertion(() => Assert.Contains("Clerk", Row(page, "anil@yard.test").TextContent));

            // Signs in through the API as the new user and gives that token as the localStorage
            // authToken for the vendor page render that follows.
            var login = await StandIn.CreateClient().PostAsJsonAsync("api/Account/Login", new { UserName = "anil@yard.test", Password = "pw7" });
            JSInterop.Setup<string>("localStorage.getItem", "authToken").SetResult(await login.Content.ReadFromJsonAsync<string>());
            var vendors = Render<Pages.Masters.Vendor.Index>();
            vendors.WaitForAssertion(() => Assert.Contains("Kaveri Steel", vendors.Markup));
            // The Clerk role grants VendorEdit but not VendorDelete, so UPDATE buttons must render
            // and DELETE buttons must not.
            Assert.NotEmpty(vendors.FindAll("button[title='UPDATE']"));
            Assert.Empty(vendors.FindAll("button[title='DELETE']"));
        }

        [Fact]
        public void Utility_list_pages_refuse_an_empty_record_then_add_one_through_their_dialogs()
        {
            // The bank account field is taken by position, as the fourth form input in the dialog,
            // instead of by its label.
            Check<Pages.Settings.BankAccounts.Index>("BankDetails", p => p.FindAll("form input")[3], "Canara Bank", "BankName");
            Check<Pages.Utilities.Notes.Index>("Notes", p => Input(p, "Note"), "Goods once sold", "Note");
            Check<Pages.Utilities.Signatures.Index>("Signatures", p => Input(p, "Signature"), "R. Kumar", "Signature");
            // "Taxs" is the store's table name as the tax records use it.
            Check<Pages.Utilities.Taxes.Index>("Taxs", p => Input(p, "Tax Name"), "GST 12%", "TaxName");
            Check<Pages.Utilities.TermsAndConditions.Index>("TermsAndConditions", p => Input(p, "Description"), "Payment in 30 days", "Description");
            Check<Pages.Utilities.CustomerShippingAddress.Index>("CustomerShippingAddress", p => Input(p, "Address1"), "4 Mill Road", "Address1");
            Check<Pages.Utilities.CompanyShippingAddress.Index>("CompanyShippingAddress", p => Input(p, "Address1"), "9 Dock Street", "Address1");
            // The Branch field is labelled "Name" but stored as BranchName, so the required
            // message and the store check use the property name.
            Check<Pages.Utilities.Branch.Index>("BranchDetails", p => Input(p, "Name"), "Guindy", "BranchName");
            Check<Pages.Utilities.BiometricMaster.Index>("BiometricMaster", p => Input(p, "IPAddress"), "machine-1.local", "IPAddress");
        }

        /// <summary>
        /// Runs the full add flow for one list page: fresh providers and page, Add, an empty submit
        /// that must show the required message naming the property, then the value is entered and
        /// submitted again. The value must then appear in the list markup and in a stored row of
        /// the given table.
        /// </summary>
        private void Check<TPage>(string table, Func<IRenderedComponent<MudDialogProvider>, IElement> field, string value, string property) where TPage : Microsoft.AspNetCore.Components.IComponent
        {
            var provider = RenderProviders();
            var page = Render<TPage>();
            Act(page, () => Button(page, "Add").Click());
            Act(provider, () => provider.Find("form").Submit());
            provider.WaitForAssertion(() => Assert.Contains($"The {property} field is required", provider.Markup));
            Act(provider, () => field(provider).Change(value));
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains(value, page.Markup));
            // The untyped List returns rows indexed by property name; the null-conditional makes a
            // row with a null value simply fail to match.
            Assert.Contains(StandIn.Store.List(table), r => r[property]?.ToString() == value);
        }

        [Fact]
        public void A_utility_record_is_edited_and_deleted_from_its_list()
        {
            Add("Notes", new NotesDto { Note = "Subject to Chennai jurisdiction", Type = "Sales" });
            var provider = RenderProviders();
            var page = Render<Pages.Utilities.Notes.Index>();
            page.WaitForAssertion(() => Assert.Contains("Subject to Chennai jurisdiction", page.Markup));
            // The row's edit button is picked by its filled success-colour class; the delete
            // button below is picked by its error-colour class.
            Act(page, () => Row(page, "Chennai").QuerySelector(".mud-button-filled-success").Click());
            Act(provider, () => Input(provider, "Note").Change("Subject to Madurai jurisdiction"));
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("Madurai", page.Markup));
            Assert.Equal("Sales", StandIn.Store.List<NotesDto>("Notes").Single(n => n.Note == "Subject to Madurai jurisdiction").Type);

            Act(page, () => Row(page, "Madurai").QuerySelector(".mud-button-filled-error").Click());
            Act(provider, () => Button(provider, "Delete!").Click());
            page.WaitForAssertion(() => Assert.DoesNotContain(StandIn.Store.List<NotesDto>("Notes"), n => n.Note.Contains("Madurai")));
        }

        /// <summary>
        /// Rendered without the providers, since the page is only checked for its contact heading.
        /// </summary>
        [Fact]
        public void Ticket_page_shows_the_support_contacts() =>
            Assert.Contains("Contact Information", Render<Pages.Ticket.Index>().Markup);
    }
}
