/*
 * The severity of a log record, sent as one byte whose value follows member order.
 */
namespace FleetCommon
{
    public enum LogLevel : byte
    {
        Error,
        Warn,
        Info
    }
}
