/*
 * Code-behind for a Blazor page that creates a sales return. When no id is supplied,
 * OnInitializedAsync sets both dates to now and loads customers, item categories, items, banks,
 * notes, terms and signatures through the injected HttpClientBase. The category list also gets an
 * extra "All" entry with Id 0. The autocomplete search and change handlers then filter these
 * in-memory lists; choosing a category narrows tempItemDetails, which is the list ItemSearch
 * reads. AddItem prices each line with TaxCalculation and appends it to SalesItemDTOs, and
 * EventCallBackFromPartialView rebuilds the totals on salesDTO from those lines. Submit sets the
 * mode flags, attaches the lines, posts the return, opens a report when printing is requested, and
 * returns to the index page.
 */
using System.Security.Claims;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using NORDADEX.Helper.Utilities;
using NORDADEX.Client.Services;
using NORDADEX.Shared.Models;
using NORDADEX.Shared.Helper;
using static MudBlazor.Colors;
using NORDADEX.Shared.DTO;
using System;
using System.Formats.Asn1;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using Newtonsoft.Json;

namespace NORDADEX.Client.Pages.SalesReturn
{
    [Authorize]
    [Route("/sales/salesreturn/addorupdate")]
    public partial class AddOrUpdate
    {
        /// <summary>
        /// httpContext is an HttpClientBase, the wrapper every load, post and report request on
        /// this page goes through; it is not an ASP.NET request context.
        /// </summary>
        [Inject] ILocalStorage _localStorage { get; set; }
        [Inject] ISnackbar snackbar { get; set; }
        [Inject] IDialogService _dialogService { get; set; }
        [Inject] NavigationManager NavigationHelper { get; set; }
        [Inject] HttpClientBase httpContext { get; set; }


        /// <summary>
        /// Id is used for update
        /// </summary>
        [Parameter]
        public string id { get; set; }

        /// <summary>
        /// true if loading overlay is visible
        /// </summary>
        public bool isVisible;

        /// <summary>
        /// sales Detail
        /// </summary>
        [Parameter]
        public SalesReturnDTO salesDTO { get; set; } = new();

        /// <summary>
        /// customer Details
        /// </summary>
        public List<CustomerDetail> customerDetails = new List<CustomerDetail>();

        /// <summary>
        /// Selected Item Category
        /// </summary>
        private ItemCategory SelectedItemCategory { get; set; }

        /// <summary>
        /// Selected Item Detail
        /// </summary>
        private ItemDetails SelectedItemDetail { get; set; }


        /// <summary>
        /// Item Quantity
        /// </summary>
        private decimal Qty { get; set; }

        /// <summary>
        /// DataSource ItemCategories
        /// </summary>
        private List<ItemCategory> ItemCategories = new List<ItemCategory>();

        /// <summary>
        /// DataSource ItemDetails
        /// </summary>
        private List<ItemDetails> ItemDetails = new List<ItemDetails>();

        /// <summary>
        /// DataSource ItemDetails Temp to Maintain category filter changes
        /// </summary>
        private List<ItemDetails> tempItemDetails = new List<ItemDetails>();


        /// <summary>
        /// SalesItemDTOs
        /// </summary>
        private List<SalesReturnItemDTO> SalesItemDTOs = new List<SalesReturnItemDTO>();


        /// <summary>
        /// List all the bank details
        /// </summary>
        public List<BankDetails> banks { get; set; } = new();

        /// <summary>
        /// List all the Notes
        /// </summary>
        public List<Notes> Notes { get; set; } = new()
        {
        };

        /// <summary>
        /// List all the Terms And Conditions
        /// </summary>
        public List<TermsAndConditions> TermsAndConditions { get; set; } = new()
        {
        };

        /// <summary>
        /// List all the Signatures
        /// </summary>
        public List<Signatures> Signatures { get; set; } = new()
        {
        };

