/*
 * Dialog form for recording a payment to or from a customer or vendor. On start it loads settings,
 * customers, vendors and bank accounts over HTTP and sorts them for the autocomplete search
 * methods. When an existing payment id is passed in, it reloads that payment instead. As the user
 * types, the search methods filter those sorted lists, and DateChanged parses typed dates into the
 * model. On a valid submit the unused customer or vendor side is cleared and the dialog closes,
 * returning the model; Cancel closes it with no result.
 */
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.Models;
using NORDADEX.Shared.Models;
using NORDADEX.Shared.DTO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.Models;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Payments;

[Authorize]
public partial class AddPayment
{
    /// <summary>
    /// Set to true only in OnValidSubmit, just before the dialog closes.
    /// </summary>
    private bool success;

    /// <summary>
    /// Supplied by the MudBlazor dialog host that opened this component. Cancel and OnValidSubmit
    /// both close through it, so the component has to be shown as a dialog.
    /// </summary>
    [CascadingParameter]
    MudDialogInstance MudDialog { get; set; }

    /// <summary>
    /// Passed in by the caller. When PaymentsId is above zero, OnInitializedAsync replaces it with
    /// the stored payment.
    /// </summary>
    [Parameter]
    public PaymentInOutDTO model { get; set; } = new PaymentInOutDTO();
    [Parameter]
    public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
    [Inject]
    private HttpClientBase httpContext { get; set; }
    public List<CustomerDetail> customers { get; set; }
    public List<Vendor> vendors { get; set; }
    public List<BankDetails> banks { get; set; }

    private void Cancel()
    {
        MudDialog.Cancel();
    }
    /// <summary>
    /// Any CustomerOrVendor value other than exactly "Customer", null included, is handled as a
    /// vendor payment. Clearing the other side leaves only one party on the returned model.
    /// </summary>
    void OnValidSubmit(EditContext context)
    {
        if (model.CustomerOrVendor == "Customer")
        {
            model.Vendor = null;
            model.VendorId = null;
        }
        else
        {
            model.CustomerDetail = null;
            model.CustomerId = null;
        }

        success = true;
        StateHasChanged();
        // The caller receives the model as the dialog result data.
        MudDialog.Close(DialogResult.Ok(model));
    }
    protected override async Task OnInitializedAsync()
    {
        // The two lock flags are read before the fetch below can replace model with a server copy,
        // so they can be restored afterwards.
        bool customerdisable = false;
        bool customervendordisable = false;
        customerdisable = model.CustomerDisable;
        customervendordisable = model.CustomerOrVendorDisable;
        // Default date for a new payment; a payment loaded below brings its own date.
        model.PaymentDate = DateTime.Now;
        settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
        customers = (await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync"));
        vendors = (await httpContext.GetListItems<Vendor>("api/Vendor/GetListAsync"));
        settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
        if (customers != null)
        {
            SortedCustomers = customers.OrderBy(x => x.CustomerName);
        }
        if (vendors != null)
        {
            SortedVendors = vendors.OrderBy(x => x.Name);
        }
        banks = await httpContext.GetListItems<BankDetails>("api/BankDetails/GetListAsync");
        if (banks != null)
        {
            // Cash is kept out of the searchable list, and the remaining accounts are ordered by
            // account number rather than name.
            SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);
        }
        // The entry named Cash becomes the default bank choice; it is null when no such entry
        // exists.
        SelectedItemBank = banks.FirstOrDefault(x => x.BankName == "Cash");
        if (model.PaymentsId > 0)
        {
            model = await httpContext.GetItem<PaymentInOutDTO>("api/Payments/GetDataAsync/{id}".Replace("{id}", model.PaymentsId.ToString()));
        }
        // Only when a customer id was preset and both lock flags were set does the form resolve
        // that customer from the loaded list and restore the flags. An id not in the list leaves
        // CustomerDetail null.
        if (model.CustomerId > 0 && customerdisable && customervendordisable)
        {
            model.CustomerDetail = customers?.FirstOrDefault(x => x.Id == model.CustomerId);
            model.CustomerDisable = customerdisable;
            model.CustomerOrVendorDisable = customervendordisable;
        }
        this.StateHasChanged();
    }
    private IOrderedEnumerable<ExpenseCategory> SortedUsers { get; set; }
    private ExpenseCategory SelectedItemCategory { get; set; }

    private async Task<IEnumerable<ExpenseCategory>> SearchUsers(string value)
    {
        // if text is null or empty, show complete list
        if (string.IsNullOrEmpty(value))
        {
            return SortedUsers;
        }
        return SortedUsers.Where(x => x.CategoryName.Contains(value, StringComparison.InvariantCultureIgnoreCase));
    }
    private IOrderedEnumerable<Vendor> SortedVendors { get; set; }

    /// <summary>
    /// An empty query returns the whole sorted list. Otherwise it keeps names containing the text,
    /// ignoring case, so "ven" matches "Seven Stores".
    /// </summary>
    private async Task<IEnumerable<Vendor>> SearchVendors(string value, CancellationToken token)
    {
        if (string.IsNullOrEmpty(value))
        {
            return SortedVendors;
        }
        return SortedVendors.Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase));
    }

    private IOrderedEnumerable<CustomerDetail> SortedCustomers { get; set; }

    private async Task<IEnumerable<CustomerDetail>> SearchCustomers(string value, CancellationToken token)
    {
        if (string.IsNullOrEmpty(value))
        {
            return SortedCustomers;
        }
        return SortedCustomers.Where(x => x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase));
    }
    /// <summary>
    /// Accepts only the formats in Constants.DateFormats under the invariant culture; unparsable
    /// text leaves PaymentDate unchanged.
    /// </summary>
    public void DateChanged(string value)
    {
        var dates = DateTime.TryParseExact(value, NORDADEX.Shared.Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture,
                                                   System.Globalization.DateTimeStyles.None, out var date);
        if (dates)
            model.PaymentDate = date;
    }
    private IOrderedEnumerable<BankDetails> SortedBanks { get; set; }
    private BankDetails SelectedItemBank { get; set; }

    /// <summary>
    /// With no query, the result depends on the payment mode: anything but "Cash" yields the
    /// non-cash accounts. Typed text is matched against the account numbers of non-cash banks only.
    /// </summary>
    private async Task<IEnumerable<BankDetails>> SearchBanks(string value, CancellationToken token)
    {
        if (string.IsNullOrEmpty(value))
        {
            if (model.PaymentMethodDTO.PaymentMode != "Cash")
                return SortedBanks.Where(x => x.BankName != "Cash");
            else
                return SortedBanks.Where(x => x.BankName == "Cash");
        }
        return SortedBanks.Where(x => x.BankName != "Cash").Where(x => x.AccountNo.Contains(value, StringComparison.InvariantCultureIgnoreCase));
    }
}
