/*
 * Records a payment against a sale in a Blazor page. On initialization it loads settings and the
 * bank account list from the API, keeps the non-"Cash" accounts sorted by account number for the
 * bank search, and preselects the "Cash" entry. Submit validates the MudForm, posts the sales
 * model, and then navigates to the sales index. The nested FluentValidation validators expose
 * ValidateValue delegates that check a single named property and return its error messages.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Sales.Sales
{
	public partial class AddPayment
	{
		private MudForm form;

		private bool open = false;
		private Anchor anchor;
		private string width;
		private string height;
		private bool _sortNameByLength;
		private bool isVisible;

		[Inject] private HttpClientBase httpContext { get; set; }

		[Inject] private NavigationManager NavigationHelper { get; set; }

		[Parameter] public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

		[Parameter] public SalesDTO model { get; set; } = new SalesDTO();

		private ColumnBoxFluentValidator orderValidator = new ColumnBoxFluentValidator();
		private ColumnBoxModelFluentValidator orderDetailsValidator = new ColumnBoxModelFluentValidator();

		[Inject] private ISnackbar Snackbar { get; set; }

		private string Category { get; set; }

		private async Task Submit()
		{
			// Validation must finish before IsValid is read, because IsValid reflects the latest
			// validation run.
			await form.Validate();

			if (form.IsValid)
			{
				await httpContext.PostItem<SalesDTO>(model, "api/Sales/AddPaymentAsync");
				// The true argument forces a full browser load of the index page rather than
				// client-side routing.
				NavigationHelper.NavigateTo("/sales/sales/index", true);
				Snackbar.Add("Submited!", MudBlazor.Severity.Info);
				StateHasChanged();
			}
		}

		private void OpenDrawer(Anchor anchor)
		{
			open = true;
			this.anchor = anchor;

			if (anchor == Anchor.End)
			{
				width = "400px";
				height = "100%";
			}
		}

		public List<BankDetails> banks { get; set; } = new();

		protected override async Task OnInitializedAsync()
		{
			// The flag is raised before both requests run and cleared only after they return.
			isVisible = true;
			settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
			banks = await httpContext.GetListItems<BankDetails>("api/BankDetails/GetListAsync");
			if (banks != null)
				SortedBanks = banks.Where(x=> x.BankName != "Cash").OrderBy(x => x.AccountNo);
			SelectedItemBank = banks.FirstOrDefault(x => x.BankName == "Cash");
			isVisible = false;
			StateHasChanged();
		}

		IOrderedEnumerable<BankDetails> SortedBanks { get; set; }
		BankDetails SelectedItemBank { get; set; }
		/// <summary>
		/// An empty search returns the list filtered by the model's payment mode. Otherwise it
		/// returns a case-insensitive substring match on AccountNo, so "ab" matches "XAB12".
		/// </summary>
		private async Task<IEnumerable<BankDetails>?> SearchBanks(string value, CancellationToken token)
		{
			// if text is null or empty, show complete list
			if (string.IsNullOrEmpty(value))
				if(model.PaymentMethodDTO.PaymentMode != "Cash")
					return SortedBanks.Where(x => x.BankName != "Cash");
				else
					return SortedBanks.Where(x => x.BankName == "Cash");
			return SortedBanks.Where(x => x.BankName != "Cash" && x.AccountNo.Contains(value, StringComparison.InvariantCultureIgnoreCase));
		}

		public class ColumnBoxFluentValidator : AbstractValidator<MaterialDto>
		{
			public ColumnBoxFluentValidator()
			{
				RuleFor(x => x.MaterialName).NotEmpty().Length(1, 25);
				RuleFor(x => x.Rate).NotEmpty();
				// Every OrderDetails element is checked with the detail-level rules, so an error
				// in any one line makes the whole material invalid.
				RuleForEach(x => x.OrderDetails).SetValidator(new ColumnBoxModelFluentValidator());
			}

			public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
			{
				// IncludeProperties limits the run to rules for the named property, so a single
				// field's check never reports errors from other fields.
				var result = await ValidateAsync(ValidationContext<MaterialDto>.CreateWithOptions((MaterialDto)model, x => x.IncludeProperties(propertyName)));
				if (result.IsValid)
					return Array.Empty<string>();
				return result.Errors.Select(e => e.ErrorMessage);
			};
		}

		public class ColumnBoxModelFluentValidator : AbstractValidator<ColumnBoxDetailsModel>
		{
			public ColumnBoxModelFluentValidator()
			{
				RuleFor(x => x.Description).NotEmpty().Length(1, 100);
				// Both bounds are exclusive: 0 and 999 fail, while 0.5 and 998.9 pass.
				RuleFor(x => x.Qty).GreaterThan(0m).LessThan(999m);
			}

			public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
			{
				var result = await ValidateAsync(ValidationContext<ColumnBoxDetailsModel>.CreateWithOptions((ColumnBoxDetailsModel)model, x => x.IncludeProperties(propertyName)));
				if (result.IsValid)
					return Array.Empty<string>();
				return result.Errors.Select(e => e.ErrorMessage);
			};
		}
	}
}
