namespace NORDADEX.Shared.Models
{
    public class ProformaDetails
    {
        public long Id { get; set; }
    }
}
