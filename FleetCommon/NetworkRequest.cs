using System.IO;

namespace FleetCommon
{
    /// <summary>
    /// A request about one network: create, delete, start, stop, or get its settings.
    /// </summary>
    public class NetworkRequest : FleetMessage
    {
        public NetworkRequest(FleetCommandType commandType, FleetNetwork network) : base(commandType)
        {
            Network = network;
        }

        public FleetNetwork Network { get; private set; }

        protected override void WriteBody(BinaryWriter writer)
        {
            Network.Write(writer, DataOpType.Add);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            Network.Read(reader, DataOpType.Add);
        }
    }
}
