namespace NORDADEX.Shared.Models
{
    public class UserDetails
    {
        public long Id { get; set; }
    }
}
