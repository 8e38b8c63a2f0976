/*
 * Drives a page for entering a new purchase. When no id is supplied, it loads vendors, item
 * categories, items, bank accounts, purchase-type notes and terms, and signatures through the
 * injected HTTP client. The user picks a vendor and optionally a category, which narrows the item
 * list. Each item and quantity is turned into a taxed line, after which
 * EventCallBackFromPartialView recomputes the header totals and round-off. Submit sets the draft,
 * invoice and print flags, attaches the lines and posts them; when printing, it fetches the report
 * for the saved record and opens it through JavaScript, then navigates back to the purchase index.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using System.Linq.Expressions;
using System.Net.Http;
using NORDADEX.Client.Services;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Purchase.Purchase
{
    public partial class AddOrUpdate
    {


        /// <summary>
        /// Set true before network work and reset to false afterwards, including when
        /// initialisation fails.
        /// </summary>
        public bool isVisible;
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
                        {
             

 new BreadcrumbItem("Home", href: "#", icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),new BreadcrumbItem("Purchase", href: "#", icon:"<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>"),
                        };
        /// <summary>
        /// Only a null or empty id makes OnInitializedAsync load lookup data; with a value, that
        /// method fetches nothing.
        /// </summary>
        [Parameter] public string id { get; set; }

        /// <summary>
        /// Header DTO that collects the vendor, payment fields, computed totals, status flags and,
        /// on submit, the line items.
        /// </summary>
        [Parameter] public PurhcaseDTO salesDTO { get; set; } = new PurhcaseDTO();
        public List<Vendor> vendor = new List<Vendor>();
        private List<ItemCategory> ItemCategories = new List<ItemCategory>();
        private List<ItemDetails> ItemDetails = new List<ItemDetails>();
        /// <summary>
        /// Item list that ItemSearch reads; it is narrowed by category selection.
        /// </summary>
        private List<ItemDetails> tempItemDetails = new List<ItemDetails>();
        /// <summary>
        /// Lines built by AddItem; they are summed into the header totals and assigned to the DTO
        /// just before posting.
        /// </summary>
        private List<PurhcaseItemDTO> SalesItemDTOs = new List<PurhcaseItemDTO>();
        public List<BankDetails> banks { get; set; } = new List<BankDetails>();
        public List<Notes> Notes { get; set; } = new List<Notes>();
        public List<TermsAndConditions> TermsAndConditions { get; set; } = new List<TermsAndConditions>();
        public List<Signatures> Signatures { get; set; } = new List<Signatures>();
        private ItemCategory? SelectedItemCategory { get; set; }
        private ItemDetails? SelectedItemDetail { get; set; }
        /// <summary>
        /// Quantity for the next line; AddItem rejects values of zero or below.
        /// </summary>
        private decimal Qty {  get; set; }

        
        #region override  
        protected override async Task OnInitializedAsync()
        {
            try
            {
                isVisible = true;
                if (string.IsNullOrEmpty(id))
                {
                    salesDTO.InvoiceDate = DateTime.Now;
                    salesDTO.DueDate = DateTime.Now;
                    vendor = await httpContext.GetListItems<Vendor>("api/Vendor/GetListAsync");

                    ItemCategories = await httpContext.GetListItems<ItemCategory>("api/ItemCategory/GetListAsync");

                    // A synthetic "All" category with Id 0; ordering by Id then places it ahead of
                    // every category with a positive Id, and both category handlers treat it as
                    // "no filter".
                    ItemCategories.Add(new ItemCategory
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

                    ItemCategories = ItemCategories.OrderBy(x => x.Id).ToList();

                    ItemDetails = await httpContext.GetListItems<ItemDetails>("api/ItemDetails/GetListAsync");

                    // Shares the same list instance as ItemDetails, not a copy, until a category
                    // change assigns a new filtered list.
                    tempItemDetails = ItemDetails;

                    banks = await httpContext.GetListItems<BankDetails>("api/BankDetails/GetListAsync");

                    if(banks!=null)
                    {
                        // Non-cash accounts ordered by account number; this is the source that
                        // SearchBanks filters.
                        SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);


                    }

                    // Preselects the account named "Cash" as the default bank.
                    SelectedItemBank = banks.FirstOrDefault(x => x.BankName == "Cash");

                    Notes = await httpContext.GetListItems<Notes>("api/Notes/GetListAsync");

                    // Notes and terms are fetched in full and filtered to the "Purchase" type on
                    // the client.
                    Notes = Notes.Where(x => x.Type == "Purchase").ToList();

                    TermsAndConditions = await httpContext.GetListItems<TermsAndConditions>("api/TermsAndConditions/GetListAsync");

                    TermsAndConditions = TermsAndConditions.Where(x => x.Type == "Purchase").ToList();

                    Signatures = await httpContext.GetListItems<Signatures>("api/Signatures/GetListAsync");
                }
                StateHasChanged();

                isVisible = false;
                return;
            }
            catch (Exception ex)
            {
                // Any exception during loading is shown as a snackbar message; lists already
                // loaded before the failure keep their values.
                isVisible = false;
                snackbar.Add(ex.Message, Severity.Error);
            }

        }


        /// <summary>
        /// i = 1 saves a draft, i = 2 creates an invoice and prints it, i = 3 creates an invoice
        /// without printing; any other value leaves the three flags as they were.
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

            salesDTO.PurhcaseItemDTOs = SalesItemDTOs;

            var res = await httpContext.PostItem(salesDTO, "api/Purchase/AddAsync");
            if (salesDTO.IsPrint)
            {
                // The post response is read as the saved PurchaseDetails, whose Id selects the
                // report to print.
                var salesDetail = JsonConvert.DeserializeObject<PurchaseDetails>(res.ToString());
                await ReportAsync(salesDetail);
                NavigationHelper.NavigateTo("/purchase/purchase/index");
            }
            else
            {
                isVisible = false;
                StateHasChanged();
                NavigationHelper.NavigateTo("/purchase/purchase/index");
            }
        }




        #endregion override  

        #region Print

        [Inject] private IJSRuntime JS { get; set; }

        /// <summary>
        /// Requests the report for the record's Id, receives a file name and bytes, and passes them
        /// base64-encoded to the jsOpenIntoNewTab JavaScript function.
        /// </summary>
        public async Task ReportAsync(PurchaseDetails e)
        {
            isVisible = true;
            var data = await httpContext.GetItem<HttpFileDTO>("api/Purchase/ReportAsync/{id}".Replace("{id}", e.Id.ToString()));
            isVisible = false;
            StateHasChanged();
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", new object[] { data.FileName, Convert.ToBase64String(data.FileData) });
        }

        #endregion Print


        #region Customer Drop Down

        private async void OnValidSubmit(EditContext context)
        {
        }

        /// <summary>
        /// Recomputes the header totals from the current lines, reading IsRoundOff at the time of
        /// the call.
        /// </summary>
        public void FormClick()
        {
            EventCallBackFromPartialView();

        }

        /// <summary>
        /// A null selection clears VendorId to 0 and stores null as the vendor.
        /// </summary>
        private async Task CustomerHasChanged(Vendor customerDetail)
        {
            salesDTO.Vendor = customerDetail;
            salesDTO.VendorId = customerDetail?.Id ?? 0;

        }

        /// <summary>
        /// Matches the text against the name or phone number without regard to case and sorts the
        /// results by name; blank input returns every vendor sorted by name.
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
        /// Resets to a placeholder vendor with Id 0 instead of null.
        /// </summary>
        private async Task ClearCustomerHasChanged()
        {
            isVisible = true;
            StateHasChanged();
            salesDTO.VendorId = 0;
            salesDTO.Vendor = new Vendor
            {
                Id = 0,
                Name = "-SELECT-"
            };
            isVisible = false;
            StateHasChanged();
        }




        #endregion Customer Drop Down

        #region ItemCategory

        /// <summary>
        /// The selected item is cleared because it may not belong to the new category. A category
        /// with Id 3 keeps only items whose ItemCategory.Id is 3; null or the "All" entry (Id 0)
        /// restores a copy of the full item list.
        /// </summary>
        private async Task ItemCategoryHasChanged(ItemCategory itemCategory)
        {
             SelectedItemCategory = itemCategory;
           SelectedItemDetail = null;
            if (itemCategory?.Id > 0) tempItemDetails = ItemDetails.Where(x => x.ItemCategory.Id == itemCategory.Id).ToList();
            else tempItemDetails = ItemDetails.ToList();

        }

        private async Task<IEnumerable<ItemCategory>> ItemCategorySearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Matches are returned in list order; only the blank-input path sorts by name.
                return ItemCategories.Where(x => x.CategoryName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return ItemCategories.OrderBy(x => x.CategoryName).ToList();
        }



        private async Task ClearItemCategoryHasChanged()
        {
            isVisible = true;
            StateHasChanged();
            // Reselects the "All" entry that initialisation added.
            SelectedItemCategory = ItemCategories.FirstOrDefault(x => x.Id == 0);

            isVisible = false;
            StateHasChanged();
        }

        #endregion ItemCategory

        #region ItemDetails

        private async Task ItemHasChanged(ItemDetails itemCategory)
        {
            SelectedItemDetail = itemCategory;
        }

        /// <summary>
        /// Searches tempItemDetails, so results respect the current category filter.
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
        /// <summary>
        /// With no item selected this does nothing; a selected item with Id or Qty at zero or below
        /// gives an error snackbar instead of a line.
        /// </summary>
        private async void AddItem()
        {
            if (SelectedItemDetail!=null)
            {
                if (SelectedItemDetail.Id > 0 && Qty > 0)
                {
                    var tax = SelectedItemDetail.Taxs;



      // Tax is derived from the item's purchase price, its GST rate, the quantity, and whether
      // that price already includes tax.
      var TaxAmount = TaxCalculation.TaxCalculate(new TaxAmountInput 
        { 
            IsInclude = SelectedItemDetail.IsPurchasePriceWithTax,
            BaseAmount = SelectedItemDetail.PurchasePrice,
            GST = tax.GST,
            Qty = Qty});

                    // NetAmount holds the pre-tax total and TaxAmount the tax; these two fields
                    // are what EventCallBackFromPartialView sums. Total adds them together, and
                    // AmountWithTax holds only CGST plus SGST.
                    SalesItemDTOs.Add(
                    new PurhcaseItemDTO()
                    {
                        TaxId = SelectedItemDetail.TaxId,
                        ItemId = SelectedItemDetail.Id,

                        PurchaseDetailId = salesDTO.Id,
                        ItemName = SelectedItemDetail.ItemName,
                        Quantity = Qty,
                        Amount = TaxAmount.BaseAmount,
                        AmountWithTax = TaxAmount.CGST + TaxAmount.SGST,
                        DiscountTotalAmount = 0,
                        Total = TaxAmount.TotalAmount + TaxAmount.TaxAmount,
                        NetAmount = TaxAmount.TotalAmount,
                        TaxAmount = TaxAmount.TaxAmount,
                        BaseAmount = SelectedItemDetail.PurchasePrice,
                        IsInclude = SelectedItemDetail.IsPurchasePriceWithTax,
                        GST = tax.GST
                    });

                    EventCallBackFromPartialView();




                }
                else snackbar.Add("Item and Qty mandatory", Severity.Error);
            }
        }

        /// <summary>
        /// Sums NetAmount into TaxableAmount and TaxAmount into TotalTax, then asks
        /// RoundOffCalculation for an adjustment to their sum. For example, if it returns 0.40 for
        /// a value of 118.40, TotalAmount becomes 118.00 and RoudOffAmount is stored as -0.40.
        /// </summary>
        public void EventCallBackFromPartialView()
        {
            salesDTO.TaxableAmount = SalesItemDTOs.Sum(x => x.NetAmount);
            salesDTO.TotalTax = SalesItemDTOs.Sum(x => x.TaxAmount);
            var roundOffAmount = RoundOffCalculation.RoundOffCalculate(new RoundOffInput
            {
                IsRoundOff = salesDTO.IsRoundOff,
                Value = salesDTO.TaxableAmount + salesDTO.TotalTax
            }).RoundOffAmount;
            salesDTO.TotalAmount = salesDTO.TaxableAmount + salesDTO.TotalTax - roundOffAmount;
            salesDTO.RoudOffAmount = -roundOffAmount;
        }



        #endregion ItemDetails

        #region Bank Details

        /// <summary>
        /// Assigned only during initialisation, and only when the bank list is not null.
        /// </summary>
        private IOrderedEnumerable<BankDetails> SortedBanks { get; set; }

        private BankDetails SelectedItemBank { get; set; }

        /// <summary>
        /// With empty input, the result depends on PaymentMode. With text, it returns non-cash
        /// accounts whose account number contains the text, ignoring case.
        /// </summary>
        private async Task<IEnumerable<BankDetails>> SearchBanks(string value, CancellationToken token)
        {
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

        #endregion Bank Details



        #region Notes

        /// <summary>
        /// Searches by note text, ignoring case; blank input returns all purchase notes sorted by
        /// text.
        /// </summary>
        private async Task<IEnumerable<Notes>> SearchNotes(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return Notes.Where(x => x.Note.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return Notes.OrderBy(x => x.Note).ToList();
        }

        /// <summary>
        /// Same pattern as SearchNotes, applied to the term description.
        /// </summary>
        private async Task<IEnumerable<TermsAndConditions>> SearchTerms(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return TermsAndConditions.Where(x => x.Description.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return TermsAndConditions.OrderBy(x => x.Description).ToList();
        }

        #endregion Notes


        #region Signature

        /// <summary>
        /// Matches on the Signature text, ignoring case; blank input returns every signature sorted
        /// by that text.
        /// </summary>
        private async Task<IEnumerable<Signatures>> SearchSignatures(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return Signatures.Where(x => x.Signature.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return Signatures.OrderBy(x => x.Signature).ToList();
        }

        #endregion Signature

        #region Inject

        [Inject] private ILocalStorage _localStorage { get; set; }

        [Inject] private ISnackbar snackbar { get; set; }

        [Inject] private IDialogService _dialogService { get; set; }

        [Inject] private NavigationManager NavigationHelper { get; set; }

        /// <summary>
        /// Client wrapper through which every API call in this page goes (GetListItems, GetItem and
        /// PostItem).
        /// </summary>
        [Inject] private HttpClientBase httpContext { get; set; }

        #endregion Inject

    }

}
