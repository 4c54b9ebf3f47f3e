using System.IO;

namespace FleetCommon
{
    /// <summary>
    /// An item that FleetData carries; both sides read and write it with the same code.
    /// </summary>
    public interface IFleetData
    {
        void Write(BinaryWriter writer, DataOpType op);

        void Read(BinaryReader reader, DataOpType op);
    }
}
