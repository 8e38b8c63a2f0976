namespace NORDADEX.Shared.Models
{
    // What the signed-in user's role may do: one flag a page or action.
    public class RolePermission
    {
        public long Id { get; set; }
        public long RoleId { get; set; }
        public bool Expenses { get; set; }
        public bool ExpensesEdit { get; set; }
        public bool ExpensesDelete { get; set; }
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
        public bool GodownPurchaseRequestAdd { get; set; }
        public bool GodownPurchaseRequestEdit { get; set; }
        public bool GodownPurchaseRequestDelete { get; set; }
        public bool GodownToGownRequestAdd { get; set; }
        public bool GodownToGownRequestEdit { get; set; }
        public bool GodownToGownRequestDelete { get; set; }
    }
}
