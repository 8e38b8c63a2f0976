namespace NORDADEX.Shared.Models
{
    public class BatchMaster
    {
        public long Id { get; set; }
        public string BatchCode { get; set; }
    }
}
