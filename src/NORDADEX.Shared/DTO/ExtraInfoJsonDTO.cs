namespace NORDADEX.Shared.DTO
{
    // A scaffolding line of an outward.
    public class ExtraInfoJsonDTO
    {
        public string Info1 { get; set; }
        public string Info2 { get; set; }
        public string Info3 { get; set; }
        public decimal Amount { get; set; }
    }
}
