// STAND-IN for a FendeTra server's network (see Server.cs): a running network listens on its command port;
// a connection's first line (the manufacturer) makes it a device, and each later line "TYPE text" is logged as that type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FleetCommon;

namespace FendeTraService
{
    public class Network
    {
        private readonly Server server;

        private readonly Dictionary<Guid, TcpClient> devices = new Dictionary<Guid, TcpClient>();

        private TcpListener listener;

        public Network(Server server, FleetNetwork info)
        {
            this.server = server;
            Info = info;
            Settings = new NetworkSettings { NetworkID = info.ID };
        }

        public FleetNetwork Info { get; private set; }

        public NetworkSettings Settings { get; set; }

        /// <summary>
        /// Listens on the command port; throws where the port is in use.
        /// </summary>
        public void Start()
        {
            if (listener != null)
                return;
            var portListener = new TcpListener(IPAddress.Loopback, Info.CommandPort);
            try
            {
                portListener.Start();
            }
            catch (SocketException ex)
            {
                throw new InvalidOperationException("The network " + Info.Name + " can't listen on its command port " + Info.CommandPort + ": " + ex.Message);
            }
            listener = portListener;
            Info.IsRunning = true;
            new Thread(() => Accept(portListener)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops listening and drops the devices. Called with the server's Sync taken.
        /// </summary>
        public void Stop()
        {
            if (listener != null)
                listener.Stop();
            listener = null;
            devices.Values.ToList().ForEach(device => device.Close());
            devices.Clear();
            Settings.Devices.Clear();
            Info.DeviceCount = 0;
            Info.IsRunning = false;
        }

        private void Accept(TcpListener portListener)
        {
            try
            {
                while (true)
                {
                    var device = portListener.AcceptTcpClient();
                    new Thread(() => Serve(device)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // The network was stopped, perhaps before this thread began.
            }
        }

        private void Serve(TcpClient device)
        {
            var id = Guid.NewGuid();
            try
            {
                var reader = new StreamReader(device.GetStream());
                var manufacturer = reader.ReadLine();
                if (manufacturer == null)
                    return;
                lock (server.Sync)
                {
                    devices.Add(id, device);
                    Settings.Devices.Add(new NetworkDevice { ID = id, Manufacturer = manufacturer });
                    Info.DeviceCount = devices.Count;
                    server.Changed(this, DataOpType.Change, "Device " + manufacturer + " connected.");
                }

                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var parts = line.Split(new[] { ' ' }, 2);
                    LogType type;
                    if (parts.Length < 2 || !Enum.TryParse(parts[0], true, out type))
                    {
                        type = LogType.General;
                        parts = new[] { "", line };
                    }
                    lock (server.Sync)
                    {
                        server.Broadcast(type, this, parts[1]);
                    }
                }
            }
            catch (IOException)
            {
                // The device or the network closed the connection.
            }
            finally
            {
                lock (server.Sync)
                {
                    if (devices.Remove(id))
                    {
                        Settings.Devices.RemoveAll(known => known.ID == id);
                        Info.DeviceCount = devices.Count;
                        server.Changed(this, DataOpType.Change, "Device disconnected.");
                    }
                }
                device.Close();
            }
        }
    }
}
