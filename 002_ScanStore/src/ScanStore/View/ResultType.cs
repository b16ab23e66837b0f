/*
 * Kinds of result; Target, Setup and Traverse implicitly take the values 2, 3 and 4.
 */
namespace ScanStore.View
{
    public enum ResultType
    {
        Image = 0,
        RangeScan = 1,
        Target,
        Setup,
        Traverse,
    }
}
