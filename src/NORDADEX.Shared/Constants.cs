/*
 * Four date text patterns: day-first with slashes or dashes, and year-first.
 */
namespace NORDADEX.Shared
{
    public static class Constants
    {
        public static readonly string[] DateFormats = { "dd/MM/yyyy", "d/M/yyyy", "dd-MM-yyyy", "yyyy-MM-dd" };
    }
}