        /// <summary>
        ///  Breadcrum Items
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new()
            {
            new BreadcrumbItem("Home", href: "#", icon: @"<path d=""M0 0h24v24H0z"" fill=""none""/><path d=""M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z""/>"),
            new BreadcrumbItem("Sales Return", href: "#", icon: @"<g><rect fill=""none"" height=""24"" width=""24""/></g><g><path d=""M20,2H4C3,2,2,2.9,2,4v3.01C2,7.73,2.43,8.35,3,8.7V20c0,1.1,1.1,2,2,2h14c0.9,0,2-0.9,2-2V8.7c0.57-0.35,1-0.97,1-1.69V4 C22,2.9,21,2,20,2z M15,14H9v-2h6V14z M20,7H4V4h16V7z""/></g>"),
            };


        /// <summary>
        /// Page Load Function. Load all the details
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Any failed request lands in the catch, which hides the overlay and shows the
            // exception message; lists that loaded before the failure keep their data.
            try
            {
                isVisible = true;

                // The lists are fetched only when id is null or empty; with an id set, this method
                // fetches nothing and only toggles the overlay.
                if (string.IsNullOrEmpty(id))
                {
                    salesDTO.InvoiceDate = DateTime.Now;
                    salesDTO.DueDate = DateTime.Now;

                    //Customers
                    customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");

                    //Item category
                    ItemCategories = await httpContext.GetListItems<ItemCategory>("api/ItemCategory/GetListAsync");
                    // The synthetic "All" category has Id 0, which ItemCategoryHasChanged treats
                    // as "no filter" (it filters only for Id > 0) and ClearItemCategoryHasChanged
                    // selects by Id 0.
                    ItemCategories.Add(new()
                    {
                        Id = 0,
                        BranchId = 0,
                        CategoryName = "All",
                        CompanyId = 0,
                        CreatedAt = DateTime.Now,
                        CreatedBy = 0,
                        Description = "",
                        IsActive = true,
                        IsDeleted = false,
                    });

                    // Ordering by Id puts the "All" entry ahead of every category with a positive
                    // Id.
                    ItemCategories = ItemCategories.OrderBy(x => x.Id).ToList();

                    //Item
                    ItemDetails = await httpContext.GetListItems<ItemDetails>("api/ItemDetails/GetListAsync");
                    // Both names point at the same list at first; category filtering later assigns
                    // new lists built with ToList, so ItemDetails always keeps the full item set.
                    tempItemDetails = ItemDetails;
                    //Bank
                    banks = await httpContext.GetListItems<BankDetails>("api/BankDetails/GetListAsync");
                    if (banks != null)
                    {
                        // Banks named "Cash" are left out of SortedBanks, and the rest are ordered
                        // by account number.
                        SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);
                    }
                    // The default payment account is the first bank named "Cash", or null if there
                    // is none; the ! only suppresses the compiler's nullable warning.
                    SelectedItemBank = banks.FirstOrDefault(x => x.BankName == "Cash")!;

                    //Notes
                    Notes = await httpContext.GetListItems<Notes>("api/Notes/GetListAsync");
                    // Only notes of type "Sales Return" are kept, and the filtered list replaces
                    // the loaded one, so SearchNotes sees only these.
                    Notes = Notes.Where(x => x.Type == "Sales Return").ToList();


                    //Terms&Conditions
                    TermsAndConditions = await httpContext.GetListItems<TermsAndConditions>("api/TermsAndConditions/GetListAsync");
                    // Terms are filtered the same way as notes; signatures below are kept
                    // unfiltered.
                    TermsAndConditions = TermsAndConditions.Where(x => x.Type == "Sales Return").ToList();


                    // Signatures
                    Signatures = await httpContext.GetListItems<Signatures>("api/Signatures/GetListAsync");
                }

