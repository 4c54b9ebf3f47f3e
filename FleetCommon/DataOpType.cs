/*
 * The operation applied to data items, sent as one byte.
 */
namespace FleetCommon
{
    public enum DataOpType : byte
    {
        Clear,
        Add,
        Delete,
        Change
    }
}
