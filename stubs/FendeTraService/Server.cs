// STAND-IN for the FendeTra server, which is a Windows service with its own database and is not rebuilt here.
// It listens on loopback, keeps its networks in memory and answers the manager's requests from what it holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FleetCommon;

namespace FendeTraService
{
    public class Server
    {
        private readonly TcpListener listener;

        private readonly List<NetworkStream> clients = new List<NetworkStream>();

        private readonly Dictionary<Guid, Network> networks = new Dictionary<Guid, Network>();

        /// <summary>
        /// Taken by every change of the networks and the clients.
        /// </summary>
        internal readonly object Sync = new object();

        public Server(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (Sync)
            {
                clients.ForEach(client => client.Close());
                networks.Values.ToList().ForEach(network => network.Stop());
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var stream = listener.AcceptTcpClient().GetStream();
                    lock (Sync)
                    {
                        clients.Add(stream);
                        var list = new FleetData(FleetDataType.NetworkList);
                        list.WriteByte((byte)DataOpType.Clear);
                        foreach (var network in networks.Values)
                        {
                            list.Write(network.Info, DataOpType.Clear);
                        }
                        Send(stream, list);
                    }
                    new Thread(() => Serve(stream)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped, perhaps before this thread began.
            }
        }

        private void Serve(NetworkStream stream)
        {
            try
            {
                FleetMessage message;
                while ((message = FleetMessage.ReadFrom(stream)) != null)
                {
                    lock (Sync)
                    {
                        try
                        {
                            Handle(stream, message);
                        }
                        catch (Exception ex)
                        {
                            Send(stream, new SimpleMessage { LogLevel = LogLevel.Error, Message = ex.Message });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Client left: " + ex.Message);
            }
            lock (Sync)
            {
                clients.Remove(stream);
            }
            stream.Close();
        }

        private void Handle(NetworkStream stream, FleetMessage message)
        {
            var request = message as NetworkRequest;
            switch (message.CommandType)
            {
                case FleetCommandType.QueryNetworkSettings:
                    var offer = new FleetData(FleetDataType.NewNetworkSettings);
                    offer.WriteByte((byte)DataOpType.Add);
                    offer.Write(new NewNetworkSettings
                    {
                        NetworkID = Guid.NewGuid(),
                        NewCmdPort = FreePort(network => network.CommandPort, Port + 1),
                        NewVoIpPort = FreePort(network => network.AudioPort, Port + 1001),
                        NewVideoPort = FreePort(network => network.VideoPort, Port + 2001)
                    }, DataOpType.Add);
                    Send(stream, offer);
                    break;
                case FleetCommandType.CreateNetwork:
                    if (networks.ContainsKey(request.Network.ID))
                        throw new InvalidOperationException("The network " + request.Network.Name + " exists already.");
                    request.Network.IsRunning = false;
                    request.Network.DeviceCount = 0;
                    var created = new Network(this, request.Network);
                    networks.Add(created.Info.ID, created);
                    Changed(created, DataOpType.Add, "Network created.");
                    break;
                case FleetCommandType.DeleteNetwork:
                    var deleted = Find(request.Network.ID);
                    deleted.Stop();
                    networks.Remove(deleted.Info.ID);
                    Changed(deleted, DataOpType.Delete, "Network deleted.");
                    break;
                case FleetCommandType.StartNetwork:
                    var started = Find(request.Network.ID);
                    started.Start();
                    Changed(started, DataOpType.Change, "Network started on command port " + started.Info.CommandPort + ".");
                    break;
                case FleetCommandType.StopNetwork:
                    var stopped = Find(request.Network.ID);
                    stopped.Stop();
                    Changed(stopped, DataOpType.Change, "Network stopped.");
                    break;
                case FleetCommandType.GetNetworkSettings:
                    var settings = new FleetData(FleetDataType.NetworkSettings);
                    settings.WriteByte((byte)DataOpType.Clear);
                    settings.Write(Find(request.Network.ID).Settings, DataOpType.Clear);
                    Send(stream, settings);
                    break;
                case FleetCommandType.SetNetworkSettings:
                    var changed = Find(request.Network.ID);
                    var newSettings = ((NetworkSetSettingsRequest)message).Settings;
                    newSettings.NetworkID = changed.Info.ID;
                    newSettings.Devices = changed.Settings.Devices;
                    changed.Settings = newSettings;
                    changed.Info.Name = request.Network.Name;
                    changed.Info.CommandPort = request.Network.CommandPort;
                    changed.Info.AudioPort = request.Network.AudioPort;
                    changed.Info.VideoPort = request.Network.VideoPort;
                    Changed(changed, DataOpType.Change, "Network settings saved.");
                    break;
                case FleetCommandType.CallBack:
                    Send(stream, message);
                    break;
                default:
                    throw new InvalidOperationException("Unexpected request " + message.CommandType + ".");
            }
        }

        private Network Find(Guid id)
        {
            Network network;
            if (!networks.TryGetValue(id, out network))
                throw new InvalidOperationException("No network " + id + " on this server.");
            return network;
        }

        private int FreePort(Func<FleetNetwork, int> port, int first)
        {
            var used = networks.Values.Select(network => port(network.Info)).ToList();
            while (used.Contains(first))
            {
                first++;
            }
            return first;
        }

        /// <summary>
        /// Sends the network's change to every client and logs it. Called with Sync taken.
        /// </summary>
        internal void Changed(Network network, DataOpType op, string text)
        {
            var data = new FleetData(FleetDataType.NetworkList);
            data.WriteByte((byte)op);
            data.Write(network.Info, op);
            Broadcast(data);
            Broadcast(LogType.General, network, text);
        }

        /// <summary>
        /// Sends a record of the event log to every client. Called with Sync taken.
        /// </summary>
        internal void Broadcast(LogType type, Network network, string text)
        {
            Console.WriteLine(network.Info.Name + ": " + text);
            Broadcast(new Log2ClientMessage
            {
                Message = text,
                SysMessage = "FendeTraService",
                LogLevel = LogLevel.Info,
                LogType = type,
                network = network.Info.Name
            });
        }

        private void Broadcast(FleetMessage message)
        {
            clients.ToList().ForEach(client => Send(client, message));
        }

        private void Send(NetworkStream stream, FleetMessage message)
        {
            try
            {
                message.WriteTo(stream);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Send failed: " + ex.Message);
                clients.Remove(stream);
            }
        }
    }
}
