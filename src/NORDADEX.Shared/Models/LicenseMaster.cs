namespace NORDADEX.Shared.Models
{
    public class LicenseMaster
    {
        public long Id { get; set; }
        public string EncryptA { get; set; }
        public DateTime? EncryptB { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
