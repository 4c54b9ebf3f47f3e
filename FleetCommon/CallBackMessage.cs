using System;
using System.IO;

namespace FleetCommon
{
    /// <summary>
    /// A request that carries an id: the call-back, which the server echoes once it has handled all sent before it,
    /// and the query for a new network's settings.
    /// </summary>
    public class CallBackMessage : FleetMessage
    {
        public CallBackMessage(Guid callBackID) : this(FleetCommandType.CallBack, callBackID)
        {
        }

        public CallBackMessage(FleetCommandType commandType, Guid callBackID) : base(commandType)
        {
            CallBackID = callBackID;
        }

        public Guid CallBackID { get; private set; }

        protected override void WriteBody(BinaryWriter writer)
        {
            writer.Write(CallBackID);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            CallBackID = reader.ReadGuid();
        }
    }
}
