using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FleetServerManager
{
    /// <summary>
    /// A user, group, device or status of a network, as the settings window shows and edits it.
    /// </summary>
    public abstract class FleetGuiItem : INotifyPropertyChanged
    {
        private bool isGroupMember;

        protected FleetGuiItem(Guid id)
        {
            ID = id;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid ID { get; private set; }

        /// <summary>
        /// Whether the item is a member of the group selected beside it (or, for a group, holds the selected user or device).
        /// </summary>
        public bool IsGroupMember
        {
            get { return isGroupMember; }
            set { Set(ref isGroupMember, value); }
        }

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
