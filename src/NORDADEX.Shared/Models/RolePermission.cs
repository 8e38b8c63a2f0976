namespace NORDADEX.Shared.Models
{
    // What the signed-in user's role may do: one flag a page or action.
    public class RolePermission
    {
        public long Id { get; set; }
        public bool Expenses { get; set; }
        public bool ExpensesEdit { get; set; }
        public bool ExpensesDelete { get; set; }
    }
}
