using MudBlazor;

namespace NORDADEX.Client
{
    // Icons the pages share.
    public static class CommonConstant
    {
        public const string Delete = Icons.Material.Filled.Delete;
    }
}
