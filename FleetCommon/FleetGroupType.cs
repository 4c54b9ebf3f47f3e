/*
 * The kind of a network group, sent as one byte.
 */
namespace FleetCommon
{
    public enum FleetGroupType : byte
    {
        Custom
    }
}
