namespace NORDADEX.Shared.DTO
{
    public class ApplicationDTO
    {
        public bool CustomerAccountTypeDisable { get; set; }
    }
}
