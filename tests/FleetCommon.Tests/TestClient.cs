using System;
using System.Collections.Concurrent;
using System.Net;
using System.Threading;
using FendeTraService;
using FleetCommon;

namespace FleetCommon.Tests
{
    /// <summary>
    /// A FleetServer connected to a stand-in server of its own, with what it receives in a queue.
    /// </summary>
    public sealed class TestClient : IDisposable
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Port 0 lets the system choose a free port. Server.Port gives the bound port only after
        /// Start, which is why the FleetServer is made afterwards.
        /// </summary>
        public readonly Server Server = new Server(0);

        public readonly Synchronizer Synchronizer = new Synchronizer { IdleEvent = new CountdownEvent(1) };

        /// <summary>
        /// Filled by the Message event in arrival order; Next takes from the front.
        /// </summary>
        public readonly BlockingCollection<FleetMessage> Received = new BlockingCollection<FleetMessage>();

        public readonly FleetServer Fleet;

        public TestClient()
        {
            Server.Start();
            Fleet = new FleetServer(Synchronizer, "test", new IPEndPoint(IPAddress.Loopback, Server.Port));
            var connected = new ManualResetEventSlim();
            Fleet.Connected += server => connected.Set();
            Fleet.Message += (server, message) => Received.Add(message);
            Fleet.Connect();
            if (!connected.Wait(Timeout))
                throw new TimeoutException("Not connected.");
        }

        /// <summary>
        /// Skips messages up to the first of type T that matches, and gives it.
        /// </summary>
        public T Next<T>(Func<T, bool> match = null) where T : FleetMessage
        {
            FleetMessage message;
            // Each take waits up to Timeout, so a stream of messages that don't match can keep
            // Next waiting longer than Timeout.
            while (Received.TryTake(out message, Timeout))
            {
                // Messages that are skipped are discarded; a later call won't see them.
                var found = message as T;
                if (found != null && (match == null || match(found)))
                    return found;
            }
            throw new TimeoutException("No " + typeof(T).Name + " arrived.");
        }

        /// <summary>
        /// The next NetworkList change with its operation and network.
        /// </summary>
        public FleetNetwork NextNetwork(DataOpType op)
        {
            while (true)
            {
                var data = Next<FleetData>(d => d.DataType == FleetDataType.NetworkList);
                // Reading the operation byte consumes it. A change with another operation is
                // dropped along with the rest of its data.
                var received = (DataOpType)data.ReadByte();
                if (received != op)
                    continue;
                var network = new FleetNetwork();
                data.Read(network, received);
                return network;
            }
        }

        public T NextData<T>(FleetDataType type) where T : IFleetData, new()
        {
            var data = Next<FleetData>(d => d.DataType == type);
            var item = new T();
            data.Read(item, (DataOpType)data.ReadByte());
            return item;
        }

        /// <summary>
        /// Queries, then creates a network with the ports offered, and gives it as the server broadcast it.
        /// </summary>
        public FleetNetwork CreateNetwork(string name)
        {
            Fleet.QueryNetworkSettings(Guid.NewGuid());
            var offer = NextData<NewNetworkSettings>(FleetDataType.NewNetworkSettings);
            Fleet.CreateNetwork(new FleetNetwork
            {
                ID = offer.NetworkID,
                Name = name,
                CommandPort = offer.NewCmdPort,
                AudioPort = offer.NewVoIpPort,
                VideoPort = offer.NewVideoPort
            });
            // Returns the network as decoded from the Add broadcast, not the object sent.
            return NextNetwork(DataOpType.Add);
        }

        public void Dispose()
        {
            Fleet.Stop();
            Server.Stop();
        }
    }
}
