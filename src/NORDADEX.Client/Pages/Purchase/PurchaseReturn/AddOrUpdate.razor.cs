/*
 * Builds a new purchase return in a Blazor page. On load it fetches vendors, item categories,
 * items, banks, notes, terms and signatures from the API, and the user then picks a vendor and
 * adds item lines whose tax comes from TaxCalculation. Each added line goes into SalesItemDTOs and
 * triggers EventCallBackFromPartialView, which recomputes the taxable amount, tax, round-off and
 * total on salesDTO. Submit sets the draft, invoice and print flags, attaches the lines and posts
 * the return. When printing, it uses the saved record's Id to fetch a report file and open it in a
 * new browser tab, while the search methods feed autocomplete inputs from the in-memory lists.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using NORDADEX.Client.Services;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;
using NORDADEX.Shared.Models;
using PurchaseDTO = NORDADEX.Shared.DTO.PurhcaseReturnDTO;

namespace NORDADEX.Client.Pages.Purchase.PurchaseReturn
{

    public partial class AddOrUpdate
    {

        [Inject] private ILocalStorage _localStorage { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private NavigationManager NavigationHelper { get; set; }
        /// <summary>
        /// Wrapper used for every API call here; GetListItems, GetItem and PostItem each take a
        /// relative endpoint path.
        /// </summary>
        [Inject] private HttpClientBase httpContext { get; set; }

        List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>()
        {
            new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
            new BreadcrumbItem("Purchase Return", href: "#", icon: "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>")
        };

        /// <summary>
        /// Return being built; EventCallBackFromPartialView rewrites its totals and Submit posts
        /// the whole object.
        /// </summary>
        [Parameter] public PurchaseDTO salesDTO { get; set; } = new(); 
        /// <summary>
        /// When null or empty, the page treats the return as new and loads its default dates and
        /// lookup lists.
        /// </summary>
        [Parameter] public string id { get; set; }   

        #region Draft Fileds
        public List<Vendor> vendor = new();
        private List<ItemCategory> ItemCategories = new();
        /// <summary>
        /// Full item list from the API; ItemCategoryHasChanged filters from it into
        /// tempItemDetails.
        /// </summary>
        private List<ItemDetails> ItemDetails = new();
        /// <summary>
        /// Items offered by ItemSearch, narrowed to the selected category.
        /// </summary>
        private List<ItemDetails> tempItemDetails = new();
        /// <summary>
        /// Lines added by AddItem; they feed the totals and become salesDTO.PurhcaseReturnItemDTOs
        /// on submit.
        /// </summary>
        private List<PurhcaseReturnItemDTO> SalesItemDTOs = new();
        private ItemCategory SelectedItemCategory { get; set; }
        private ItemDetails SelectedItemDetail { get; set; }
        public List<BankDetails> banks { get; set; } = new();
        public List<Notes> Notes { get; set; } = new();
        public List<TermsAndConditions> TermsAndConditions { get; set; } = new();
        public List<Signatures> Signatures { get; set; } = new();
        #endregion

        #region Product
        /// <summary>
        /// Quantity for the next line; AddItem rejects zero or negative values.
        /// </summary>
        private decimal Qty { get; set; }

        #endregion

        /// <summary>
        /// Busy flag raised while data loads; the catch block also lowers it so a failed load does
        /// not leave it set.
        /// </summary>
        public bool isVisible = false;

        protected override async Task OnInitializedAsync()
        {
            try
            {
                isVisible = true;
                // Default dates and lookup data are set up only for a new return.
                if (string.IsNullOrEmpty(id))
                {
                    salesDTO.InvoiceDate = DateTime.Now;
                    salesDTO.DueDate = DateTime.Now;
                    vendor = await httpContext.GetListItems<Vendor>("api/Vendor/GetListAsync");

                    ItemCategories = await httpContext.GetListItems<ItemCategory>("api/ItemCategory/GetListAsync");
                    // Adds a synthetic "All" category with Id 0; ItemCategoryHasChanged treats Id
                    // 0 as no filter, and ClearItemCategoryHasChanged selects it by that Id.
                    ItemCategories.Add(new ItemCategory { Id = 0, BranchId = 0, CategoryName = "All", CompanyId = 0, CreatedAt = DateTime.Now, CreatedBy = 0, Description = "", IsActive = true, IsDeleted = false });

                    // Sorting by Id puts "All" ahead of any category with a positive Id.
                    ItemCategories = ItemCategories.OrderBy(x => x.Id).ToList();
                    ItemDetails = await httpContext.GetListItems<ItemDetails>("api/ItemDetails/GetListAsync");
                    tempItemDetails = ItemDetails;


                    banks = await httpContext.GetListItems<BankDetails>("api/BankDetails/GetListAsync");
                    if (banks != null)
                    {
                        // SortedBanks is a deferred LINQ query over banks, so it is re-evaluated
                        // against that list each time SearchBanks enumerates it; it leaves out
                        // accounts named "Cash".
                        SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);
                    }
                    // The "Cash" entry becomes the default bank selection.
                    SelectedItemBank = banks.FirstOrDefault(x => x.BankName == "Cash");

                    Notes = await httpContext.GetListItems<Notes>("api/Notes/GetListAsync");
                    // Only notes of type "Purchase Return" are kept; terms are filtered the same
                    // way below, signatures are not.
                    Notes = Notes.Where(x => x.Type == "Purchase Return").ToList();


                    TermsAndConditions = await httpContext.GetListItems<TermsAndConditions>("api/TermsAndConditions/GetListAsync");
                    TermsAndConditions = TermsAndConditions.Where(x => x.Type == "Purchase Return").ToList();


                    Signatures = await httpContext.GetListItems<Signatures>("api/Signatures/GetListAsync");
                }
                StateHasChanged();
                isVisible = false;
            }
            catch (Exception ex)
            {
                isVisible = false;
                // Any failure in the load sequence is shown as an error snackbar carrying the
                // exception message.
                snackbar.Add(ex.Message, Severity.Error);
            }
        }


        #region AddOrUpdate 

        #region Coommon
        /// <summary>
        /// Mode i chooses the flags: 1 saves a draft, 2 saves an invoice and prints it, 3 saves an
        /// invoice without printing; any other value keeps whatever flags salesDTO already has.
        /// </summary>
        private async void Submit(int i)
        {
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

            // Lines are attached just before posting so the server receives everything added with
            // AddItem.
            salesDTO.PurhcaseReturnItemDTOs = SalesItemDTOs;

            var result = await httpContext.PostItem<NORDADEX.Shared.DTO.PurhcaseReturnDTO>(salesDTO, "api/PurchaseReturn/AddAsync");
            if(salesDTO.IsPrint)
            {
                // The post result is turned back into JSON text and read as the saved
                // PurchaseReturnDetails, whose Id is needed to request the report.
                var purch = JsonConvert.DeserializeObject<PurchaseReturnDetails>(result.ToString());
                await ReportAsync(purch);
                // Navigation to the list waits until ReportAsync has finished opening the file.
                NavigationHelper.NavigateTo("/purchase/purchasereturn/index", false);
            }
            else
            {
                isVisible = false;
                StateHasChanged();
                NavigationHelper.NavigateTo("/purchase/purchasereturn/index", false);
            }
        }
        #endregion

        #region Print Genaration 

        [Inject] private IJSRuntime JS { get; set; }

        /// <summary>
        /// Requests the generated report file for the saved return by Id, then passes its name and
        /// Base64-encoded bytes to the jsOpenIntoNewTab JavaScript function.
        /// </summary>
        public async Task ReportAsync(PurchaseReturnDetails e)
        {
            isVisible = true;
            var file = await httpContext.GetItem<HttpFileDTO>($"api/PurchaseReturn/ReportAsync/{e.Id}");
            isVisible = false;
            StateHasChanged();

            await JS.InvokeVoidAsync("jsOpenIntoNewTab", file.FileName, Convert.ToBase64String(file.FileData));
        }

        private async void OnValidSubmit(EditContext context)
        {
        }

        /// <summary>
        /// Recomputes the header totals from the current lines and IsRoundOff whenever the form is
        /// clicked.
        /// </summary>
        public void FormClick()
        {
            EventCallBackFromPartialView();
        }

        #endregion

        #endregion


        #region Customer

        /// <summary>
        /// Keeps VendorId in step with the chosen vendor; a null selection sets VendorId to 0.
        /// </summary>
        private async Task CustomerHasChanged(Vendor customerDetail)
        {
            salesDTO.Vendor = customerDetail;
            salesDTO.VendorId = customerDetail?.Id ?? 0;
        }

        /// <summary>
        /// Matches name or phone number, ignoring case, so "98" finds a vendor whose phone contains
        /// 98; empty or blank text lists every vendor ordered by name.
        /// </summary>
        private async Task<IEnumerable<Vendor>> CustomerSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return vendor.Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase) || x.PhoneNumber.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.Name).ToList();
            }
            return vendor.OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Resets to Id 0 with a "-SELECT-" placeholder vendor rather than null, so the input shows
        /// that text.
        /// </summary>
        private async Task ClearCustomerHasChanged()
        {
            isVisible = true;
            StateHasChanged();
            salesDTO.VendorId = 0;
            salesDTO.Vendor = new Vendor { Id = 0, Name = "-SELECT-" };
            isVisible = false;
            StateHasChanged();
        }

        #endregion 

        #region Product Chage
        /// <summary>
        /// Changing the category drops the selected item, since it may not belong to the new
        /// category.
        /// </summary>
        private async Task ItemCategoryHasChanged(ItemCategory itemCategory)
        {
            SelectedItemCategory = itemCategory;
            SelectedItemDetail = null;

            // Null or Id 0 (the "All" entry) restores the full list; a positive Id keeps only
            // items of that category.
            if (itemCategory?.Id > 0)
            {
                tempItemDetails = ItemDetails.Where(x => x.ItemCategory.Id == itemCategory.Id).ToList();
            }
            else
            {
                tempItemDetails = ItemDetails.ToList();
            }
        }

        /// <summary>
        /// Typed text returns matches in list order; only the empty case is sorted by name.
        /// </summary>
        private async Task<IEnumerable<ItemCategory>> ItemCategorySearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return ItemCategories.Where(x => x.CategoryName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return ItemCategories.OrderBy(x => x.CategoryName).ToList();
        }

        /// <summary>
        /// Clearing returns the selection to the "All" category without rebuilding tempItemDetails.
        /// </summary>
        private async Task ClearItemCategoryHasChanged()
        {
            isVisible = true;
            StateHasChanged();
            SelectedItemCategory = ItemCategories.FirstOrDefault(x => x.Id == 0);
            isVisible = false;
            StateHasChanged();
        }

        private async Task ItemHasChanged(ItemDetails itemCategory)
        {
            SelectedItemDetail = itemCategory;
        }

        /// <summary>
        /// Searches tempItemDetails, so results stay within the category chosen in
        /// ItemCategoryHasChanged.
        /// </summary>
        private async Task<IEnumerable<ItemDetails>> ItemSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return tempItemDetails.Where(x => x.ItemName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return tempItemDetails.OrderBy(x => x.ItemName).ToList();
        }

        private async Task ClearItemHasChanged()
        {
           
        }

        #endregion

        /// <summary>
        /// Nothing happens when no item is selected; with an item selected, both a positive Id and
        /// a positive Qty are required, or an error snackbar is shown.
        /// </summary>
        private async void AddItem()
        {
            if (SelectedItemDetail != null)
            {
                if (SelectedItemDetail.Id > 0 && Qty > 0)
                {
                    var t = SelectedItemDetail.Taxs;
                    // Tax is computed from the item's purchase price, its GST rate and Qty, with
                    // IsPurchasePriceWithTax telling the calculator whether that price already
                    // includes tax.
                    var taxCalculate = TaxCalculation.TaxCalculate(new TaxAmountInput
                    {
                        IsInclude = SelectedItemDetail.IsPurchasePriceWithTax,
                        BaseAmount = SelectedItemDetail.PurchasePrice,
                        GST = t.GST,
                        Qty = Qty
                    });

                   


                    // NetAmount stores the calculator's TotalAmount, and Total is TotalAmount plus
                    // TaxAmount; AmountWithTax holds CGST plus SGST, and BaseAmount keeps the unit
                    // purchase price.
                    SalesItemDTOs.Add(new PurhcaseReturnItemDTO
                    {
                        TaxId = SelectedItemDetail.TaxId,
                        ItemId = SelectedItemDetail.Id!,
                        PurchaseReturnDetailId = salesDTO.Id,
                        ItemName = SelectedItemDetail.ItemName,
                        Quantity = Qty,
                        Amount = taxCalculate.BaseAmount,
                        AmountWithTax = taxCalculate.CGST + taxCalculate.SGST,
                        DiscountTotalAmount = 0,
                        Total = taxCalculate.TotalAmount + taxCalculate.TaxAmount,
                        NetAmount = taxCalculate.TotalAmount,
                        TaxAmount = taxCalculate.TaxAmount,
                        BaseAmount = SelectedItemDetail.PurchasePrice,
                        IsInclude = SelectedItemDetail.IsPurchasePriceWithTax,
                        GST = t.GST,
                    });
                    // Totals are recomputed after each added line.
                    EventCallBackFromPartialView();
                }
                else
                {
                    snackbar.Add("Item and Qty mandatory", Severity.Error);
                }
            }
        }

         

        #region Payments
        IOrderedEnumerable<BankDetails> SortedBanks { get; set; }
        BankDetails SelectedItemBank { get; set; }

        /// <summary>
        /// With no text, the payment mode decides: any mode other than "Cash" lists non-cash
        /// accounts in account-number order. Typed text always searches non-cash accounts by
        /// AccountNo, ignoring case.
        /// </summary>
        private async Task<IEnumerable<BankDetails>> SearchBanks(string value, CancellationToken token)
        {
            if (string.IsNullOrEmpty(value))
            {
                if (salesDTO.PaymentMode != "Cash")
                {
                    return SortedBanks.Where(x => x.BankName != "Cash");
                }
                else
                {
                    return SortedBanks.Where(x => x.BankName == "Cash");
                }
            }
            else
            {
                return SortedBanks.Where(x => x.BankName != "Cash")
                             .Where(x => x.AccountNo.Contains(value, StringComparison.InvariantCultureIgnoreCase));
            }
        }

        #endregion


        /// <summary>
        /// Rebuilds header totals from SalesItemDTOs: TaxableAmount sums NetAmount, TotalTax sums
        /// TaxAmount, and RoundOffCalculation receives their sum. For lines with NetAmount 100 and
        /// 50 and TaxAmount 18 and 9, TaxableAmount is 150, TotalTax is 27 and the value passed is
        /// 177. If RoundOffAmount came back as 0.40, TotalAmount would be 176.60 and RoudOffAmount
        /// -0.40.
        /// </summary>
        public void EventCallBackFromPartialView()
        {
            salesDTO.TaxableAmount = SalesItemDTOs.Sum(x => x.NetAmount);
            salesDTO.TotalTax = SalesItemDTOs.Sum(x => x.TaxAmount);
            var RoundOff = RoundOffCalculation.RoundOffCalculate(new RoundOffInput
            {
                IsRoundOff = salesDTO.IsRoundOff,
                Value = salesDTO.TaxableAmount + salesDTO.TotalTax
            });
            salesDTO.TotalAmount = salesDTO.TaxableAmount + salesDTO.TotalTax - RoundOff.RoundOffAmount;
            salesDTO.RoudOffAmount = -RoundOff.RoundOffAmount;
            salesDTO.TotalDiscount = salesDTO.TotalDiscount;
        }



        #region Notes
        IOrderedEnumerable<Notes> SortedNotes { get; set; }


        /// <summary>
        /// Typed text gives case-insensitive matches in list order; empty text gives every loaded
        /// note ordered by its text.
        /// </summary>
        private async Task<IEnumerable<Notes>> SearchNotes(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return Notes.Where(x => x.Note.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return Notes.OrderBy(x => x.Note).ToList();
        }
        #endregion

        #region Terms
        IOrderedEnumerable<TermsAndConditions> SortedTerms { get; set; }
        /// <summary>
        /// Searches the "Purchase Return" terms by Description, ignoring case; empty text lists all
        /// of them ordered by Description.
        /// </summary>
        private async Task<IEnumerable<TermsAndConditions>> SearchTerms(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return TermsAndConditions.Where(x => x.Description.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return TermsAndConditions.OrderBy(x => x.Description).ToList();
        }
        #endregion

        #region Signatures
        IOrderedEnumerable<Signatures> SortedSignatures { get; set; }
        /// <summary>
        /// Searches by the Signature text, ignoring case; unlike notes and terms, this list was not
        /// filtered by type when loaded.
        /// </summary>
        private async Task<IEnumerable<Signatures>> SearchSignatures(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return Signatures.Where(x => x.Signature.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return Signatures.OrderBy(x => x.Signature).ToList();
        }
        #endregion
    }
}
