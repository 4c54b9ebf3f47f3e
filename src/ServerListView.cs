using System.Windows;
using System.Windows.Controls;

namespace FleetServerManager
{
    /// <summary>
    /// A tree of ServerListViewItems: servers, and under each its networks.
    /// </summary>
    public class ServerListView : TreeView
    {
        public event ListItemChanged ItemChanged;

        public void SetSelectedItem(ServerListViewItem item)
        {
            item.IsSelected = true;
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            ItemChanged?.Invoke(e.NewValue as ServerListViewItem);
        }
    }
}
