using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace FleetServerManager
{
    /// <summary>
    /// A ListView sorted by one property; a click on a column's header sorts by that column, a second click reverses.
    /// </summary>
    public class SortableListView : ListView
    {
        private GridViewColumnHeader lastHeader;

        private ListSortDirection lastDirection;

        public void Sort(string property, ListSortDirection direction)
        {
            Items.SortDescriptions.Clear();
            Items.SortDescriptions.Add(new SortDescription(property, direction));
        }

        /// <summary>
        /// Sorts by the column's bound property, or, for a templated column, by the property its header names.
        /// </summary>
        public void GridViewColumnHeaderClicked(GridViewColumnHeader header)
        {
            if (header == null || header.Column == null)
                return;

            var binding = header.Column.DisplayMemberBinding as Binding;
            var property = binding != null ? binding.Path.Path : header.Column.Header as string;
            var direction = header == lastHeader && lastDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;

            Sort(property, direction);
            lastHeader = header;
            lastDirection = direction;
        }
    }
}
