/*
 * No values are given, so Pending is 0, Paid 1, Cancelled 2 and PartialPaid 3.
 */
namespace NORDADEX.Shared.Enum
{
    public enum PaymentStatusEnum
    {
        Pending,
        Paid,
        Cancelled,
        PartialPaid
    }
}
