/*
 * Loads one proforma by the route id and lets the user edit its customer, line items and totals,
 * then posts it back. OnInitializedAsync fetches the proforma and each lookup list in turn. The
 * search methods filter those in-memory lists for autocomplete boxes, and AddItem appends
 * tax-calculated lines to ProformaItemDTOs. EventCallBackFromPartialView derives the header totals
 * from that list and runs after loading, after each added line and on FormClick. Submit sets the
 * draft, invoice and print flags from its argument, copies the line list into proformaDTO, posts
 * it, optionally opens the report, then returns to the index page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Proforma.Proforma;

[Authorize]
[Route("/proforma/proforma/addorupdate/{id}")]
public partial class Update
{
    private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
    {
        new BreadcrumbItem("Home",
            href: "#",
            disabled: false,
            icon: Icons.Material.Filled.Home),
        new BreadcrumbItem("Transaction",
            href: "#",
            disabled: false,
            icon: Icons.Material.Filled.Inventory),
        new BreadcrumbItem("Proforma",
            href: "#",
            disabled: false,
            icon: Icons.Material.Filled.Inventory2),
    };

    [Inject] private ILocalStorage _localStorage { get; set; }
    [Inject] private ISnackbar snackbar { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    [Inject] private NavigationManager NavigationHelper { get; set; }
    [Inject] private HttpClientBase httpContext { get; set; }

    /// <summary>
    /// Route value that OnInitializedAsync splices into the URL as it is, so "15" gives
    /// api/Proforma/GetAsync/15.
    /// </summary>
    [Parameter] public string id { get; set; }

    /// <summary>
    /// Replaced wholesale by the fetched proforma during initialization, so a value passed in by a
    /// parent does not survive loading.
    /// </summary>
    [Parameter] public ProformaDTO proformaDTO { get; set; } = new();

    public List<CustomerDetail> customerDetails = new();
    private List<ItemCategory> ItemCategories = new();
    private List<ItemDetails> ItemDetails = new();
    /// <summary>
    /// Item list the item search draws from; it starts as the same list object as ItemDetails and
    /// becomes a filtered copy once a category is chosen.
    /// </summary>
    private List<ItemDetails> tempItemDetails = new();
    /// <summary>
    /// Working set of line items; totals are computed from it, and it is copied onto proformaDTO
    /// just before posting.
    /// </summary>
    private List<ProformaItemDTO> ProformaItemDTOs = new();
    public List<BankDetails> banks { get; set; } = new();
    public List<Notes> Notes { get; set; } = new();
    public List<TermsAndConditions> TermsAndConditions { get; set; } = new();
    public List<Signatures> Signatures { get; set; } = new();

    /// <summary>
    /// Busy flag raised while server calls run and lowered when they finish or fail.
    /// </summary>
    public bool isVisible = false;

    protected override async Task OnInitializedAsync()
    {
        // Calls run one after another; an exception at any step skips the rest, leaving the later
        // lists empty, and shows its message in the snackbar.
        try
        {
            isVisible = true;
            var data = await httpContext.GetItem<ProformaDTO>("api/Proforma/GetAsync/{id}".Replace("{id}", id));
            proformaDTO = data;
            ProformaItemDTOs = data.ProformaItemDTOs;

            customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");

            ItemCategories = await httpContext.GetListItems<ItemCategory>("api/ItemCategory/GetListAsync");
            // Synthetic "All" category with Id 0, which ItemCategoryHasChanged and
            // ClearItemCategoryHasChanged treat as no filter; sorting by Id puts it ahead of
            // positive Ids.
            ItemCategories.Add(new ItemCategory()
            {
                Id = 0,
                BranchId = 0,
                CategoryName = "All",
                CompanyId = 0,
                CreatedAt = DateTime.Now,
                CreatedBy = 0,
                Description = "",
                IsActive = true,
                IsDeleted = false
            });
            ItemCategories = ItemCategories.OrderBy(x => x.Id).ToList();
            ItemDetails = await httpContext.GetListItems<NORDADEX.Shared.Models.ItemDetails>("api/ItemDetails/GetListAsync");
            tempItemDetails = ItemDetails;
            banks = await httpContext.GetListItems<NORDADEX.Shared.Models.BankDetails>("api/BankDetails/GetListAsync");

            if (banks != null)
            {
                // Cash is kept out of the sorted list and picked separately below as the default
                // bank.
                SortedBanks = banks
                    .Where(x => x.BankName != "Cash")
                    .OrderBy(x => x.AccountNo);
            }

            SelectedItemBank = banks.FirstOrDefault(x => x.BankName == "Cash");

            Notes = await httpContext.GetListItems<NORDADEX.Shared.Models.Notes>("api/Notes/GetListAsync");
            // Only notes and terms whose Type is "Proform" are offered.
            Notes = Notes.Where(x => x.Type == "Proform").ToList();
            TermsAndConditions = await httpContext.GetListItems<NORDADEX.Shared.Models.TermsAndConditions>("api/TermsAndConditions/GetListAsync");
            TermsAndConditions = TermsAndConditions.Where(x => x.Type == "Proform").ToList();
            Signatures = await httpContext.GetListItems<NORDADEX.Shared.Models.Signatures>("api/Signatures/GetListAsync");
            // Recomputes the header totals from the loaded lines so they agree with the item list.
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
    /// 1)Save as draft-> Invoice status =False
    /// 2)Save and Print ->Invoice status =True
    /// 3)Save ->Invoice status =True
    /// </summary>
    private async void Submit(int i)
    {
        // Any value other than 1, 2 or 3 leaves the three flags as they were loaded, but the
        // proforma is still posted.
        isVisible = true;
        // 1)Save as draft-> Invoice status =False
        if (i == 1)
        {
            proformaDTO.IsDraft = true;
            proformaDTO.IsInvoice = false;
            proformaDTO.IsPrint = false;
        }
        //2)Save and Print ->Invoice status =True ->Print Status=True
        else if (i == 2)
        {
            proformaDTO.IsInvoice = true;
            proformaDTO.IsPrint = true;
            proformaDTO.IsDraft = false;
        }
        //3)Save ->Invoice status =True ->Print Status=False
        else if (i == 3)
        {
            proformaDTO.IsInvoice = true;
            proformaDTO.IsPrint = false;
            proformaDTO.IsDraft = false;
        }
        // Attaches the edited line list here so that the post carries any added lines.
        proformaDTO.ProformaItemDTOs = ProformaItemDTOs;
        try
        {
            // On failure the method returns early and stays on the page with the error shown.
            await httpContext.PostItem<ProformaDTO>(proformaDTO, "api/Proforma/UpdateAsync");
        }
        catch (Exception ex)
        {
            isVisible = false;
            snackbar.Add(ex.Message, Severity.Error);
            StateHasChanged();
            return;
        }

        // On the print path the report opens before the page navigates away; ReportAsync clears
        // the busy flag itself.
        if (proformaDTO.IsPrint)
        {
            await ReportAsync(proformaDTO);
            NavigationHelper.NavigateTo("/proforma/proforma/index",forceLoad:false,replace: false);
        }
        else
        {
            isVisible = false;
            StateHasChanged();
            NavigationHelper.NavigateTo("/proforma/proforma/index", forceLoad: false, replace: false);
        }
    }

    [Inject] IJSRuntime JS { get; set; }
    /// <summary>
    /// Fetches the generated report for the proforma's Id and passes its file name and
    /// base64-encoded bytes to the jsOpenIntoNewTab script function.
    /// </summary>
    public async Task ReportAsync(ProformaDTO e)
    {
        isVisible = true;
        var file = await httpContext.GetItem<HttpFileDTO>("api/ProformaSALES/ReportAsync/{id}".Replace("{id}", e.Id.ToString()));
        await JS.InvokeVoidAsync("jsOpenIntoNewTab", file.FileName, Convert.ToBase64String(file.FileData));
        await JS.InvokeVoidAsync("jsOpenIntoNewTab", file.FileName, Convert.ToBase64String(file.FileData));
        isVisible = false;
        StateHasChanged();
    }

    private async void OnValidSubmit(EditContext context)
    {
    }

    public void FormClick()
    {
        // Reruns the totals so that form edits such as the IsRoundOff choice show up in the header
        // amounts.
        EventCallBackFromPartialView();
    }

    #region SEARCH CUSTONER SECTION

    private async Task CustomerHasChanged(CustomerDetail customerDetail)
    {
        // A null selection clears the customer and sets CustomerId to 0.
        proformaDTO.CustomerDetail = customerDetail;
        proformaDTO.CustomerId = customerDetail?.Id ?? 0;
    }

    private async Task<IEnumerable<CustomerDetail>> CustomerSearch(string value, CancellationToken token)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            // Matches on customer name or contact person, ignoring case, and sorts by name; blank
            // input returns every customer sorted by name.
            var list = customerDetails.Where(x =>
                x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase) ||
                x.ContactPerson.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.CustomerName).ToList();

            return list.ToList();
        }
        else
            return customerDetails.OrderBy(x => x.CustomerName).ToList();
    }

    private async Task ClearCustomerHasChanged()
    {
        isVisible = true;
        StateHasChanged();
        proformaDTO.CustomerId = 0;
        // Uses a placeholder object instead of null, so CustomerDetail stays non-null after
        // clearing.
        proformaDTO.CustomerDetail = new CustomerDetail { Id = 0, CustomerName = "-SELECT-" };
        isVisible = false;
        StateHasChanged();
    }

    #endregion

    #region SEARCH ITEM SECTION

    private ItemCategory SelectedItemCategory { get; set; }

    private ItemDetails SelectedItemDetail { get; set; }

    /// <summary>
    /// Quantity used by the next AddItem; it is not reset after a line is added.
    /// </summary>
    private decimal Qty { get; set; } = 0;

    private async Task ItemCategoryHasChanged(ItemCategory itemCategory)
    {
        SelectedItemCategory = itemCategory;
        // Clears the chosen item, since it may belong to a different category.
        SelectedItemDetail = null;
        // A null category or Id 0 ("All") restores the full list; a positive Id keeps only the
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

    private async Task<IEnumerable<ItemCategory>> ItemCategorySearch(string value, CancellationToken token)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            // Matches come back in list order, which is by Id; only the blank case sorts by name.
            return ItemCategories.Where(x =>
                x.CategoryName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
        }
        else
            return ItemCategories.OrderBy(x => x.CategoryName).ToList();
    }

    private async Task ClearItemCategoryHasChanged()
    {
        isVisible = true;
        StateHasChanged();
        // Selects the synthetic "All" entry added during initialization.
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
        if (!string.IsNullOrWhiteSpace(value))
        {
            // Searches only the category-filtered items in tempItemDetails.
            return tempItemDetails.Where(x => x.ItemName.Contains(value, StringComparison.InvariantCultureIgnoreCase))
                .ToList();
        }
        else
            return tempItemDetails.OrderBy(x => x.ItemName).ToList();
    }

    private async Task ClearItemHasChanged()
    {
    }

    #endregion

    #region CRUD

    private async void AddItem()
    {
        // With no selected item the call does nothing; with one, both a positive Id and a positive
        // Qty are required.
        if (SelectedItemDetail != null)
        {
            if (SelectedItemDetail.Id > 0 && Qty > 0)
            {
                var taxs = SelectedItemDetail.Taxs;
                var taxInput = new TaxAmountInput
                {
                    IsInclude = SelectedItemDetail.IsSellingPriceWithTax,
                    BaseAmount = SelectedItemDetail.SellingPrice,
                    GST = taxs.GST,
                    Qty = Qty
                };
                // The calculator works from the selling price, GST rate, quantity and whether the
                // price already includes tax.
                var TaxOutput = TaxCalculation.TaxCalculate(taxInput);
                // Each call appends a new line, so adding the same item twice gives two lines
                // rather than a larger quantity. NetAmount takes the calculator's TotalAmount, and
                // Total adds TaxAmount on top; NetAmount and TaxAmount feed the header totals.
                ProformaItemDTOs.Add(new ProformaItemDTO()
                {
                    TaxId = SelectedItemDetail.TaxId,
                    ItemId = SelectedItemDetail.Id,
                    ProformaDetailId = proformaDTO.Id,
                    ItemName = SelectedItemDetail.ItemName,
                    Quantity = Qty,
                    Amount = TaxOutput.BaseAmount,
                    AmountWithTax = TaxOutput.CGST + TaxOutput.SGST,
                    DiscountTotalAmount = 0,
                    Total = TaxOutput.TotalAmount + TaxOutput.TaxAmount,
                    NetAmount = TaxOutput.TotalAmount,
                    TaxAmount = TaxOutput.TaxAmount,
                    BaseAmount = SelectedItemDetail.SellingPrice,
                    IsInclude = SelectedItemDetail.IsSellingPriceWithTax,
                    GST = taxs.GST

                });
                EventCallBackFromPartialView();
            }
            else
                snackbar.Add("Item and Qty mandatory", Severity.Error);
        }
    }
    #endregion   
    private IOrderedEnumerable<BankDetails> SortedBanks { get; set; }
    private BankDetails SelectedItemBank { get; set; }
 
    public void EventCallBackFromPartialView()
    {
        // TaxableAmount sums each line's NetAmount and TotalTax sums each line's TaxAmount.
        proformaDTO.TaxableAmount = ProformaItemDTOs.Sum(x => x.NetAmount);
        proformaDTO.TotalTax = ProformaItemDTOs.Sum(x => x.TaxAmount);
        // For example, lines netting 100.00 with 18.40 tax give 118.40; if the helper returns 0.40
        // as RoundOffAmount, TotalAmount becomes 118.00 and RoudOffAmount is stored as -0.40.
        var RoundOffOutput = RoundOffCalculation.RoundOffCalculate(new() { IsRoundOff = proformaDTO.IsRoundOff, Value = (proformaDTO.TaxableAmount + proformaDTO.TotalTax) });
        var RoundOff = RoundOffOutput.RoundOffAmount;
        proformaDTO.TotalAmount = ((proformaDTO.TaxableAmount + proformaDTO.TotalTax) - (RoundOff));
        proformaDTO.RoudOffAmount = -RoundOff;
        proformaDTO.TotalDiscount = proformaDTO.TotalDiscount;
    }

    private IOrderedEnumerable<Notes> SortedNotes { get; set; }

    private async Task<IEnumerable<Notes>> SearchNotes(string value, CancellationToken token)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            // Matching ignores case and keeps list order; blank input returns all notes sorted by
            // text.
            return Notes.Where(x => x.Note.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
        }
        else
            return Notes.OrderBy(x => x.Note).ToList();
    }


    private IOrderedEnumerable<TermsAndConditions> SortedTerms { get; set; }

    private async Task<IEnumerable<TermsAndConditions>> SearchTerms(string value, CancellationToken token)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            // Same pattern over the term descriptions: matches keep list order, and blank input
            // sorts by description.
            return TermsAndConditions
                .Where(x => x.Description.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
        }
        else
            return TermsAndConditions.OrderBy(x => x.Description).ToList();
    }

    private IOrderedEnumerable<Signatures> SortedSignatures { get; set; }

    private async Task<IEnumerable<Signatures>> SearchSignatures(string value, CancellationToken token)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            // Same pattern over the signature text: matches keep list order, and blank input sorts
            // alphabetically.
            return Signatures.Where(x => x.Signature.Contains(value, StringComparison.InvariantCultureIgnoreCase))
                .ToList();
        }
        else
            return Signatures.OrderBy(x => x.Signature).ToList();
    }
}
