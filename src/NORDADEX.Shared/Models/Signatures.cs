namespace NORDADEX.Shared.Models
{
    public class Signatures
    {
        public string Signature { get; set; }
    }
}
