/*
 * An enum with a single member, which takes the value 0.
 */
namespace NORDADEX.Shared.Enums
{
    public enum AdvanceEnum
    {
        CAV
    }
}
