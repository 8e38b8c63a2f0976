namespace NORDADEX.Shared.Models
{
    public class TermsAndConditions
    {
        public string Description { get; set; }
        public string Type { get; set; }
    }
}
