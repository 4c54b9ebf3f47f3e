/*
 * The subject of a log record, sent as one byte.
 */
namespace FleetCommon
{
    public enum LogType : byte
    {
        System,
        General,
        GPS,
        Text,
        Video,
        Voice,
        VoicePTT
    }
}
