/*
 * These bUnit tests drive the payments, expenses, loans and loan-payment pages through their
 * MudBlazor dialogs, checking both the rendered table rows and the records held in StandIn.Store.
 * Each test seeds records with Add, renders the dialog provider before the page so dialogs opened
 * by the page's buttons can be found in the provider, then alternates actions on the page and the
 * provider. The helpers set autocomplete and select values by invoking their ValueChanged
 * callbacks directly, and Cells strips whitespace from a row so several columns can be matched as
 * one string. WaitForAssertion is used wherever the page or the store updates after an awaited
 * call.
 */
using System.Text.RegularExpressions;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using NORDADEX.Shared.DTO;
using NORDADEX.Server;
using NORDADEX.Shared.Models;
using Xunit;
using Pages = NORDADEX.Client.Pages;

namespace NORDADEX.Tests
{
    public class PaymentExpenseLoanTests : PageTest
    {
        public PaymentExpenseLoanTests(StandIn standIn) : base(standIn) { }

        /// <summary>
        /// Reads a table from StandIn.Store typed as T, so assertions can use model properties such
        /// as Notes or LoanNo instead of Store.Number lookups by field name.
        /// </summary>
        private List<T> Stored<T>(string table) => StandIn.Store.List<T>(table);

        /// <summary>
        /// Takes the first MudAutocomplete&lt;T&gt; in the dialog and invokes its ValueChanged with
        /// the given object, skipping typing and search; the object must carry the Id of the seeded
        /// record.
        /// </summary>
        private static void Pick<T>(IRenderedComponent<MudDialogProvider> cut, T value)
        {
            var box = cut.FindComponent<MudAutocomplete<T>>();
            Act(cut, () => box.Instance.ValueChanged.InvokeAsync(value));
        }

        /// <summary>
        /// Removes every whitespace character, including those between cells, so a row reading
        /// "₹1500 PAYIN Cash PAY-…" becomes "₹1500PAYINCashPAY-…"; the expected strings in the
        /// tests are written without spaces for this reason.
        /// </summary>
        private static string Cells(AngleSharp.Dom.IElement row) => Regex.Replace(row.TextContent, @"\s", "");

        /// <summary>
        /// index is the position among the dialog's MudSelect&lt;string&gt; components in render
        /// order; in the payment dialog the tests pass PayIn at 0, Customer at 1 and Cash at 2.
        /// </summary>
        private static void Choose(IRenderedComponent<MudDialogProvider> cut, int index, string value)
        {
            var select = cut.FindComponents<MudSelect<string>>()[index];
            Act(cut, () => select.Instance.ValueChanged.InvokeAsync(value));
        }

        [Fact]
        public void Payments_refuse_a_payment_without_in_or_out_then_add_edit_and_delete_one()
        {
            // The customer is stored and also built as a CustomerDetail with the same Id, so Pick
            // can hand the autocomplete a matching instance.
            var customer = new CustomerDetail { Id = Add("CustomerDetails", new { CustomerName = "Lakshmi Builders" }), CustomerName = "Lakshmi Builders" };
            var provider = RenderProviders();
            var page = Render<Pages.Payments.Index>();
            // Submitting with only an amount must leave the dialog open and store no payment for
            // this customer.
            Act(page, () => Button(page, "Add").Click());
            Act(provider, () => provider.Find("input[placeholder='Enter amount in ₹']").Change("1500"));
            Act(provider, () => provider.Find("form").Submit());
            Assert.NotEmpty(provider.FindAll(".mud-dialog"));
            Assert.DoesNotContain(StandIn.Store.List("Payments"), p => Store.Number(p, "CustomerId") == customer.Id);

            // With direction, party type, customer and mode filled, the row should show the
            // amount, the uppercased direction, the mode and a DraftCode beginning "PAY-".
            Choose(provider, 0, "PayIn");
            Choose(provider, 1, "Customer");
            Pick(provider, customer);
            Choose(provider, 2, "Cash");
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("₹1500PAYINCashPAY-", Cells(Row(page, "Lakshmi Builders"))));
            // Single also proves that exactly one payment was stored for the customer.
            var id = Store.IdOf(StandIn.Store.List("Payments").Single(p => Store.Number(p, "CustomerId") == customer.Id));

