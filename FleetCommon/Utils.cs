/*
 * Turns a host string with an optional port into an IPv4 endpoint, resolving names through DNS.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace FleetCommon
{
    public static class Utils
    {
        /// <summary>
        /// Reads "host" or "host:port", the host a name or an IPv4 address; an address it can't read throws.
        /// </summary>
        public static IPEndPoint IPEndPointParse(string address, int defaultPort)
        {
            // "server:8000" splits into two parts; an IPv6 literal gives more than two and is
            // rejected, as is an empty host.
            var parts = address.Trim().Split(':');
            if (parts.Length > 2 || parts[0].Length == 0)
                throw new FormatException("Invalid address: " + address);

            var port = defaultPort;
            // With no port part defaultPort stays, since && skips TryParse; a port outside 0 to
            // 65535 throws.
            if (parts.Length == 2 && (!int.TryParse(parts[1], out port) || port < IPEndPoint.MinPort || port > IPEndPoint.MaxPort))
                throw new FormatException("Invalid port: " + address);

            IPAddress ip;
            if (!IPAddress.TryParse(parts[0], out ip))
            {
                // Only the name's first IPv4 address is used.
                ip = Dns.GetHostAddresses(parts[0]).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                if (ip == null)
                    throw new FormatException("No IPv4 address for: " + address);
            }
            return new IPEndPoint(ip, port);
        }
    }
}
