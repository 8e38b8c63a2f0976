/*
 * One permission row for a role, keyed by RoleId, with a boolean for each page or action across
 * advances, discounts, monthly invoices, quotations, expenses, customers, vendors, items, godowns,
 * suppliers, site locations, inwards, company stock, payments and godown requests.
 */
namespace NORDADEX.Shared.Models
{
    // What the signed-in user's role may do: one flag a page or action.
    public class RolePermission
    {
        public long Id { get; set; }
        public long RoleId { get; set; }
        /// <summary>
        /// Every flag defaults to false, so a new row grants nothing until each flag is set.
        /// </summary>
        public bool AdvanceEdit { get; set; }
        public bool AdvanceDelete { get; set; }
        public bool AdvanceReport { get; set; }
        public bool DiscountEdit { get; set; }
        public bool DiscountDelete { get; set; }
        public bool DiscountReport { get; set; }
        /// <summary>
        /// Monthly invoices and monthly GST invoices each get a separate generator flag and a
        /// separate pending-list flag.
        /// </summary>
        public bool MonthlyInvoiceGenerator { get; set; }
        public bool MonthlyInvoicePendingList { get; set; }
        public bool MonthlyGSTInvoiceGenerator { get; set; }
        public bool MonthlyGSTInvoicePendingList { get; set; }
        public bool QuotationAdd { get; set; }
        public bool QuotationDelete { get; set; }
        public bool QuotationPrint { get; set; }
        public bool Expenses { get; set; }
        public bool ExpensesEdit { get; set; }
        public bool ExpensesDelete { get; set; }
        /// <summary>
        /// Flags with no verb (Expenses, Customers, Vendors, Payments) stand beside separate Edit
        /// and Delete flags, so each right is granted on its own.
        /// </summary>
        public bool Customers { get; set; }
        public bool CustomerEdit { get; set; }
        public bool CustomerSites { get; set; }
        public bool CustomerDelete { get; set; }
        public bool Vendors { get; set; }
        public bool VendorEdit { get; set; }
        public bool VendorDelete { get; set; }
        public bool ItemAdd { get; set; }
        public bool ItemEdit { get; set; }
        public bool ItemDelete { get; set; }
        public bool GodownAdd { get; set; }
        public bool GodownEdit { get; set; }
        public bool GodownDelete { get; set; }
        public bool SupplierAdd { get; set; }
        public bool SupplierEdit { get; set; }
        public bool SupplierDelete { get; set; }
        public bool SiteLocationAdd { get; set; }
        public bool SiteLocationEdit { get; set; }
        public bool SiteLocationDelete { get; set; }
        /// <summary>
        /// Adding inwards is split into monthly and bulk, each with its own flag.
        /// </summary>
        public bool InwardAddMonthly { get; set; }
        public bool InwardAddBulk { get; set; }
        public bool InwardEdit { get; set; }
        public bool InwardDelete { get; set; }
        public bool InwardReport { get; set; }
        public bool CompanyStockAdd { get; set; }
        public bool CompanyStockEdit { get; set; }
        public bool CompanyStockDelete { get; set; }
        public bool CompanyStockReport { get; set; }
        public bool Payments { get; set; }
        public bool PaymentEdit { get; set; }
        public bool PaymentDelete { get; set; }
        /// <summary>
        /// Godown purchase requests and godown-to-godown requests each have add, edit and delete
        /// rights but no report right.
        /// </summary>
        public bool GodownPurchaseRequestAdd { get; set; }
        public bool GodownPurchaseRequestEdit { get; set; }
        public bool GodownPurchaseRequestDelete { get; set; }
        public bool GodownToGownRequestAdd { get; set; }
        public bool GodownToGownRequestEdit { get; set; }
        public bool GodownToGownRequestDelete { get; set; }
    }
}
