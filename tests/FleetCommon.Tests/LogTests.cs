/*
 * Pins the text Log.typeString gives for each LogType, which the log window filters on. VoicePTT
 * is the only one taken from resources rather than a fixed string.
 */
using Xunit;

namespace FleetCommon.Tests
{
    public class LogTests
    {
        [Fact]
        public void TypeStringsAreTheOnesTheLogWindowFiltersOn()
        {
            Assert.Equal("General", Log.typeString(LogType.General));
            Assert.Equal("GPS", Log.typeString(LogType.GPS));
            Assert.Equal("Text", Log.typeString(LogType.Text));
            Assert.Equal("Video", Log.typeString(LogType.Video));
            Assert.Equal("Voice", Log.typeString(LogType.Voice));
            Assert.Equal(Properties.Resources.LOG_VOICE_PTT, Log.typeString(LogType.VoicePTT));
            Assert.Equal("System", Log.typeString(LogType.System));
        }
    }
}
