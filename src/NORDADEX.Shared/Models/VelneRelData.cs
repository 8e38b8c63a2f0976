namespace NORDADEX.Shared.Models
{
    // A release record: what the release notes timeline shows.
    public class VelneRelData
    {
        public long Id { get; set; }
        public string VersionNo { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
