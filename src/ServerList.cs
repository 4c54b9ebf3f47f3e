using System.Windows.Controls;

namespace FleetServerManager
{
    /// <summary>
    /// The main window's list of servers and their networks, shown as a tree in View.
    /// </summary>
    public class ServerList : UserControl
    {
        public ServerList()
        {
            View = new ServerListView();
            Content = View;
        }

        public ServerListView View { get; private set; }
    }
}
