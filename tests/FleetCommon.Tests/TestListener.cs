/*
 * Binds a loopback TcpListener to port 0 so the system picks a free port. The port stays bound
 * until Dispose, so anything else trying to bind it fails meanwhile.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace FleetCommon.Tests
{
    /// <summary>
    /// Holds a free loopback port.
    /// </summary>
    public sealed class TestListener : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public TestListener()
        {
            listener.Start();
        }

        public int Port
        {
            // The real port is known only after Start, and it is read from LocalEndpoint.
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