            // The success-coloured row button opens the edit dialog, which must be loaded with the
            // saved 1500 before the amount is changed.
            Act(page, () => Row(page, "Lakshmi Builders").QuerySelector(".mud-button-filled-success").Click());
            provider.WaitForAssertion(() => Assert.Equal("1500", provider.Find("input[placeholder='Enter amount in ₹']").GetAttribute("value")));
            Act(provider, () => provider.Find("input[placeholder='Enter amount in ₹']").Change("1750"));
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("₹1750", Cells(Row(page, "Lakshmi Builders"))));
            var stored = StandIn.Store.Get("Payments", id);
            // The tuple checks three things at once: the new amount, a DraftCode equal to "PAY-"
            // plus the record id, and an unchanged customer; the cast lets the third element
            // compare with customer.Id.
            Assert.Equal((1750m, $"PAY-{id}", customer.Id), (Store.Number(stored, "Amount"), stored["DraftCode"]?.ToString(), (long)Store.Number(stored, "CustomerId")));

            // The error-coloured row button opens a confirmation, and only its "Delete!" button
            // removes the record.
            Act(page, () => Row(page, "Lakshmi Builders").QuerySelector(".mud-button-filled-error").Click());
            Act(provider, () => Button(provider, "Delete!").Click());
            page.WaitForAssertion(() => Assert.Null(StandIn.Store.Get("Payments", id)));
        }

        [Fact]
        public void A_customers_payments_show_only_that_customers_payments_and_their_totals_and_add_to_that_customer()
        {
            var ravi = Add("CustomerDetails", new { CustomerName = "Ravi Traders" });
            var other = Add("CustomerDetails", new { CustomerName = "Asha Constructions" });
            // Ravi has 1000 in and 200 out, for a net of 800; Asha's 999 is there to show that
            // filtering by customer leaves it out.
            Add("Payments", new { PayINOUT = "PayIn", CustomerId = ravi, Amount = 1000m, DraftCode = "R-1", PaymentMethodDTO = new { PaymentMode = "Cash" } });
            Add("Payments", new { PayINOUT = "PayOut", CustomerId = ravi, Amount = 200m, DraftCode = "R-2", PaymentMethodDTO = new { PaymentMode = "Cash" } });
            Add("Payments", new { PayINOUT = "PayIn", CustomerId = other, Amount = 999m, DraftCode = "A-1", PaymentMethodDTO = new { PaymentMode = "Cash" } });
            var provider = RenderProviders();
            var page = Render<Pages.Payments.Index>();
            // Without an id parameter the page lists every customer's payments.
            page.WaitForAssertion(() => Assert.Contains("Asha", page.Markup));
            // Re-rendering with the id parameter narrows the list to Ravi's two rows.
            page.Render(p => p.Add(x => x.id, $"{ravi}"));
            page.WaitForAssertion(() => Assert.DoesNotContain("Asha", page.Markup));
            Assert.Equal(2, page.FindAll("tr").Count(r => r.TextContent.Contains("Ravi Traders")));
            // The card total is 1000 in minus 200 out, so ₹800.
            Assert.Contains("₹800", page.Find(".mud-card").TextContent);

            // Adding from a filtered page preselects Ravi in the autocomplete, so only direction
            // and amount are set here.
            Act(page, () => Button(page, "Add").Click());
            provider.WaitForAssertion(() => Assert.Contains("Ravi Traders", provider.FindComponent<MudAutocomplete<CustomerDetail>>().Instance.Text));
            Choose(provider, 0, "PayIn");
            Act(provider, () => provider.Find("input[placeholder='Enter amount in ₹']").Change("50"));
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Equal(3, page.FindAll("tr").Count(r => r.TextContent.Contains("Ravi Traders"))));
            Assert.Contains(StandIn.Store.List("Payments"), p => Store.Number(p, "Amount") == 50m && Store.Number(p, "CustomerId") == ravi);

            // The page's first string select; with "1" all three of Ravi's rows stay listed, with
            // "0" none of them do.
            var status = page.FindComponent<MudSelect<string>>();
            Act(page, () => status.Instance.ValueChanged.InvokeAsync("1"));
            page.WaitForAssertion(() => Assert.Equal(3, page.FindAll("tr").Count(r => r.TextContent.Contains("Ravi Traders"))));
            Assert.DoesNotContain("Asha", page.Markup);
            Act(page, () => status.Instance.ValueChanged.InvokeAsync("0"));
            page.WaitForAssertion(() => Assert.DoesNotContain(page.FindAll("tr"), r => r.TextContent.Contains("Ravi Traders")));
            // 850 is the earlier 800 plus the new 50 PayIn, and no card may show it under "0".
            Assert.DoesNotContain(page.FindAll(".mud-card"), c => c.TextContent.Contains("₹850"));
        }

        [Fact]
        public void Expenses_add_refuse_a_payment_without_date_then_pay_part_and_edit()
        {
            var fuel = new ExpenseCategory { Id = Add("ExpenseCategory", new { CategoryName = "Fuel" }), CategoryName = "Fuel" };
            var provider = RenderProviders();
            var page = Render<Pages.ExpensesPlus.Expense.Index>();
            Act(page, () => Button(page, "Add").Click());
            // In the expense dialog the autocomplete holds ExpenseCategory values.
            Pick(provider, fuel);
            Act(provider, () => Input(provider, "Expenses Amount").Change("800"));
            Act(provider, () => provider.Find("textarea").Change("Diesel for lorry"));
            Act(provider, () => Button(provider, "Submit").Click());
            provider.WaitForAssertion(() => Assert.Contains(Stored<ExpenseDetailDTO>("ExpenseTransaction"), e => e.Notes == "Diesel for lorry"));
            var expense = Stored<ExpenseDetailDTO>("ExpenseTransaction").Single(e => e.Notes == "Diesel for lorry");
            // The stored expense keeps the typed amount and the chosen category, and its DraftCode
            // is "EXP-" plus its ExpenseDetailId.
            Assert.Equal((800m, fuel.Id, $"EXP-{expense.ExpenseDetailId}"), (expense.TotalAmount, expense.CategoryId, expense.DraftCode));
            // After a successful submit the app navigates to /expenses, so the page is rendered
            // again before the next step.
            Assert.EndsWith("/expenses", Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().Uri);

            page = Render<Pages.ExpensesPlus.Expense.Index>();
            Act(page, () => Row(page, expense.DraftCode).QuerySelectorAll("button").First(b => b.TextContent.Trim() == "Pay").Click());
            // A part payment of 300 with no date must show "Required" and store no payment linked
            // to the expense.
            Act(provider, () => provider.FindComponent<MudNumericField<decimal>>().Find("input").Change("300"));
            Act(provider, () => Button(provider, "Submit").Click());
            provider.WaitForAssertion(() => Assert.Contains("Required", provider.Markup));
            Assert.DoesNotContain(StandIn.Store.List("Payments"), p => Store.Number(p, "ExpenseDetailId") == expense.ExpenseDetailId);
            // The date is typed in dd-MM-yyyy form into the picker's input.
            Act(provider, () => provider.FindComponent<MudDatePicker>().Find("input").Change(DateTime.Today.ToString("dd-MM-yyyy")));
            Act(provider, () => Button(provider, "Submit").Click());
            provider.WaitForAssertion(() => Assert.Contains(StandIn.Store.List("Payments"), p => Store.Number(p, "ExpenseDetailId") == expense.ExpenseDetailId && Store.Number(p, "Amount") == 300m));

            page = Render<Pages.ExpensesPlus.Expense.Index>();
            // The row reads category, total 800, paid 300 and balance 800 - 300 = 500, run
            // together by Cells.
            page.WaitForAssertion(() => Assert.Contains("Fuel800300500", Cells(Row(page, expense.DraftCode))));
            Act(page, () => Row(page, expense.DraftCode).QuerySelectorAll("button").First(b => b.TextContent.Trim() == "Edit").Click());
            // The edit dialog lists the payment history, which confirms it opened on the paid
            // expense.
            provider.WaitForAssertion(() => Assert.Contains("Payment History", provider.Markup));
            Act(provider, () => Input(provider, "Expenses Amount").Change("900"));
            Act(provider, () => Button(provider, "Submit").Click());
            provider.WaitForAssertion(() => Assert.Equal(900m, Stored<ExpenseDetailDTO>("ExpenseTransaction").Single(e => e.Notes == "Diesel for lorry").TotalAmount));
            var edited = Stored<ExpenseDetailDTO>("ExpenseTransaction").Single(e => e.Notes == "Diesel for lorry");
            // Editing the amount to 900 must not change the DraftCode or the ExpenseDate.
            Assert.Equal((expense.DraftCode, expense.ExpenseDate), (edited.DraftCode, edited.ExpenseDate));
        }

        [Fact]
        public void An_expense_marked_paid_on_a_customers_expenses_page_is_that_customers_and_paid_in_full()
        {
            var customer = Add("CustomerDetails", new { CustomerName = "Kumar Builders" });
            // The other customer's expense, X-9, must not show on Kumar's filtered page.
            Add("ExpenseTransaction", new { CustomerId = Add("CustomerDetails", new { CustomerName = "Other" }), TotalAmount = 70m, DraftCode = "X-9" });
            var provider = RenderProviders();
            var page = Render<Pages.ExpensesPlus.Expense.Index>(p => p.Add(x => x.id, $"{customer}"));
            Act(page, () => Button(page, "Add").Click());
            // As with payments, opening Add from a customer's page preselects that customer.
            provider.WaitForAssertion(() => Assert.Contains("Kumar Builders", provider.FindComponent<MudAutocomplete<CustomerDetail>>().Instance.Text));
            Act(provider, () => Input(provider, "Expenses Amount").Change("120"));
            // Turning the switch on makes the expense paid in full when it is submitted.
            Act(provider, () => provider.Find(".mud-switch input").Change(true));
            Act(provider, () => Button(provider, "Submit").Click());
            provider.WaitForAssertion(() => Assert.Contains(Stored<ExpenseDetailDTO>("ExpenseTransaction"), e => e.CustomerId == customer));

            page = Render<Pages.ExpensesPlus.Expense.Index>(p => p.Add(x => x.id, $"{customer}"));
            // The row shows the name, total 120, paid 120 and balance 0.
            page.WaitForAssertion(() => Assert.Contains("KumarBuilders1201200", Cells(Row(page, "Kumar Builders"))));
            Assert.DoesNotContain("X-9", page.Markup);
            // Paying in full also stores a PayOut payment of 120 for the same customer.
            Assert.Contains(StandIn.Store.List("Payments"), p => p["PayINOUT"]?.ToString() == "PayOut" && Store.Number(p, "Amount") == 120m && Store.Number(p, "CustomerId") == customer);
        }

        [Fact]
        public void Loans_refuse_a_loan_without_employee_then_add_edit_and_delete_one()
        {
            var anil = new EmpDetails { Id = Add("EmpDetails", new { EmployeeName = "Anil Kumar" }), EmployeeName = "Anil Kumar" };
            var provider = RenderProviders();
            var page = Render<Pages.Transactions.Loan.Index>();
            Act(page, () => Button(page, "Add").Click());
            // Submitting with only an amount and no employee must keep the dialog open and store
            // no loan.
            Act(provider, () => Input(provider, "LoanAmount").Change("50000"));
            Act(provider, () => provider.Find("form").Submit());
            Assert.NotEmpty(provider.FindAll(".mud-dialog"));
            Assert.DoesNotContain(Stored<Loan>("Loan"), l => l.EmpDetailId == anil.Id);

            Pick(provider, anil);
            Act(provider, () => provider.Find("form").Submit());
            // The table shows employee names in upper case, so rows are looked up by "ANIL KUMAR".
            page.WaitForAssertion(() => Assert.Contains("50000", Row(page, "ANIL KUMAR").TextContent));
            // Searching in lower case must still find the upper-cased row.
            Act(page, () => page.Find("input[placeholder='Type to search']").Input("anil"));
            page.WaitForAssertion(() => Assert.Contains("50000", Row(page, "ANIL KUMAR").TextContent));
            var loan = Stored<Loan>("Loan").Single(l => l.EmpDetailId == anil.Id);
            // A saved loan gets a LoanNo greater than zero.
            Assert.True(loan.LoanNo > 0);

            Act(page, () => Row(page, "ANIL KUMAR").QuerySelector(".mud-button-filled-success").Click());
            Act(provider, () => Input(provider, "NoOfDues").Change("12"));
            Act(provider, () => provider.Find("form").Submit());
            // Changing only NoOfDues in the edit dialog must reach the stored loan.
            page.WaitForAssertion(() => Assert.Equal(12, Stored<Loan>("Loan").Single(l => l.Id == loan.Id).NoOfDues));

            Act(page, () => Row(page, "ANIL KUMAR").QuerySelector(".mud-button-filled-error").Click());
            Act(provider, () => Button(provider, "Delete!").Click());
            page.WaitForAssertion(() => Assert.DoesNotContain(Stored<Loan>("Loan"), l => l.Id == loan.Id));
        }

        [Fact]
        public void Loan_payments_refuse_an_empty_loan_number_then_lower_the_named_loans_balance_until_deleted()
        {
            var ravi = new EmpDetails { Id = Add("EmpDetails", new { EmployeeName = "Ravi Shankar" }), EmployeeName = "Ravi Shankar" };
            // Two loans for one employee, numbered 71 and 72, so the payment must reduce only the
            // loan it names.
            Add("Loan", new { EmpDetailId = ravi.Id, LoanNo = 71, LoanAmount = 50000m });
            Add("Loan", new { EmpDetailId = ravi.Id, LoanNo = 72, LoanAmount = 8000m });
            var provider = RenderProviders();
            var page = Render<Pages.Transactions.LoanPayment.Index>();
            Act(page, () => Button(page, "Add").Click());
            Pick(provider, ravi);
            // Without a LoanNo the payment is refused and the dialog stays open.
            Act(provider, () => Input(provider, "LoanDueAmount").Change("5000"));
            Act(provider, () => provider.Find("form").Submit());
            Assert.NotEmpty(provider.FindAll(".mud-dialog"));
            Act(provider, () => Input(provider, "LoanNo").Change("71"));
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("5000", Row(page, "RAVI SHANKAR").TextContent));
            var loans = Render<Pages.Transactions.Loan.Index>();
            // The fourth cell of each loan row is read as the balance: loan 71 drops from 50000 to
            // 45000 and loan 72 stays at 8000.
            loans.WaitForAssertion(() => Assert.Equal(new[] { "45000", "8000" }, loans.FindAll("tr").Where(r => r.TextContent.Contains("RAVI SHANKAR")).Select(r => r.QuerySelectorAll("td")[3].TextContent.Trim())));

            Act(page, () => Row(page, "RAVI SHANKAR").QuerySelector(".mud-button-filled-success").Click());
            // Editing the payment to 7000 replaces the earlier 5000 rather than adding to it, so
            // the balance becomes 50000 - 7000 = 43000.
            Act(provider, () => Input(provider, "LoanDueAmount").Change("7000"));
            Act(provider, () => provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("7000", Row(page, "RAVI SHANKAR").TextContent));
            loans = Render<Pages.Transactions.Loan.Index>();
            loans.WaitForAssertion(() => Assert.Contains("43000", Row(loans, "RAVI SHANKAR").TextContent));

            Act(page, () => Row(page, "RAVI SHANKAR").QuerySelector(".mud-button-filled-error").Click());
            Act(provider, () => Button(provider, "Delete!").Click());
            // Deleting the payment restores the full 50000 balance.
            page.WaitForAssertion(() => Assert.DoesNotContain("RAVI SHANKAR", page.Markup));
            loans = Render<Pages.Transactions.Loan.Index>();
            loans.WaitForAssertion(() => Assert.Contains("50000", Row(loans, "RAVI SHANKAR").TextContent));
        }

        [Fact]
        public void Editing_a_paid_down_loan_keeps_what_its_payments_paid()
        {
            var emp = Add("EmpDetails", new { EmployeeName = "Mohan Das" });
            // A 20000 loan with one 5000 payment against LoanNo 81 shows a remaining 15000.
            var loan = Add("Loan", new { EmpDetailId = emp, LoanNo = 81, LoanAmount = 20000m, NoOfDues = 4 });
            Add("LoanPayment", new { EmpDetailId = emp, LoanNo = 81, PaymentAmount = 5000m });
            var provider = RenderProviders();
            var page = Render<Pages.Transactions.Loan.Index>();
            page.WaitForAssertion(() => Assert.Contains("15000", Row(page, "MOHAN DAS").TextContent));
            Act(page, () => Row(page, "MOHAN DAS").QuerySelector(".mud-button-filled-success").Click());
            // The edit dialog's LoanAmount field holds the remaining 15000, not the original
            // amount.
            provider.WaitForAssertion(() => Assert.Equal("15000", Input(provider, "LoanAmount").GetAttribute("value")));
            Act(provider, () => provider.Find("form").Submit());
            // Submitting unchanged keeps the stored LoanAmount at 20000, so the 5000 paid is not
            // subtracted a second time and the row still shows 15000.
            page.WaitForAssertion(() => Assert.Equal(20000m, Store.Number(StandIn.Store.Get("Loan", loan), "LoanAmount")));
            Assert.Contains("15000", Row(page, "MOHAN DAS").TextContent);
        }
    }
}
