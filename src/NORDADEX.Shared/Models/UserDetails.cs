/*
 * A stored user with a name, email, password fields, a role key beside its Roles reference, and
 * active and deleted flags; unlike UserDetailsDto it has no validation attributes.
 */
namespace NORDADEX.Shared.Models
{
    public class UserDetails
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public string OldPassword { get; set; }
        public long RoleId { get; set; }
        public Roles Roles { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }
}
