/*
 * Shows an authorized page that lists employee detail records in a grid, with a name search, an
 * Add button, edit and delete buttons on each row, and a switch for each row's active status. On
 * initialization it fetches settings and then the record list into Elements, which drives both the
 * grid and the panel title's count. Create, update and delete each open a dialog or message box
 * first. They then send the data to the API through the injected HTTP helper, reload the list and
 * show a snackbar. The render tree is built by hand in C# as nested RenderFragments. Search text
 * typed into the panel input is stored in _searchString and read by _quickFilter when the grid
 * renders again.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Masters.EmployeeDetail
{
    using Shared = NORDADEX.Shared;
    /// <summary>
    /// Route makes this component reachable at that path, and Authorize limits it to users who pass
    /// the app's authorization check.
    /// </summary>
    [Authorize]
    [Route("/Masters/EmpDetails/index")]
    public class Index : ComponentBase
    {
        /// <summary>
        /// Set on every keystroke by the search input's ValueChanged handler; null or whitespace
        /// lets every row through _quickFilter.
        /// </summary>
        private string _searchString;
        /// <summary>
        /// Read only by _sortBy, where it picks name length instead of mobile number as the key;
        /// false by default.
        /// </summary>
        private bool _sortNameByLength;
        /// <summary>
        /// Used by SendMessage, IsConnected and Dispose.
        /// </summary>
        private HubConnection hubConnection;

        #region protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)

        /// <summary>
        /// Fragments are defined innermost first so each outer one can capture the next: page holds
        /// grid, grid holds item, item holds the panel. Only BlazePage is written to the real
        /// builder; each nested lambda runs when its parent component renders ChildContent.
        /// Sequence numbers restart at 0 in every lambda because each fragment is its own region.
        /// They must stay fixed per source position for Blazor's diff to match frames.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RenderFragment itemContent = item =>
            {
                item.OpenComponent<BlazePanel>(0);
                // Counts all loaded records, not just the filtered ones: 12 records give
                // "EmployeeDetails (12)", and null Elements gives "(0)".
                item.AddAttribute(1, "Title", $"EmployeeDetails ({Elements?.Count() ?? 0})");
                item.AddAttribute(2, "PanelActionsSpacing", 4);
                // The method group matches the RenderFragment signature, so the cast turns it into
                // a fragment without a lambda.
                item.AddAttribute(3, "PanelActionsTemplate", (RenderFragment)RenderPanelActions);
                item.AddAttribute(4, "ChildContent", (RenderFragment)RenderPanelContent);
                item.CloseComponent();
            };

            RenderFragment gridContent = grid =>
            {
                grid.OpenComponent<MudItem>(0);
                // Twelve columns at the small breakpoint and up makes the panel full width.
                grid.AddAttribute(1, "sm", 12);
                grid.AddAttribute(2, "ChildContent", itemContent);
                grid.CloseComponent();
            };

            RenderFragment pageContent = page =>
            {
                page.OpenComponent<MudGrid>(0);
                page.AddAttribute(1, "ChildContent", gridContent);
                page.CloseComponent();
            };

            builder.OpenComponent<BlazePage>(0);
            builder.AddAttribute(1, "Title", "EmployeeDetails");
            // Builds a new array on each render from the breadcrumb list.
            builder.AddAttribute(2, "Breadcrumbs", _breadcrumbItems.ToArray());
            builder.AddAttribute(3, "ChildContent", pageContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Writes the search input and the Add button into the panel's action area. Sequence
        /// numbers continue from 8 because both share one builder.
        /// </summary>
        private void RenderPanelActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudInput<string>>(0);
            // Immediate pushes the value on each keystroke instead of on blur, so the grid filters
            // while typing.
            builder.AddAttribute(1, "Immediate", true);
            builder.AddAttribute(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "Placeholder", "Type to search");
            builder.AddAttribute(4, "Margin", Margin.Dense);
            builder.AddAttribute(5, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
            builder.AddAttribute(6, "Value", _searchString);
            // Creating the callback with this as receiver makes the component re-render after the
            // handler runs, which reapplies _quickFilter with the new text.
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _searchString = value; }));
            builder.CloseComponent();

            builder.OpenComponent<BlazeButton>(8);
            builder.AddAttribute(9, "Color", Color.Info);
            builder.AddAttribute(10, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>");
            // The Func<Task> wrapper lets the callback await CreateAsync and re-render after the
            // dialog flow finishes.
            builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create(this, new Func<Task>(CreateAsync)));
            builder.AddAttribute(12, "Text", "Add");
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a spinner while Elements is null; otherwise renders the data grid with its
        /// columns and pager.
        /// </summary>
        private void RenderPanelContent(RenderTreeBuilder builder)
        {
            // Elements starts as an empty list, so this branch shows only after LoadData assigns
            // null.
            if (Elements == null)
            {
                RenderFragment loadingText = text => text.AddContent(0, "Loading Data");

                RenderFragment loadingContent = stack =>
                {
                    stack.AddMarkupContent(0, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                    stack.OpenComponent<MudText>(1);
                    stack.AddAttribute(2, "Class", "my-auto");
                    stack.AddAttribute(3, "ChildContent", loadingText);
                    stack.CloseComponent();
                };

                builder.OpenComponent<MudStack>(0);
                builder.AddAttribute(1, "Class", "flex mx-auto opacity-60");
                builder.AddAttribute(2, "Row", true);
                builder.AddAttribute(3, "ChildContent", loadingContent);
                builder.CloseComponent();
                // Returning here keeps the grid from being built with null Items.
                return;
            }

            // Column order here is the on-screen order; the status switch and action buttons come
            // after the six text columns.
            RenderFragment columns = column =>
            {
                RenderTextColumn(column, "EmployeeName", x => x.EmployeeName);
                RenderTextColumn(column, "Category", x => x.CategoryMaster?.Name);
                RenderTextColumn(column, "Department", x => x.DepartmentMaster?.Name);
                RenderTextColumn(column, "Designation", x => x.DesignationMaster?.Name);
                RenderTextColumn(column, "BatchCode", x => x.BatchMaster?.BatchCode);
                // Formats the joining date as two-digit day, two-digit month and four-digit year,
                // separated by dashes.
                RenderTextColumn(column, "DOJ", x => x.DOJ.ToString("dd-MM-yyyy"));
                RenderStatusColumn(column);
                RenderActionsColumn(column);
            };

            RenderFragment pagerContent = pager =>
            {
                pager.OpenComponent<MudDataGridPager<Shared.Models.EmpDetails>>(0);
                pager.CloseComponent();
            };

            // Sequence numbers start at 10 so the grid's frames never share numbers with the
            // loading branch's frames.
            builder.OpenComponent<MudDataGrid<Shared.Models.EmpDetails>>(10);
            builder.AddAttribute(11, "Elevation", 0);
            builder.AddAttribute(12, "Items", Elements);
            builder.AddAttribute(13, "Filterable", false);
            // _quickFilter builds a new delegate on each read, so the grid gets one that reads the
            // current _searchString.
            builder.AddAttribute(14, "QuickFilter", _quickFilter);
            builder.AddAttribute(15, "SortMode", SortMode.Multiple);
            builder.AddAttribute(16, "Groupable", false);
            builder.AddAttribute(17, "Hover", true);
            builder.AddAttribute(18, "Columns", columns);
            builder.AddAttribute(19, "PagerContent", pagerContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds a non-sortable, non-filterable column whose cell shows the selector's string in
        /// bold 14px text. When a related record is absent, the ?. selectors yield null and the
        /// cell shows no text.
        /// </summary>
        private void RenderTextColumn(RenderTreeBuilder builder, string title, Func<Shared.Models.EmpDetails, string> text)
        {
            RenderFragment<CellContext<Shared.Models.EmpDetails>> cellTemplate = context => cell =>
            {
                cell.OpenElement(0, "p");
                cell.AddAttribute(1, "style", "font-weight:600;font-size:14px;");
                // The selector runs per row at cell render time, so later changes to an item
                // appear on the next render.
                cell.AddContent(2, text(context.Item));
                cell.CloseElement();
                cell.OpenComponent<MudSpacer>(3);
                cell.CloseComponent();
            };

            builder.OpenComponent<TemplateColumn<Shared.Models.EmpDetails>>(0);
            builder.AddAttribute(1, "Title", title);
            builder.AddAttribute(2, "Sortable", false);
            builder.AddAttribute(3, "Filterable", false);
            builder.AddAttribute(4, "CellTemplate", cellTemplate);
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds a column with a switch showing each row's IsActive. Toggling it calls
        /// UpdateStatusAsync with that row and the new value.
        /// </summary>
        private void RenderStatusColumn(RenderTreeBuilder builder)
        {
            RenderFragment<CellContext<Shared.Models.EmpDetails>> cellTemplate = context => cell =>
            {
                cell.OpenComponent<MudSwitch<bool>>(0);
                cell.AddAttribute(1, "Color", Color.Success);
                cell.AddAttribute(2, "UncheckedColor", Color.Error);
                cell.AddAttribute(3, "Value", context.Item.IsActive);
                // The lambda returns the Task from UpdateStatusAsync, so the callback awaits the
                // PUT before re-rendering.
                cell.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => UpdateStatusAsync(context.Item, value)));
                cell.CloseComponent();
            };

            builder.OpenComponent<TemplateColumn<Shared.Models.EmpDetails>>(0);
            builder.AddAttribute(1, "Title", "Status");
            builder.AddAttribute(2, "Sortable", false);
            builder.AddAttribute(3, "Filterable", false);
            builder.AddAttribute(4, "CellTemplate", cellTemplate);
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds a column with a centered "Actions" header and, per row, an edit button wired to
        /// UpdateAsync and a delete button wired to DeleteAsync.
        /// </summary>
        private void RenderActionsColumn(RenderTreeBuilder builder)
        {
            RenderFragment headerText = header => header.AddMarkupContent(0, "Actions");

            RenderFragment<HeaderContext<Shared.Models.EmpDetails>> headerTemplate = context => header =>
            {
                header.OpenComponent<MudStack>(0);
                header.AddAttribute(1, "Class", "mx-auto");
                header.AddAttribute(2, "ChildContent", headerText);
                header.CloseComponent();
            };

            RenderFragment<CellContext<Shared.Models.EmpDetails>> cellTemplate = context => cell =>
            {
                RenderFragment buttons = row =>
                {
                    row.OpenComponent<MudIconButton>(0);
                    // Each cell's lambda captures its own context.Item, so a click acts on the row
                    // it was rendered in.
                    row.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                    row.AddAttribute(2, "Size", Size.Small);
                    row.AddAttribute(3, "Color", Color.Success);
                    row.AddAttribute(4, "Variant", Variant.Filled);
                    row.AddAttribute(5, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                    row.AddAttribute(6, "DropShadow", false);
                    row.AddAttribute(7, "Class", "my-auto");
                    row.CloseComponent();

                    row.OpenComponent<MudIconButton>(8);
                    row.AddAttribute(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                    row.AddAttribute(10, "Size", Size.Small);
                    row.AddAttribute(11, "Color", Color.Error);
                    row.AddAttribute(12, "Variant", Variant.Filled);
                    row.AddAttribute(13, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                    row.AddAttribute(14, "DropShadow", false);
                    row.AddAttribute(15, "Class", "my-auto");
                    row.CloseComponent();
                };

                RenderFragment innerStack = stack =>
                {
                    stack.OpenComponent<MudStack>(0);
                    stack.AddAttribute(1, "Class", "mx-auto");
                    stack.AddAttribute(2, "Row", true);
                    stack.AddAttribute(3, "ChildContent", buttons);
                    stack.CloseComponent();
                };

                cell.OpenComponent<MudStack>(0);
                cell.AddAttribute(1, "ChildContent", innerStack);
                cell.CloseComponent();
            };

            builder.OpenComponent<TemplateColumn<Shared.Models.EmpDetails>>(0);
            builder.AddAttribute(1, "Title", "Actions");
            builder.AddAttribute(2, "Sortable", false);
            builder.AddAttribute(3, "HeaderTemplate", headerTemplate);
            builder.AddAttribute(4, "CellTemplate", cellTemplate);
            builder.CloseComponent();
        }

        [Inject]
        private NavigationManager NavigationHelper { get; set; }
        [Inject]
        private ISnackbar snackbar { get; set; }
        [Inject]
        private HttpClientBase httpContext { get; set; }
        [Inject]
        private IDialogService _dialogService { get; set; }
        /// <summary>
        /// Shared by the create and update dialogs: large width, Escape and the close button close
        /// it, and a backdrop click does not.
        /// </summary>
        private DialogOptions dialogOptions = new()
        { MaxWidth = MaxWidth.Large, CloseOnEscapeKey = true, BackdropClick = false, CloseButton = true };

        /// <summary>
        /// Trail shown by BlazePage; every entry links to "#".
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new()
                {
                    new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
                    new BreadcrumbItem("Masters", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
                    new BreadcrumbItem("EmployeeDetails", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M12,6c1.93,0,3.5,1.57,3.5,3.5 c0,1.93-1.57,3.5-3.5,3.5s-3.5-1.57-3.5-3.5C8.5,7.57,10.07,6,12,6z M19,19H5v-0.23c0-0.62,0.28-1.2,0.76-1.58 C7.47,15.82,9.64,15,12,15s4.53,0.82,6.24,2.19c0.48,0.38,0.76,0.97,0.76,1.58V19z\"/></g>")
                };
        #endregion
        /// <summary>
        /// Replaced in OnInitializedAsync by the server's settings and passed to every create and
        /// update dialog.
        /// </summary>
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
        /// <summary>
        /// Starting as an empty list means the first render, which can happen before loading
        /// finishes, shows an empty grid with "(0)" instead of the spinner.
        /// </summary>
        private IEnumerable<Shared.Models.EmpDetails> Elements = new List<Shared.Models.EmpDetails>();

        #region [CRUD METHODS]

        /// <summary>
        /// Opens the AddOrUpdate dialog with a blank DTO: zero ids, empty strings, false flags and
        /// the current time for every date. Cancelling leaves result.Data null, so nothing is
        /// posted.
        /// </summary>
        private async Task CreateAsync()
        {

            var clientParameters = new DialogParameters();
            clientParameters.Add("settingsViewModel", settingsViewModel);
            clientParameters.Add("empDetailsDto", new EmpDetailsDto()
            {
                //only for dropdown
                CategoryId = 0,
                DepartmentId = 0,
                DesignationId = 0,
                BatchId = 0,


                //for  this module
                EmployeeName = "",
                TicketNo = "",
                Mcid = "",
                CardNo = "",
                MobileNo = "",
                AadharCard = "",
                PanCard = "",
                DOB = DateTime.Now,
                DOJ = DateTime.Now,
                DOR = DateTime.Now,
                WeeklyOff = "",
                FatherName = "",
                FatherOccupation = "",
                MotherName = "",
                PaymentMode = "",
                Email = "",
                AccountHolderName = "",
                AccountNo = "",
                IFSCCode = "",
                L1Eligible = false,
                L2Eligible = false,
                Gender = "",
                Region = "",
                Nationality = "",
                ESI="",
                ESIEligible=false,
                ESIEligibleDate = DateTime.Now,
                PF="",
                PFEligible=false,
                PFEligibleDate=DateTime.Now,
                SuperVisor=false,
                SuperVisorId=0,
                EmpType="",
            });

            // Result completes when the dialog closes; Data carries the edited DTO handed back by
            // the dialog.
            var result = await _dialogService.Show<AddOrUpdate>("Create", clientParameters, dialogOptions).Result;
            if (result.Data != null)
            {
                // Posts the DTO, then reloads so the new record and the title count appear before
                // the success message.
                await httpContext.PostItem<EmpDetailsDto>((result.Data as EmpDetailsDto), "api/EmpDetails/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }

        /// <summary>
        /// Copies every field of the row into a new DTO, so the dialog edits a copy and the grid
        /// row stays unchanged unless the save goes through. Cancelling therefore leaves no partial
        /// edits behind.
        /// </summary>
        public async Task UpdateAsync(Shared.Models.EmpDetails e)
        {
            var clientParameters = new DialogParameters();
            clientParameters.Add("settingsViewModel", settingsViewModel);
            clientParameters.Add("empDetailsDto", new EmpDetailsDto()
            {
                Id = e.Id,

                // only for dropdown
                CategoryId = e.CategoryId,
                DepartmentId = e.DepartmentId,
                DesignationId = e.DesignationId,
                BatchId = e.BatchId,

                //for  this module
                EmployeeName = e.EmployeeName,
                TicketNo = e.TicketNo,
                Mcid = e.Mcid,
                CardNo =e.CardNo,
                MobileNo = e.MobileNo,
                AadharCard = e.AadharCard,
                PanCard = e.PanCard,
                DOB = e.DOB,
                DOJ = e.DOJ,
                DOR = e.DOR,
                WeeklyOff = e.WeeklyOff,
                FatherName = e.FatherName,
                FatherOccupation = e.FatherOccupation,
                MotherName = e.MotherName,
                PaymentMode = e.PaymentMode,
                Email = e.Email,
                AccountHolderName = e.AccountHolderName,
                AccountNo = e.AccountNo,
                IFSCCode = e.IFSCCode,
                L1Eligible=e.L1Eligible,
                L2Eligible=e.L2Eligible,
                Gender=e.Gender,
                Region=e.Region,
                Nationality=e.Nationality,
                ESI=e.ESI,
                ESIEligible=e.ESIEligible,
                ESIEligibleDate=e.ESIEligibleDate,
                PF=e.PF,
                PFEligible=e.PFEligible,
                PFEligibleDate=e.PFEligibleDate,
                SuperVisor=e.SuperVisor,
                SuperVisorId=e.SuperVisorId,
                EmpType=e.EmpType,


        IsActive = e.IsActive
            });

            // Same dialog as create; the title passed here is the only difference.
            var result = await _dialogService.Show<AddOrUpdate>("Update", clientParameters, dialogOptions).Result;
            if (result.Data != null)
            {
                // Sends the edited DTO to the update endpoint; unlike create, the snackbar shows
                // before the reload.
                await httpContext.PutItem(result.Data as EmpDetailsDto, "api/EmpDetails/UpdateAsync");
                snackbar.Add("Updated Successfully", Severity.Success);
                await LoadData();
            }
        }
        /// <summary>
        /// Saves a status toggle without a dialog. It updates the row in place, so the switch shows
        /// the new state at once. It then PUTs a full DTO rebuilt from the row to the same endpoint
        /// UpdateAsync uses. No reload or snackbar follows.
        /// </summary>
        private async Task UpdateStatusAsync(Shared.Models.EmpDetails e, bool value)
        {
            // Assigned before the DTO is built so IsActive in the request carries the new value.
            e.IsActive = value;
            await httpContext.PutItem(new EmpDetailsDto()
            {
                Id = e.Id,
                CategoryId = e.CategoryId,
                DepartmentId = e.DepartmentId,
                DesignationId = e.DesignationId,
                BatchId = e.BatchId,
                EmployeeName = e.EmployeeName,
                TicketNo = e.TicketNo,
                Mcid = e.Mcid,
                CardNo = e.CardNo,
                MobileNo = e.MobileNo,
                AadharCard = e.AadharCard,
                PanCard = e.PanCard,
                DOB = e.DOB,
                DOJ = e.DOJ,
                DOR = e.DOR,
                WeeklyOff = e.WeeklyOff,
                FatherName = e.FatherName,
                FatherOccupation = e.FatherOccupation,
                MotherName = e.MotherName,
                PaymentMode = e.PaymentMode,
                Email = e.Email,
                AccountHolderName = e.AccountHolderName,
                AccountNo = e.AccountNo,
                IFSCCode = e.IFSCCode,
                L1Eligible = e.L1Eligible,
                L2Eligible = e.L2Eligible,
                Gender = e.Gender,
                Region = e.Region,
                Nationality = e.Nationality,
                ESI = e.ESI,
                ESIEligible = e.ESIEligible,
                ESIEligibleDate = e.ESIEligibleDate,
                PF = e.PF,
                PFEligible = e.PFEligible,
                PFEligibleDate = e.PFEligibleDate,
                SuperVisor = e.SuperVisor,
                SuperVisorId = e.SuperVisorId,
                EmpType = e.EmpType,
                IsActive = e.IsActive
            }, "api/EmpDetails/UpdateAsync");
        }
        /// <summary>
        /// Asks for confirmation first; the message box result is a nullable bool.
        /// </summary>
        private async Task DeleteAsync(Shared.Models.EmpDetails e)
        {
            var result = await _dialogService.ShowMessageBox("Delete Confirmation", "Are you Sure to want to delete?", yesText: "Yes,Delete!", cancelText: "Cancel");
            // Only the Yes button gives true. Cancel or dismissing gives false or null, and both
            // skip the delete.
            if (result == true)
            {
                // Fills the route template with the row's id; Id 42 gives
                // "api/EmpDetails/DeleteAsync/42".
                await httpContext.DeleteItem("api/EmpDetails/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));
                await LoadData();
                snackbar.Add("Record Deleted", Severity.Success);
            }
        }


        #endregion

        /// <summary>
        /// Returns object so one key selector can yield either an int (name length, when
        /// _sortNameByLength is set) or a string (mobile number).
        /// </summary>
        Func<EmpDetailsDto, Object> _sortBy =>
            (x) =>
            {
                if (_sortNameByLength)
                    return x.EmployeeName.Length;
                else
                    return x.MobileNo;
            };
        /// <summary>
        /// Keeps every row when the search box is empty or whitespace; otherwise keeps rows whose
        /// EmployeeName contains the text in any letter case. For example, "an" matches a name
        /// containing "AN". A null name makes ?. give null, which is not true, so that row is
        /// hidden.
        /// </summary>
        private Func<Shared.Models.EmpDetails, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            if (x.EmployeeName?.Contains(_searchString, StringComparison.OrdinalIgnoreCase) == true)
                return true;

            return false;
        };

        /// <summary>
        /// Loads the settings first and then the list, one after the other; the framework renders
        /// again once this task completes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();
        }
        /// <summary>
        /// Starts LoadData on a thread-pool task without awaiting it, so the caller returns at
        /// once.
        /// </summary>
        private void CallLoadData()
        {
            Task.Run(async () => { await LoadData(); });
        }
        /// <summary>
        /// Replaces Elements with the fetched list but does not re-render itself. Callers inside
        /// event callbacks or OnInitializedAsync get the re-render when they finish.
        /// </summary>
        protected async Task LoadData()
        {
            Elements = (await httpContext.GetListItems<Shared.Models.EmpDetails>("api/EmpDetails/GetListAsync"));

        }
        /// <summary>
        /// Invokes the hub method named "SendMessage" with no arguments.
        /// </summary>
        private Task SendMessage() => hubConnection.SendAsync("SendMessage");

        public bool IsConnected => hubConnection.State == HubConnectionState.Connected;
        public void Dispose()
        {
            hubConnection.DisposeAsync();
        }
        // events
        private void RowClicked(DataGridRowClickEventArgs<Shared.Models.EmpDetails> args)
        {
            // Prepends a line with the row index and the row serialized as JSON, so the newest
            // event is always first.
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }

        private void SelectedItemsChanged(HashSet<Shared.Models.EmpDetails> items)
        {
            // Same as RowClicked, but records the whole selected set as one JSON array.
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
        }
        /// <summary>
        /// Event log for RowClicked and SelectedItemsChanged, newest entry at index 0.
        /// </summary>
        List<string> _events = new();
    }
}