                StateHasChanged();
                isVisible = false;
            }
            catch (Exception ex)
            {
                // The overlay is cleared before the error message so the page is usable again
                // after a failure.
                isVisible = false;
                snackbar.Add(ex.Message, severity: Severity.Error);
                StateHasChanged();
            }
        }

       

        /// <summary>
        /// Save function (draft, save and print, or save)
        /// </summary>
        private async void Submit(int i)
        {
            // i selects the mode: 1 saves a draft, 2 saves an invoice and prints it, 3 saves an
            // invoice without printing. Any other value leaves the three flags as they already
            // were.
            if (i == 1)
            {
                salesDTO.IsDraft = true;
                salesDTO.IsInvoice = false;
                salesDTO.IsPrint = false;
            }
            else if (i == 2)
            {
                salesDTO.IsInvoice = true;
                salesDTO.IsPrint = true;
                salesDTO.IsDraft = false;
            }
            else if (i == 3)
            {
                salesDTO.IsInvoice = true;
                salesDTO.IsPrint = false;
                salesDTO.IsDraft = false;
            }

            // The lines are attached only at submit time, so the server receives exactly what
            // AddItem has collected.
            salesDTO.SalesReturnItemDTOs = SalesItemDTOs;


            var result = await httpContext.PostItem<SalesReturnDTO>(salesDTO, "api/SalesReturn/AddAsync");


            // A report is opened only when IsPrint is set, which mode 2 does.
            if (salesDTO.IsPrint)
            {
                // The post result is serialized back to text and read as SalesReturnDetails so
                // that the saved record's Id can be used for the report request.
                SalesReturnDetails salesDetail = JsonConvert.DeserializeObject<SalesReturnDetails>(result.ToString()!);

                await ReportAsync(salesDetail);
                // Navigation happens after ReportAsync has finished handing the file to
                // JavaScript.
                NavigationHelper.NavigateTo("/sales/salesreturn/index", false, false);
            }
            else
            {
                isVisible = false;
                StateHasChanged();
                NavigationHelper.NavigateTo("/sales/salesreturn/index", false, false);
            }
        }

        [Inject] private IJSRuntime JS { get; set; } = default!;
        /// <summary>
        /// Fetches the report file for the given Id, hides the overlay, then passes the file name
        /// and the base64-encoded bytes to the JavaScript function jsOpenIntoNewTab.
        /// </summary>
        public async Task ReportAsync(SalesReturnDetails item)
        {
            isVisible = true;
            var httpReportResult = await httpContext.GetItem<HttpFileDTO>($"api/SalesReturn/ReportAsync/{item.Id}");
            isVisible = false;
            StateHasChanged();
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", httpReportResult.FileName, Convert.ToBase64String(httpReportResult.FileData));
        }


        private async void OnValidSubmit(EditContext context)
        {

        }

        /// <summary>
        /// Recomputes the totals from the current lines, for example after a form field that
        /// affects them has changed.
        /// </summary>
        public void FormClick()
        {
            EventCallBackFromPartialView();
        }


        /// <summary>
        /// Customer Detail Drop
        /// </summary>
        /// <param name="customerDetail"></param>
        /// <returns></returns>
        private async Task CustomerHasChanged(CustomerDetail customerDetail)
        {
            salesDTO.CustomerDetail = customerDetail;
            // Clearing the autocomplete passes null, which sets CustomerId to 0.
            salesDTO.CustomerId = customerDetail?.Id ?? 0;
        }

        private async Task<IEnumerable<CustomerDetail>> CustomerSearch(string value, CancellationToken token)
        {
            // Non-blank text matches customer name or contact person, ignoring case, and results
            // are sorted by name; blank text returns every customer sorted by name.
            if (!string.IsNullOrWhiteSpace(value))
            {
                return customerDetails.Where(x => x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase)
                || x.ContactPerson.Contains(value, StringComparison.InvariantCultureIgnoreCase)
                ).OrderBy(x => x.CustomerName).ToList();
            }
            return customerDetails.OrderBy(x => x.CustomerName).ToList();
        }

        private async Task ClearCustomerHasChanged()
        {
            isVisible = true;
            StateHasChanged();
            salesDTO.CustomerId = 0;
            // Instead of null, a placeholder with Id 0 and the name "-SELECT-" is stored, so code
            // that reads CustomerDetail still finds an object.
            salesDTO.CustomerDetail = new()
            {
                Id = 0,
                CustomerName = "-SELECT-",
            };

            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Category Detail Drop
        /// </summary>
        /// <param name="itemCategory"></param>
        /// <returns></returns>
        private async Task ItemCategoryHasChanged(ItemCategory itemCategory)
        {
            SelectedItemCategory = itemCategory;
            // The selected item is reset because it may not belong to the newly chosen category.
            SelectedItemDetail = null;
            // For example, category Id 5 keeps only items whose ItemCategory.Id is 5, while null
            // or the "All" entry (Id 0) restores a copy of the full list.
            if (itemCategory?.Id > 0)
                tempItemDetails = ItemDetails.Where(x => x.ItemCategory.Id == itemCategory.Id).ToList();
            else
                tempItemDetails = ItemDetails.ToList();
        }

        private async Task<IEnumerable<ItemCategory>> ItemCategorySearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Matches are returned in list order, without sorting; only the blank-text case is
                // sorted by name.
                return ItemCategories.Where(x => x.CategoryName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return ItemCategories.OrderBy(x => x.CategoryName).ToList();
        }

        private async Task ClearItemCategoryHasChanged()
        {
            isVisible = true;
            StateHasChanged();
            // Clearing selects the "All" entry; only the selection changes here, and
            // tempItemDetails keeps whatever filter it had.
            SelectedItemCategory = ItemCategories.FirstOrDefault(x => x.Id == 0);

            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// ItemDetails Drop
        /// </summary>
        /// <param name="itemCategory"></param>
        /// <returns></returns>
        private async Task ItemHasChanged(ItemDetails itemCategory)
        {
            SelectedItemDetail = itemCategory;
        }

        private async Task<IEnumerable<ItemDetails>> ItemSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Searches tempItemDetails rather than ItemDetails, so the results honour the
                // chosen category.
                return tempItemDetails.Where(x => x.ItemName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return tempItemDetails.OrderBy(x => x.ItemName).ToList();
        }

        private async Task ClearItemHasChanged()
        {
        }

        /// <summary>
        /// Add Item to Table
        /// </summary>
        private async void AddItem()
        {
            // With no item selected nothing happens at all; the error message appears only when
            // the item's Id is not positive or Qty is zero or negative.
            if (SelectedItemDetail != null)
            {
                if (SelectedItemDetail.Id > 0 && Qty > 0)
                {
                    var tax = SelectedItemDetail.Taxs;
                    // The selling price, its tax-inclusive flag, the item's GST rate and the
                    // quantity go to TaxCalculate. Its outputs fill the line: NetAmount is
                    // TotalAmount, and Total is TotalAmount plus TaxAmount.
                    var output = TaxCalculation.TaxCalculate(new TaxAmountInput()
                    {
                        IsInclude = SelectedItemDetail.IsSellingPriceWithTax,
                        BaseAmount = SelectedItemDetail.SellingPrice,
                        GST = tax.GST,
                        Qty = Qty,
                    });

                    // Each call appends a new line, so adding the same item twice gives two
                    // separate lines rather than a larger quantity.
                    SalesItemDTOs.Add(new()
                    {
                        TaxId = SelectedItemDetail.TaxId,
                        ItemId = SelectedItemDetail.Id,
                        SalesReturnDetailId = salesDTO.Id,
                        ItemName = SelectedItemDetail.ItemName,
                        Quantity = Qty,
                        Amount = output.BaseAmount,
                        AmountWithTax = output.CGST + output.SGST,
                        DiscountTotalAmount = 0,
                        Total = output.TotalAmount + output.TaxAmount,
                        NetAmount = output.TotalAmount,
                        TaxAmount = output.TaxAmount,
                        BaseAmount = SelectedItemDetail.SellingPrice,
                        IsInclude = SelectedItemDetail.IsSellingPriceWithTax,
                        GST = tax.GST,
                    });
                    // Totals are rebuilt after each added line so that the summary matches
                    // SalesItemDTOs.
                    EventCallBackFromPartialView();
                }
                else
                {
                    snackbar.Add("Item and Qty mandatory", severity: Severity.Error);
                }
            }
        }



        /// <summary>
        /// Sorted Banks List
        /// </summary>
        private IOrderedEnumerable<BankDetails> SortedBanks { get; set; }

        /// <summary>
        /// Selected Bank
        /// </summary>
        private BankDetails SelectedItemBank { get; set; }

        /// <summary>
        /// Search Banks
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private async Task<IEnumerable<BankDetails>> SearchBanks(string value, CancellationToken token)
        {
            // With empty text, the payment mode decides the filter: any mode other than "Cash"
            // lists the non-cash banks. Typed text always searches account numbers among banks not
            // named "Cash", ignoring case.
            if (string.IsNullOrEmpty(value))
            {
                if (salesDTO.PaymentMode != "Cash")
                {
                    return SortedBanks.Where(x => x.BankName != "Cash");
                }
                return SortedBanks.Where(x => x.BankName == "Cash");
            }
            return SortedBanks.Where(x => x.BankName != "Cash" && x.AccountNo.Contains(value, StringComparison.InvariantCultureIgnoreCase));
        }



        /// <summary>
        /// TaxableAmount sums each line's NetAmount and TotalTax sums each line's TaxAmount. The
        /// round-off amount returned for their sum is subtracted to give TotalAmount and stored
        /// negated. For example, with 100.00 taxable and 18.40 tax, a returned round-off of 0.40
        /// gives TotalAmount 118.00 and RoudOffAmount -0.40.
        /// </summary>
        public void EventCallBackFromPartialView()
        {
            //TaxableAmount, totalamount,
            salesDTO.TaxableAmount = SalesItemDTOs.Sum(x => x.NetAmount);
            //TotalTax Feild
            salesDTO.TotalTax = SalesItemDTOs.Sum(x => x.TaxAmount);
            //roundoff logic here
            var val = RoundOffCalculation.RoundOffCalculate(new RoundOffInput()
            {
                IsRoundOff = salesDTO.IsRoundOff,
                Value = salesDTO.TaxableAmount + salesDTO.TotalTax,
            }).RoundOffAmount;

            salesDTO.TotalAmount = (salesDTO.TaxableAmount + salesDTO.TotalTax) - val;

            salesDTO.RoudOffAmount = -val;
            salesDTO.TotalDiscount = salesDTO.TotalDiscount;
        }



        /// <summary>
        /// Sorted Notes List
        /// </summary>
        private IOrderedEnumerable<Notes> SortedNotes { get; set; }

        /// <summary>
        /// Search Notes
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private async Task<IEnumerable<Notes>> SearchNotes(string value, CancellationToken token)
        {
            // Non-blank text matches note text, ignoring case, and results are returned unsorted;
            // blank text returns all notes sorted by their text.
            if (!string.IsNullOrWhiteSpace(value))
            {
                return Notes.Where(x => x.Note.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return Notes.OrderBy(x => x.Note).ToList();
        }


        /// <summary>
        /// Sorted Terms List
        /// </summary>
        private IOrderedEnumerable<TermsAndConditions> SortedTerms { get; set; }

        /// <summary>
        /// Search Terms
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private async Task<IEnumerable<TermsAndConditions>> SearchTerms(string value, CancellationToken token)
        {
            // Matching works as in SearchNotes, but on the terms' Description field.
            if (!string.IsNullOrWhiteSpace(value))
            {
                return TermsAndConditions.Where(x => x.Description.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return TermsAndConditions.OrderBy(x => x.Description).ToList();
        }


        /// <summary>
        /// Sorted Signatures List
        /// </summary>
        private IOrderedEnumerable<Signatures> SortedSignatures { get; set; }

        /// <summary>
        /// Search Signatures
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private async Task<IEnumerable<Signatures>> SearchSignatures(string value, CancellationToken token)
        {
            // Matching works as in SearchNotes, but on the Signature field; this list was not
            // filtered by type when loaded.
            if (!string.IsNullOrWhiteSpace(value))
            {
                return Signatures.Where(x => x.Signature.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return Signatures.OrderBy(x => x.Signature).ToList();
        }

    }
}
