/*
 * Declares the callback signature used to report a changed server list item.
 */
namespace FleetServerManager
{
    public delegate void ListItemChanged(ServerListViewItem item);
}
