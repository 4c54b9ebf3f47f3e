/*
 * A request that sends a network followed by its settings. The parameterless constructor gives
 * ReadBody empty objects to fill, which is what FleetMessage.Create uses. The base part is read
 * first, so the reader reaches the settings at the right place.
 */
using System.IO;

namespace FleetCommon
{
    /// <summary>
    /// Saves a network's name, ports and settings on the server.
    /// </summary>
    public class NetworkSetSettingsRequest : NetworkRequest
    {
        public NetworkSetSettingsRequest() : this(new FleetNetwork(), new NetworkSettings())
        {
        }

        public NetworkSetSettingsRequest(FleetNetwork network, NetworkSettings settings) : base(FleetCommandType.SetNetworkSettings, network)
        {
            Settings = settings;
        }

        public NetworkSettings Settings { get; private set; }

        protected override void WriteBody(BinaryWriter writer)
        {
            base.WriteBody(writer);
            // The op is passed on but doesn't change what NetworkSettings writes.
            Settings.Write(writer, DataOpType.Change);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            base.ReadBody(reader);
            Settings.Read(reader, DataOpType.Change);
        }
    }
}
