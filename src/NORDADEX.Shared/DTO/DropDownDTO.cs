/*
 * Pairs a numeric key with the text shown for it in a pick list.
 */
namespace NORDADEX.Shared.DTO
{
    public class DropDownDTO
    {
        public long Value { get; set; }
        public string Text { get; set; }
    }
}
