/*
 * Drives the employee, payroll-master and leave pages through bUnit and checks what each writes to
 * StandIn.Store. Most tests follow the same round: submit a dialog with a required value missing
 * and expect its message, then add a record and find its row in the list. They then open the row's
 * edit dialog through the filled success button and change a field, and finally delete through the
 * filled error button and its confirmation. Fields that would be chosen from a picker are set
 * straight on the dialog's model, taken from the component found in Provider. The last test
 * renders nothing: it reads three list endpoints and checks that stored ids are joined to the
 * records they name.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using AngleSharp.Dom;
using Bunit;
using MudBlazor;
using NORDADEX.Shared.DTO;
using NORDADEX.Server;
using NORDADEX.Shared.Models;
using Xunit;
using Leave = NORDADEX.Client.Pages.LeaveManagement;
using Masters = NORDADEX.Client.Pages.Masters;

namespace NORDADEX.Tests
{
    public class EmployeeAndLeaveTests : PageTest
    {
        public EmployeeAndLeaveTests(StandIn standIn) : base(standIn) { }

        /// <summary>
        /// Set at the start of each test; xUnit creates a new instance for every test, so a
        /// provider never carries over from one test to the next.
        /// </summary>
        private IRenderedComponent<MudDialogProvider> Provider;

        // The name masters: an empty name is refused, then a record is added, renamed and deleted through the list.
        [Theory]
        [InlineData(typeof(Masters.DeductionMaster.Index), "DeductionMaster", "Name", "ESI Deduction")]
        [InlineData(typeof(Masters.DepartmentMaster.Index), "DepartmentMaster", "Name", "Fabrication")]
        [InlineData(typeof(Masters.LevelMaster.Index), "LevelMaster", "Name", "Grade A")]
        [InlineData(typeof(Masters.LicenseMaster.Index), "LicenseMaster", "EncryptA", "LIC-2027-AB")]
        [InlineData(typeof(Masters.AllowanceMaster.Index), "AllowanceMaster", "Name", "Travel Allowance")]
        [InlineData(typeof(Masters.DesignationMaster.Index), "DesignationMaster", "Name", "Site Supervisor")]
        public void Name_master_refuses_an_empty_name_then_adds_renames_and_deletes(Type pageType, string table, string label, string name)
        {
            // The label serves as the input's label, in the required message and as the stored
            // field name read by r[label]; for the license master all three are EncryptA.
            Provider = RenderProviders();
            // Render(Type) wraps the page in a DynamicComponent so one theory can drive every page
            // type.
            var page = Render(pageType);
            Act(page, () => Button(page, "Add").Click());
            // The field is cleared explicitly so the first submit carries an empty value whatever
            // the dialog starts with.
            Act(Provider, () => Input(Provider, label).Change(""));
            Act(Provider, () => Provider.Find("form").Submit());
            Provider.WaitForAssertion(() => Assert.Contains($"The {label} field is required", Provider.Markup));
            Act(Provider, () => Input(Provider, label).Change(name));
            Act(Provider, () => Provider.Find("form").Submit());
            // The row is found and checked ignoring case, so the test holds however the list cases
            // the name.
            page.WaitForAssertion(() => Assert.Contains(name, Row(page, name, true).TextContent, StringComparison.OrdinalIgnoreCase));

            // The filled success button opens the row's edit dialog with the record loaded.
            Act(page, () => Row(page, name, true).QuerySelector(".mud-button-filled-success").Click());
            Act(Provider, () => Input(Provider, label).Change(name + " 2"));
            Act(Provider, () => Provider.Find("form").Submit());
            // The rename must reach the stored record; name plus " 2" stays distinct from the
            // original name for the lookups that follow.
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List(table), r => r[label]?.ToString() == name + " 2"));

            // The filled error button asks to delete, and the provider's "Delete!" confirms it.
            Act(page, () => Row(page, name + " 2", true).QuerySelector(".mud-button-filled-error").Click());
            Act(Provider, () => Button(Provider, "Delete!").Click());
            // After deletion no stored record may carry the renamed value.
            page.WaitForAssertion(() => Assert.DoesNotContain(StandIn.Store.List(table), r => r[label]?.ToString() == name + " 2"));
        }

        [Fact]
        public void Level_switched_off_in_the_list_is_stored_inactive()
        {
            // Seeded active, so switching the checkbox off is a real change.
            var level = Add("LevelMaster", new { Name = "Grade Z", IsActive = true });
            RenderProviders();
            var page = Render<Masters.LevelMaster.Index>();
            // Row throws through First until a matching row exists, so WaitForAssertion keeps
            // retrying until the list has loaded.
            page.WaitForAssertion(() => Row(page, "Grade Z", true));
            // Changing the row's checkbox to false must be saved at once, with no dialog or save
            // button involved.
            Act(page, () => Row(page, "Grade Z", true).QuerySelector("input[type=checkbox]").Change(false));
            page.WaitForAssertion(() => Assert.False(StandIn.Store.List<LevelMaster>("LevelMaster").Single(l => l.Id == level).IsActive));
        }

        [Fact]
        public void Employee_needs_a_ticket_number_is_listed_with_its_stored_masters_and_is_edited_and_deleted()
        {
            // The masters are seeded so the employee can point at them by id and the list can show
            // their names.
            var category = Add("CategoryMaster", new { Name = "Skilled" });
            var department = Add("DepartmentMaster", new { Name = "Erection" });
            var designation = Add("DesignationMaster", new { Name = "Welder" });
            var batch = Add("BatchMaster", new { BatchCode = "B-27" });
            Provider = RenderProviders();
            var page = Render<Masters.EmployeeDetail.Index>();
            Act(page, () => Button(page, "Add").Click());
            // The dialog component is kept so its model can be filled directly after the first
            // refusal.
            var dialog = Provider.WaitForComponent<Masters.EmployeeDetail.AddOrUpdate>();
            Act(Provider, () => Input(Provider, "EmployeeName").Change("Ravi Kumar"));
            Act(Provider, () => Provider.Find("form").Submit());
            // A submit with only a name must be refused for the missing ticket number.
            Provider.WaitForAssertion(() => Assert.Contains("The TicketNo field is required", Provider.Markup));

            // The four select fields are set on the model directly, so their pickers are never
            // driven.
            var dto = dialog.Instance.empDetailsDto;
            (dto.CategoryId, dto.DepartmentId, dto.DesignationId, dto.BatchId) = (category, department, designation, batch);
            Act(Provider, () => Input(Provider, "TicketNo").Change("T-101"));
            // The joining date is typed as day/month/year with slashes, and the list is expected
            // to show it with dashes.
            Act(Provider, () => Input(Provider, "DOJ").Change("01/04/2026"));
            Act(Provider, () => Provider.Find("form").Submit());
            // The first six cells are the name, then the category, department, designation and
            // batch resolved from their ids, then the formatted date.
            page.WaitForAssertion(() => Assert.Equal(new[] { "Ravi Kumar", "Skilled", "Erection", "Welder", "B-27", "01-04-2026" },
                Row(page, "Ravi Kumar").QuerySelectorAll("td").Take(6).Select(td => td.TextContent.Trim())));

            Act(page, () => Row(page, "Ravi Kumar").QuerySelector(".mud-button-filled-success").Click());
            // The edit dialog must show the stored department in its select; the text carries a
            // trailing space as rendered.
            Provider.WaitForAssertion(() => Assert.Equal("Erection ", Input(Provider, "Select Department(s)").GetAttribute("value")));
            Act(Provider, () => Input(Provider, "MobileNo").Change("9840011111"));
            Act(Provider, () => Provider.Find("form").Submit());
            // Changing the mobile number must keep the department id chosen earlier.
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List<EmpDetails>("EmpDetails"), e => e.MobileNo == "9840011111" && e.DepartmentId == department));

            Act(page, () => Row(page, "Ravi Kumar").QuerySelector(".mud-button-filled-error").Click());
            // Employee deletion is confirmed with "Yes,Delete!" rather than "Delete!".
            Act(Provider, () => Button(Provider, "Yes,Delete!").Click());
            page.WaitForAssertion(() => Assert.DoesNotContain(StandIn.Store.List<EmpDetails>("EmpDetails"), e => e.TicketNo == "T-101"));
        }

        // Employee advances and advance payments: an empty entry number is refused, then an advance for a stored employee is added, changed and deleted.
        [Theory]
        [InlineData(typeof(Masters.EmployeeAdvance.Index), "EmployeeAdvance", "Suresh Babu")]
        [InlineData(typeof(Masters.AdvancePayment.Index), "AdvancePayment", "Mani Selvam")]
        public void Advance_for_a_stored_employee_is_added_changed_and_deleted(Type pageType, string table, string employee)
        {
            // The ticket number and level name include the table name, so the two theory cases
            // seed different values.
            var employeeId = Add("EmpDetails", new { EmployeeName = employee, TicketNo = "T-" + table });
            var level = Add("LevelMaster", new { Name = "Level " + table });
            Provider = RenderProviders();
            var page = Render(pageType);
            Act(page, () => Button(page, "Add").Click());
            Provider.WaitForAssertion(() => Provider.Find("form"));
            // Only the amount is filled, so the first submit must be refused for the missing entry
            // number.
            Act(Provider, () => Input(Provider, "Amount").Change("5000"));
            Act(Provider, () => Provider.Find("form").Submit());
            Provider.WaitForAssertion(() => Assert.Contains("The EntryNo field is required", Provider.Markup));

            // The two dialogs keep their models under different names and types; dynamic lets one
            // path set EmpDetailId and LevelId on either.
            dynamic dto = table == "EmployeeAdvance" ? Provider.FindComponent<Masters.EmployeeAdvance.AddOrUpdate>().Instance.employeeAdvanceDto
                : Provider.FindComponent<Masters.AdvancePayment.AddOrUpdate>().Instance.advancePaymentDto;
            dto.EmpDetailId = employeeId;
            dto.LevelId = level;
            Act(Provider, () => Input(Provider, "EntryNo").Change("ADV-1"));
            Act(Provider, () => Provider.Find("form").Submit());
            // The list shows the employee and level names in upper case, so rows are found by the
            // upper-cased name with the default ordinal match.
            page.WaitForAssertion(() => Assert.Contains("5000", Row(page, employee.ToUpper()).TextContent));
            Assert.Contains("LEVEL " + table.ToUpper(), Row(page, employee.ToUpper()).TextContent);

            Act(page, () => Row(page, employee.ToUpper()).QuerySelector(".mud-button-filled-success").Click());
            // The edit dialog must show the stored employee's name in its select.
            Provider.WaitForAssertion(() => Assert.Equal(employee, Input(Provider, "Select Employee(ies)").GetAttribute("value")));
            Act(Provider, () => Input(Provider, "Amount").Change("4500"));
            Act(Provider, () => Provider.Find("form").Submit());
            // Store.Number reads the stored fields as decimals, so the long id and 4500 compare as
            // numbers; a record with either field missing reads 0 and never matches.
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List(table), r => Store.Number(r, "EmpDetailId") == employeeId && Store.Number(r, "Amount") == 4500));

            Act(page, () => Row(page, employee.ToUpper()).QuerySelector(".mud-button-filled-error").Click());
            Act(Provider, () => Button(Provider, "Delete!").Click());
            // Deletion is checked by the employee id, which removes the need to know the record's
            // own id.
            page.WaitForAssertion(() => Assert.DoesNotContain(StandIn.Store.List(table), r => Store.Number(r, "EmpDetailId") == employeeId));
        }

        [Fact]
        public void Holiday_needs_a_name_then_is_added_on_the_typed_date_moved_and_deleted()
        {
            Provider = RenderProviders();
            var page = Render<Leave.HolidayMaster.Index>();
            Act(page, () => Button(page, "Add").Click());
            // The date is typed and the name left out; the input labelled Name is bound to the
            // Holiday field, hence the message's wording.
            Act(Provider, () => Input(Provider, "Date").Change("26/01/2027"));
            Act(Provider, () => Provider.Find("form").Submit());
            Provider.WaitForAssertion(() => Assert.Contains("The Holiday field is required", Provider.Markup));
            Act(Provider, () => Input(Provider, "Name").Change("Republic Day"));
            Act(Provider, () => Provider.Find("form").Submit());
            // The name is listed in upper case, and the date typed as day/month/year appears with
            // dashes.
            page.WaitForAssertion(() => Assert.Contains("26-01-2027", Row(page, "REPUBLIC DAY").TextContent));

            Act(page, () => Row(page, "REPUBLIC DAY").QuerySelector(".mud-button-filled-success").Click());
            // The same typed format, one day later, moves the holiday.
            Act(Provider, () => Input(Provider, "Date").Change("27/01/2027"));
            Act(Provider, () => Provider.Find("form").Submit());
            // After the move the stored record must keep its name and hold the new date.
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List<HolidayMaster>("HolidayMaster"), h => h.Holiday == "Republic Day" && h.Date == new DateTime(2027, 1, 27)));

            Act(page, () => Row(page, "REPUBLIC DAY").QuerySelector(".mud-button-filled-error").Click());
            Act(Provider, () => Button(Provider, "Delete!").Click());
            page.WaitForAssertion(() => Assert.DoesNotContain(StandIn.Store.List<HolidayMaster>("HolidayMaster"), h => h.Holiday == "Republic Day"));
        }

        [Fact]
        public void Leave_type_needs_a_name_a_name_stored_twice_is_refused_and_it_is_renamed_and_deleted()
        {
            Provider = RenderProviders();
            var page = Render<Leave.LeaveTypes.Index>();
            Act(page, () => Button(page, "Add").Click());
            Act(Provider, () => Provider.Find("form").Submit());
            Provider.WaitForAssertion(() => Assert.Contains("The LeaveType field is required", Provider.Markup));
            Act(Provider, () => Input(Provider, "LeaveType").Change("Casual Leave"));
            Act(Provider, () => Provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("CASUAL LEAVE", page.Markup));

            Act(page, () => Button(page, "Add").Click());
            // The same name in lower case must be refused with a snackbar, so the duplicate check
            // ignores case and the store keeps exactly one such type.
            Act(Provider, () => Input(Provider, "LeaveType").Change("casual leave"));
            Act(Provider, () => Provider.Find("form").Submit());
            Snackbars.WaitForAssertion(() => Assert.Contains("Already Exist", Snackbars.Markup));
            Assert.Single(StandIn.Store.List<LeaveTypes>("LeaveTypes"), t => t.LeaveType.ToLower() == "casual leave");

            Act(page, () => Row(page, "CASUAL LEAVE").QuerySelector(".mud-button-filled-success").Click());
            // Renaming through the edit dialog replaces the listed name.
            Act(Provider, () => Input(Provider, "LeaveType").Change("Earned Leave"));
            Act(Provider, () => Provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("EARNED LEAVE", page.Markup));
            Act(page, () => Row(page, "EARNED LEAVE").QuerySelector(".mud-button-filled-error").Click());
            Act(Provider, () => Button(Provider, "Delete!").Click());
            page.WaitForAssertion(() => Assert.DoesNotContain(StandIn.Store.List<LeaveTypes>("LeaveTypes"), t => t.LeaveType == "Earned Leave"));
        }

        [Fact]
        public void Leave_setting_needs_a_leave_type_and_its_level_is_picked_from_the_stored_levels()
        {
            // A leave type, category and level are seeded for the model to point at.
            var leaveType = Add("LeaveTypes", new { LeaveType = "Sick Leave" });
            var category = Add("CategoryMaster", new { Name = "Semi Skilled" });
            var level = Add("LevelMaster", new { Name = "Senior" });
            Provider = RenderProviders();
            var page = Render<Leave.LeaveSettings.Index>();
            Act(page, () => Button(page, "Add").Click());
            var dialog = Provider.WaitForComponent<Leave.LeaveSettings.AddOrUpdate>();
            // The number of leaves is filled but no leave type is chosen, which the dialog
            // refuses.
            Act(Provider, () => Input(Provider, "NoOfLeaves").Change("12"));
            Act(Provider, () => Provider.Find("form").Submit());
            Provider.WaitForAssertion(() => Assert.Contains("Select a leave type", Provider.Markup));

            // The ids and SelectedLeaveDetail are set on the model directly; SelectedLeaveDetail
            // carries the same id and name as the seeded type.
            var dto = dialog.Instance.leaveSettingsDto;
            (dto.LeaveTypeId, dto.SelectedLeaveDetail, dto.CategoryId, dto.LevelId) = (leaveType, new LeaveTypes { Id = leaveType, LeaveType = "Sick Leave" }, category, level);
            Act(Provider, () => Input(Provider, "StartDate").Change("01/01/2027"));
            Act(Provider, () => Provider.Find("form").Submit());
            // The start date appears in the list with dashes, and that text is what the row
            // lookups below match.
            page.WaitForAssertion(() => Assert.Contains("01-01-2027", page.Markup));

            Act(page, () => Row(page, "01-01-2027").QuerySelector(".mud-button-filled-success").Click());
            // The edit dialog must show the stored level's name in its select.
            Provider.WaitForAssertion(() => Assert.Equal("Senior", Input(Provider, "Select Level(s)").GetAttribute("value")));
            Act(Provider, () => Input(Provider, "Month").Change("6"));
            Act(Provider, () => Provider.Find("form").Submit());
            // Only the month is changed, so the stored setting must still hold 12 leaves and the
            // same level.
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List<LeaveSettings>("LeaveSettings"), s => s.Month == 6 && s.NoOfLeaves == 12 && s.LevelId == level));

            Act(page, () => Row(page, "01-01-2027").QuerySelector(".mud-button-filled-error").Click());
            Act(Provider, () => Button(Provider, "Delete!").Click());
            page.WaitForAssertion(() => Assert.DoesNotContain(StandIn.Store.List<LeaveSettings>("LeaveSettings"), s => s.LevelId == level));
        }

        [Fact]
        public void Leave_request_needs_a_duration_names_a_stored_employee_and_its_status_change_is_saved()
        {
            var employee = Add("EmpDetails", new { EmployeeName = "Karthik Raja", TicketNo = "T-300" });
            var leaveType = Add("LeaveTypes", new { LeaveType = "Comp Off" });
            Provider = RenderProviders();
            var page = Render<Leave.LeaveRequest.Index>();
            Act(page, () => Button(page, "Add").Click());
            var dialog = Provider.WaitForComponent<Leave.LeaveRequest.AddOrUpdate>();
            (dialog.Instance.leaveRequestDto.EmpDetailId, dialog.Instance.leaveRequestDto.LeaveTypeId) = (employee, leaveType);
            Act(Provider, () => Input(Provider, "Remarks").Change("Family function"));
            Act(Provider, () => Provider.Find("form").Submit());
            // The duration must fall between 0.5 and 365, and an unset duration falls outside that
            // range.
            Provider.WaitForAssertion(() => Assert.Contains("The field Duration must be between 0.5 and 365", Provider.Markup));
            Act(Provider, () => Input(Provider, "Duration").Change("2"));
            Act(Provider, () => Provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("KARTHIK RAJA", page.Markup));

            Act(page, () => Row(page, "KARTHIK RAJA").QuerySelector(".mud-button-filled-success").Click());
            // The edit dialog shows the stored leave type with a trailing space in its select.
            Provider.WaitForAssertion(() => Assert.Equal("Comp Off ", Input(Provider, "Select LeaveTypes(s)").GetAttribute("value")));
            // The status is typed as the number 2, and the saved request must still hold the
            // remarks entered at creation.
            Act(Provider, () => Input(Provider, "LeaveStatusId").Change("2"));
            Act(Provider, () => Provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List<LeaveRequest>("LeaveRequest"), r => r.EmpDetailId == employee && r.LeaveStatusId == 2 && r.Remarks == "Family function"));

            Act(page, () => Row(page, "KARTHIK RAJA").QuerySelector(".mud-button-filled-error").Click());
            Act(Provider, () => Button(Provider, "Delete!").Click());
            page.WaitForAssertion(() => Assert.DoesNotContain(StandIn.Store.List<LeaveRequest>("LeaveRequest"), r => r.EmpDetailId == employee));
        }

        [Fact]
        public void Shift_for_a_stored_batch_and_level_is_added_with_its_times_changed_and_deleted()
        {
            var batch = Add("BatchMaster", new { BatchCode = "B-NIGHT" });
            Provider = RenderProviders();
            var page = Render<Masters.Shift_Master.Index>();
            Act(page, () => Button(page, "Add").Click());
            var dialog = Provider.WaitForComponent<Masters.Shift_Master.AddOrUpdate>();
            // The batch is set on the model directly instead of through its picker.
            dialog.Instance.shiftMasterDto.BatchId = batch;
            Act(Provider, () => Input(Provider, "ShiftCode").Change("3"));
            // "10:00 PM" is typed in 12-hour form; the list must show it as 22:00:00, and that
            // text identifies the row from here on.
            Act(Provider, () => Input(Provider, "InTime").Change("10:00 PM"));
            Act(Provider, () => Provider.Find("form").Submit());
            page.WaitForAssertion(() => Assert.Contains("22:00:00", Row(page, "22:00:00").TextContent));

            Act(page, () => Row(page, "22:00:00").QuerySelector(".mud-button-filled-success").Click());
            // The edit dialog must show the seeded batch code in its select.
            Provider.WaitForAssertion(() => Assert.Equal("B-NIGHT", Input(Provider, "Select Batch(s)").GetAttribute("value")));
            Act(Provider, () => Input(Provider, "ShiftCode").Change("4"));
            Act(Provider, () => Provider.Find("form").Submit());
            // The saved shift must hold the new code with the batch and the 22-hour TimeSpan
            // unchanged.
            page.WaitForAssertion(() => Assert.Contains(StandIn.Store.List<ShiftMasterDto>("ShiftMaster"), s => s.ShiftCode == 4 && s.BatchId == batch && s.InTime == new TimeSpan(22, 0, 0)));

            Act(page, () => Row(page, "22:00:00").QuerySelector(".mud-button-filled-error").Click());
            Act(Provider, () => Button(Provider, "Delete!").Click());
            page.WaitForAssertion(() => Assert.DoesNotContain(StandIn.Store.List<ShiftMasterDto>("ShiftMaster"), s => s.BatchId == batch));
        }

        [Fact]
        public void Holiday_of_a_stored_name_is_refused_on_the_same_date_but_stored_on_another()
        {
            // A stored holiday of the same name on the first of the two dates the loop tries.
            Add("HolidayMaster", new { Holiday = "Pongal", Date = new DateTime(2027, 1, 14), IsActive = true });
            Provider = RenderProviders();
            var page = Render<Leave.HolidayMaster.Index>();
            // Each pass adds "pongal" in lower case, first on the stored date and then on the next
            // day.
            foreach (var date in new[] { "14/01/2027", "15/01/2027" })
            {
                Act(page, () => Button(page, "Add").Click());
                Act(Provider, () => Input(Provider, "Date").Change(date));
                Act(Provider, () => Input(Provider, "Name").Change("pongal"));
                Act(Provider, () => Provider.Find("form").Submit());
                // The form closes whether the save is taken or refused, so each pass waits for it
                // to leave the provider before the next Add.
                Provider.WaitForAssertion(() => Assert.Empty(Provider.FindAll("form")));
            }
            // The refusal message has two spaces between "Holiday" and "Already".
            Snackbars.WaitForAssertion(() => Assert.Contains("Holiday  Already Exist", Snackbars.Markup));
            // Matched ignoring case, exactly two dates must be stored, the seeded one and the next
            // day; the same-date duplicate must not appear.
            page.WaitForAssertion(() => Assert.Equal(new[] { new DateTime(2027, 1, 14), new DateTime(2027, 1, 15) },
                StandIn.Store.List<HolidayMaster>("HolidayMaster").Where(h => h.Holiday.ToLower() == "pongal").Select(h => h.Date).OrderBy(d => d)));
        }

        [Fact]
        public async Task Employee_advance_and_leave_lists_join_the_stored_records_their_ids_name()
        {
            var department = Add("DepartmentMaster", new { Name = "Stores" });
            // CategoryId 9999 names no stored category, so the joined CategoryMaster must come
            // back null while the department is filled in.
            var employee = Add("EmpDetails", new { EmployeeName = "Joined Emp", DepartmentId = department, CategoryId = 9999 });
            Add("AdvancePayment", new { EmpDetailId = employee, Amount = 700m });
            Add("LeaveRequest", new { EmpDetailId = employee, Duration = 1m });

            // The three list endpoints are read directly, and each reply must carry the record an
            // id points at.
            var employees = await Get<List<EmpDetails>>("api/EmpDetails/GetListAsync");
            var payments = await Get<List<AdvancePayment>>("api/AdvancePayment/GetListAsync");
            var requests = await Get<List<LeaveRequest>>("api/LeaveRequest/GetListAsync");

            var joined = employees.Single(e => e.Id == employee);
            // The department name comes from the seeded department, and the category stays null.
            Assert.Equal(("Stores", null), (joined.DepartmentMaster?.Name, joined.CategoryMaster));
            // Both the advance payment and the leave request must carry the employee's record,
            // under the property names their models use.
            Assert.Equal("Joined Emp", payments.Single(p => p.EmpDetailId == employee).EmployeeDetails.EmployeeName);
            Assert.Equal("Joined Emp", requests.Single(r => r.EmpDetailId == employee).EmpDetails.EmployeeName);
        }

        /// <summary>
        /// Calls the server through Client() and reads the JSON reply as T.
        /// </summary>
        private async Task<T> Get<T>(string url) => await Client().GetFromJsonAsync<T>(url);

        /// <summary>
        /// Lets a theory render a page whose type is only known at run time.
        /// </summary>
        private IRenderedComponent<Microsoft.AspNetCore.Components.DynamicComponent> Render(Type pageType) =>
            Render<Microsoft.AspNetCore.Components.DynamicComponent>(p => p.Add(x => x.Type, pageType));

        /// <summary>
        /// Returns the first body row whose text contains the given text; anyCase switches to an
        /// ordinal match that ignores case. First throws when nothing matches, which makes
        /// WaitForAssertion callers retry until the row appears.
        /// </summary>
        private static IElement Row<T>(IRenderedComponent<T> cut, string text, bool anyCase = false) where T : Microsoft.AspNetCore.Components.IComponent =>
            cut.FindAll("tbody tr").First(r => r.TextContent.Contains(text, anyCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
    }
}
