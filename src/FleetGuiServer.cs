/*
 * A FleetServer that also keeps its networks by Guid and the server-list row showing it;
 * construction defers entirely to the base class.
 */
using System.Windows;
using System.Windows.Controls;
using System.Net;
using FleetCommon;

namespace FleetServerManager
{
    public class FleetGuiServer : FleetCommon.FleetServer
    {

        public readonly FleetGuiNetworks Networks = new FleetGuiNetworks();

        public FleetGuiServer(FleetCommon.Synchronizer synchronizer, string name, IPEndPoint endPoint) : base (synchronizer, name, endPoint)
        {
        }

        /// <summary>
        /// Set by whoever creates the row; null until then.
        /// </summary>
        public ServerListViewItem ServerListViewItem { get; set; }
    }
}
