/*
 * The command byte of each message, which FleetMessage.Create maps back to a class. Member order
 * fixes the byte values.
 */
namespace FleetCommon
{
    public enum FleetCommandType : byte
    {
        SimpleMessage,
        Log2Client,
        Data,
        CreateNetwork,
        DeleteNetwork,
        StartNetwork,
        StopNetwork,
        GetNetworkSettings,
        SetNetworkSettings,
        QueryNetworkSettings,
        CallBack
    }
}
