namespace NORDADEX.Shared.Models
{
    public class Notes
    {
        public string Note { get; set; }
        public string Type { get; set; }
    }
}
