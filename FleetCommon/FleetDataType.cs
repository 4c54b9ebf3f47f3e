/*
 * The kind of a FleetData message, sent as its first body byte.
 */
namespace FleetCommon
{
    public enum FleetDataType : byte
    {
        NetworkList,
        NetworkSettings,
        NewNetworkSettings
    }
}
