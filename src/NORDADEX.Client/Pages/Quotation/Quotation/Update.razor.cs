/*
 * Drives a page for editing an existing quotation. On load it fetches the quotation named by the
 * route id and its line items, then the customers, item categories, items, banks, notes, terms and
 * signatures used by the pickers. The user narrows items by category, picks an item and quantity,
 * and AddItem prices the line and appends it to QuotationItemDTOs. EventCallBackFromPartialView
 * then rebuilds the header totals from that shared list. Submit sets the draft, invoice and print
 * flags, attaches the lines and posts the quotation; in print mode it also opens the generated
 * report before going back to the index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using MudBlazor;
using NORDADEX.Client.Pages.Quotation;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;
using NORDADEX.Shared.Models;
namespace NORDADEX.Client.Pages.Quotation.Quotation
{
    public partial class Update
    {
        /// <summary>
        /// Set true at the start of each slow operation and back to false when it ends or fails;
        /// StateHasChanged calls push the change to the view.
        /// </summary>
        public bool isVisible;
        /// <summary>
        /// Route value spliced as-is into the GetAsync URL in OnInitializedAsync.
        /// </summary>
        [Parameter] public string id { get; set; }
        /// <summary>
        /// Picker state read by AddItem; changing the category resets SelectedItemDetail to null.
        /// </summary>
        private ItemCategory SelectedItemCategory { get; set; }
        private ItemDetails SelectedItemDetail { get; set; }
        private decimal Qty { get; set; }
        private List<BreadcrumbItem> _breadcrumbItems = new()
        {
            new BreadcrumbItem("Home",href:"#", icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
            new BreadcrumbItem("Transaction",href:"#",icon:"<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>"),
            new BreadcrumbItem("Quotation",href:"#",icon:"<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20,2H4C3,2,2,2.9,2,4v3.01C2,7.73,2.43,8.35,3,8.7V20c0,1.1,1.1,2,2,2h14c0.9,0,2-0.9,2-2V8.7c0.57-0.35,1-0.97,1-1.69V4 C22,2.9,21,2,20,2z M15,14H9v-2h6V14z M20,7H4V4h16V7z\"/></g>")
        };

        /// <summary>
        /// Replaced wholesale by the loaded quotation in OnInitializedAsync, so this initial
        /// instance only exists until the load finishes.
        /// </summary>
        [Parameter]
        public QuotationDTO quotationDTO { get; set; } = new QuotationDTO();
        public List<CustomerDetail> customerDetails = new List<CustomerDetail>();
        private List<ItemCategory> ItemCategories = new List<ItemCategory>();
        private List<ItemDetails> ItemDetails = new List<ItemDetails>();
        /// <summary>
        /// The category-filtered subset of ItemDetails that ItemSearch queries.
        /// </summary>
        private List<ItemDetails> tempItemDetails = new List<ItemDetails>();
        /// <summary>
        /// Line items of the quotation being edited: taken from the loaded DTO, appended by
        /// AddItem, summed for the totals and written back to the DTO in Submit.
        /// </summary>
        private List<QuotationItemDTO> QuotationItemDTOs = new List<QuotationItemDTO>();
        public List<BankDetails> banks { get; set; } = new List<BankDetails>();
        public List<Notes> Notes { get; set; } = new List<Notes>();
        public List<TermsAndConditions> TermsAndConditions { get; set; } = new List<TermsAndConditions>();
        public List<Signatures> Signatures { get; set; } = new List<Signatures>();

        protected override async Task OnInitializedAsync()
        {
            // One try covers every load, so the first failing call skips all later loads and only
            // its message is shown.
            try
            {
                isVisible = true;
                var qDTO = await httpContext.GetItem<QuotationDTO>("api/Quotation/GetAsync/{id}".Replace("{id}", id));
                quotationDTO = qDTO;
                QuotationItemDTOs = qDTO.QuotationItemDTOs;
                customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");
                ItemCategories = await httpContext.GetListItems<ItemCategory>("api/ItemCategory/GetListAsync");
                // Adds a synthetic "All" category with Id 0; ItemCategoryHasChanged treats Id 0 as
                // no filter, and ordering by Id puts it ahead of any positive id.
                ItemCategories.Add(new ItemCategory { Id = 0, BranchId = 0, CategoryName = "All", CompanyId = 0, CreatedAt = DateTime.Now, CreatedBy = 0, Description = "", IsActive = true, IsDeleted = false });
                ItemCategories = ItemCategories.OrderBy(x => x.Id).ToList();
                ItemDetails = await httpContext.GetListItems<ItemDetails>("api/ItemDetails/GetListAsync");
                // Same list reference, not a copy; later filtering assigns new lists, so
                // ItemDetails itself is never narrowed.
                tempItemDetails = ItemDetails;
                banks = await httpContext.GetListItems<BankDetails>("api/BankDetails/GetListAsync");
                if (banks != null)
                {
                    // The picker list leaves out the entry named "Cash" and orders the rest by
                    // account number; Cash is instead preselected below.
                    SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);

                }
                SelectedItemBank = banks.FirstOrDefault(x => x.BankName == "Cash");

                Notes = await httpContext.GetListItems<Notes>("api/Notes/GetListAsync");
                // Only notes and terms whose Type is "Quotation" are offered.
                Notes = Notes.Where(x => x.Type == "Quotation").ToList();
                TermsAndConditions = await httpContext.GetListItems<TermsAndConditions>("api/TermsAndConditions/GetListAsync");
                TermsAndConditions = TermsAndConditions.Where(x => x.Type == "Quotation").ToList();
                Signatures = await httpContext.GetListItems<Signatures>("api/Signatures/GetListAsync");
                // Recomputes the header totals from the loaded lines before any edit is made.
                EventCallBackFromPartialView();

                isVisible = false;
            }
            catch (Exception ex)
            {
                isVisible = false;
                snackbar.Add(ex.Message, Severity.Error);
            }
        }
        /// <summary>
        /// The mode number sets the flags: 1 saves a draft, 2 makes an invoice and prints it, 3
        /// makes an invoice without printing; any other value keeps the flags as loaded.
        /// </summary>
        private async void Submit(int i)
        {
            isVisible = true;
            if (i == 1)
            {
                quotationDTO.IsDraft = true;
                quotationDTO.IsInvoice = false;
                quotationDTO.IsPrint = false;
            }
            else if (i == 2)
            {
                quotationDTO.IsInvoice = true;
                quotationDTO.IsPrint = true;
                quotationDTO.IsDraft = false;
            }
            else if (i == 3)
            {
                quotationDTO.IsInvoice = true;
                quotationDTO.IsPrint = false;
                quotationDTO.IsDraft = false;
            }
            // Puts the edited line list, including lines added by AddItem, on the DTO that is
            // posted.
            quotationDTO.QuotationItemDTOs = QuotationItemDTOs;


            try
            {
                await httpContext.PostItem(quotationDTO, "api/Quotation/UpdateAsync");
            }
            catch (Exception ex)
            {
                // On a failed post the page stays open with the error shown and skips navigation.
                isVisible = false;
                snackbar.Add(ex.Message, Severity.Error);
                StateHasChanged();
                return;
            }
            // With IsPrint set (mode 2), ReportAsync resets isVisible itself before the page
            // navigates away.
            if (quotationDTO.IsPrint == true)
            {
                await ReportAsync(quotationDTO);
                NavigationHelper.NavigateTo("/quotation/quotation/index");
            }
            else
            {
                isVisible = false;
                StateHasChanged();
                NavigationHelper.NavigateTo("/quotation/quotation/index");
            }

        }
        [Inject] private IJSRuntime JS { get; set; }

        public async Task ReportAsync(QuotationDTO e)
        {
            isVisible = true;
            // Requests the report for the quotation id and base64-encodes the returned bytes for
            // the jsOpenIntoNewTab JavaScript function.
            var data = await httpContext.GetItem<HttpFileDTO>("api/Quotation/ReportAsync/{id}".Replace("{id}", e.Id.ToString()));
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", data.FileName, Convert.ToBase64String(data.FileData));
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", data.FileName, Convert.ToBase64String(data.FileData));

            isVisible = false;
            StateHasChanged();
        }


        private async void OnValidSubmit(EditContext context)
        {

        }
        /// <summary>
        /// Lets the form trigger a recompute, so edits to fields read there, such as IsRoundOff,
        /// show up in the totals.
        /// </summary>
        public void FormClick()
        {
            EventCallBackFromPartialView();
        }
        private async Task CustomerHasChanged(CustomerDetail customerDetail)
        {
            quotationDTO.CustomerDetail = customerDetail;
            // A null selection stores CustomerId 0.
            quotationDTO.CustomerId = customerDetail?.Id ?? 0;
        }

        /// <summary>
        /// Matches the customer name or contact person by case-insensitive substring; with or
        /// without a search value the results are ordered by customer name.
        /// </summary>
        private async Task<IEnumerable<CustomerDetail>> CustomerSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return customerDetails.Where(x => x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase) || x.ContactPerson.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.CustomerName).ToList();

            return customerDetails.OrderBy(x => x.CustomerName).ToList();
        }

        private async Task ClearCustomerHasChanged()
        {
            isVisible = true;
            StateHasChanged();
            quotationDTO.CustomerId = 0;
            // Clearing sets a placeholder customer with Id 0 instead of null.
            quotationDTO.CustomerDetail = new CustomerDetail { Id = 0, CustomerName = "-SELECT-" };
            isVisible = false;
            StateHasChanged();
        }

        private async Task ItemCategoryHasChanged(ItemCategory itemCategory)
        {

            // The chosen item is dropped because it may not belong to the new category.
            SelectedItemCategory = itemCategory;
            SelectedItemDetail = null;

            // For category Id 3 only items whose ItemCategory.Id is 3 remain; the "All" entry (Id
            // 0) or a null selection gives a full copy of ItemDetails.
            if (itemCategory?.Id > 0)
            {
                tempItemDetails = ItemDetails.Where(x => x.ItemCategory.Id == itemCategory.Id).ToList();

            }
            else
            {
                tempItemDetails = ItemDetails.ToList();
            }
        }

        private async Task<IEnumerable<ItemCategory>> ItemCategorySearch(string value, CancellationToken token)
        {
            // Filtered matches keep the source order (by Id); only the empty search is sorted by
            // name.
            if (!string.IsNullOrWhiteSpace(value))
                return ItemCategories.Where(x => x.CategoryName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();

            return ItemCategories.OrderBy(x => x.CategoryName).ToList();
        }

        private async Task ClearItemCategoryHasChanged()
        {
            isVisible = true;
            StateHasChanged();
            // Only the selection returns to "All" here; tempItemDetails is left as it was.
            SelectedItemCategory = ItemCategories.FirstOrDefault(x => x.Id == 0);
            isVisible = false;
            StateHasChanged();
        }

        private async Task ItemHasChanged(ItemDetails itemCategory)
        {
            SelectedItemDetail = itemCategory;
        }
        private async Task<IEnumerable<ItemDetails>> ItemSearch(string value, CancellationToken token)
        {
            // Searches tempItemDetails, so the current category filter applies.
            if (!string.IsNullOrWhiteSpace(value))
                return tempItemDetails.Where(x => x.ItemName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();


            return tempItemDetails.OrderBy(x => x.ItemName).ToList();
        }

        private async Task ClearItemHasChanged()
        {
        }
        private async void AddItem()
        {
            if (SelectedItemDetail != null)
            {
                // A line needs a chosen item with Id above 0 and a positive quantity; with no item
                // chosen nothing happens, otherwise an error is shown. Each call appends a new
                // line, even for an item already listed.
                if (SelectedItemDetail.Id > 0 && Qty > 0)
                {
                    var setting = SelectedItemDetail.Taxs;
                    // The item's selling price, its with-tax flag, its GST rate from Taxs and the
                    // quantity go into the tax calculator.
                    var roundOffOutput = TaxCalculation.TaxCalculate(new TaxAmountInput
                    {
                        IsInclude = SelectedItemDetail.IsSellingPriceWithTax,
                        BaseAmount = SelectedItemDetail.SellingPrice,
                        GST = setting.GST,
                        Qty = Qty
                    });

                    // The calculator's TotalAmount becomes NetAmount, and Total adds TaxAmount to
                    // it. AmountWithTax holds CGST plus SGST, while BaseAmount keeps the unit
                    // selling price rather than the calculated base.
                    QuotationItemDTOs.Add(new QuotationItemDTO
                    {
                        TaxId = SelectedItemDetail.TaxId,
                        ItemId = SelectedItemDetail.Id,
                        QuotationDetailId = quotationDTO.Id,
                        ItemName = SelectedItemDetail.ItemName,
                        Quantity = Qty,
                        Amount = roundOffOutput.BaseAmount,
                        AmountWithTax = roundOffOutput.CGST + roundOffOutput.SGST,
                        DiscountTotalAmount = 0,
                        Total = roundOffOutput.TotalAmount + roundOffOutput.TaxAmount,
                        NetAmount = roundOffOutput.TotalAmount,
                        TaxAmount = roundOffOutput.TaxAmount,
                        BaseAmount = SelectedItemDetail.SellingPrice,
                        IsInclude = SelectedItemDetail.IsSellingPriceWithTax,
                        GST = setting.GST
                    });
                    EventCallBackFromPartialView();
                }
                else
                {
                    snackbar.Add("Item and Qty mandatory", Severity.Error);

                }
            };

        }
        private IOrderedEnumerable<BankDetails> SortedBanks { get; set; }
        private BankDetails SelectedItemBank { get; set; }
        /// <summary>
        /// Sums NetAmount into TaxableAmount and TaxAmount into TotalTax, then rounds their sum.
        /// The rounding amount is subtracted from TotalAmount and stored negated in RoudOffAmount.
        /// For example, taxable 100.00 and tax 18.40 with a returned RoundOffAmount of 0.40 give
        /// TotalAmount 118.00 and RoudOffAmount -0.40; an empty list sends 0 to the rounding.
        /// </summary>
        public void EventCallBackFromPartialView()
        {
            quotationDTO.TaxableAmount = QuotationItemDTOs.Sum(x => x.NetAmount);
            quotationDTO.TotalTax = QuotationItemDTOs.Sum(x => x.TaxAmount);
            var roundoff = RoundOffCalculation.RoundOffCalculate(new RoundOffInput { IsRoundOff = quotationDTO.IsRoundOff, Value = quotationDTO.TaxableAmount + quotationDTO.TotalTax });

            quotationDTO.TotalAmount = quotationDTO.TaxableAmount + quotationDTO.TotalTax - roundoff.RoundOffAmount;
            quotationDTO.RoudOffAmount = -roundoff.RoundOffAmount;
            quotationDTO.TotalDiscount = quotationDTO.TotalDiscount;

        }
        //Autocomplete
        private IOrderedEnumerable<Notes> SortedNotes { get; set; }
        /// <summary>
        /// Notes, terms and signatures are searched the same way: a case-insensitive substring
        /// match kept in list order, or every entry sorted by its text when the search value is
        /// blank.
        /// </summary>
        private async Task<IEnumerable<Notes>> SearchNotes(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return Notes.Where(x => x.Note.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();

            return Notes.OrderBy(x => x.Note).ToList();
        }

        private IOrderedEnumerable<TermsAndConditions> SortedTerms { get; set; }
        private async Task<IEnumerable<TermsAndConditions>> SearchTerms(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return TermsAndConditions.Where(x => x.Description.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();

            return TermsAndConditions.OrderBy(x => x.Description).ToList();
        }

        private IOrderedEnumerable<Signatures> SortedSignatures { get; set; }
        private async Task<IEnumerable<Signatures>> SearchSignatures(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return Signatures.Where(x => x.Signature.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();

            return Signatures.OrderBy(x => x.Signature).ToList();
        }

        [Inject] private ILocalStorage _localStorage { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private NavigationManager NavigationHelper { get; set; }

        /// <summary>
        /// Wrapper through which every API read and the update post in this page are sent.
        /// </summary>
        [Inject] private Services.HttpClientBase httpContext { get; set; }

    }
}
