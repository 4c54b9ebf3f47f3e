using System.Windows.Controls;
using System.Windows;
using FleetCommon;
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FleetServerManager
{
    /// <summary>
    /// A server (Level 0) or one of its networks (Level 1) in the server list. Connection and timer threads set
    /// its properties too, so they are plain properties whose changes the template follows.
    /// </summary>
    public partial class ServerListViewItem : TreeViewItem, INotifyPropertyChanged
    {
        private string icon;

        private string animatedIcon;

        private string text;

        private string state;

        private bool running;

        private Brush backgroundItemBrush;

        public ServerListViewItem()
        {
            InitializeComponent();
            // The item is its own data context, so the template binds straight to these
            // properties.
            DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The FleetGuiServer or FleetGuiNetwork shown.
        /// </summary>
        public object Object { get; set; }

        /// <summary>
        /// 0 for a server, 1 for a network.
        /// </summary>
        public int Level
        {
            // Worked out from Parent on every read and never notified, so bindings do not see it
            // change.
            get { return Parent is ServerListViewItem ? 1 : 0; }
        }

        /// <summary>
        /// The pack path of the icon.
        /// </summary>
        public string Icon
        {
            get { return icon; }
            // Raises IconSource rather than Icon, because IconSource is the value derived from
            // this.
            set { icon = value; OnPropertyChanged("IconSource"); }
        }

        /// <summary>
        /// The manifest name of the animated icon, shown while running.
        /// </summary>
        public string AnimatedIcon
        {
            get { return animatedIcon; }
            set { animatedIcon = value; OnPropertyChanged("IconSource"); }
        }

        /// <summary>
        /// Raises no change notification.
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        public string Text
        {
            get { return text; }
            set { text = value; OnPropertyChanged("Text"); }
        }

        public string State
        {
            get { return state; }
            set { state = value; OnPropertyChanged("State"); }
        }

        public bool Running
        {
            get { return running; }
            // Running chooses between the animated and the static icon, so IconSource is notified.
            set { running = value; OnPropertyChanged("IconSource"); }
        }

        public Brush BackgroundItemBrush
        {
            get { return backgroundItemBrush; }
            set { backgroundItemBrush = value; OnPropertyChanged("BackgroundItemBrush"); }
        }

        /// <summary>
        /// The icon, or the animated icon's first frame while running.
        /// </summary>
        public ImageSource IconSource
        {
            get
            {
                // Both conditions are needed; otherwise the static icon is used.
                if (Running && AnimatedIcon != null)
                {
                    using (var stream = typeof(ServerListViewItem).Assembly.GetManifestResourceStream(AnimatedIcon))
                    {
                        // OnLoad decodes everything before the using block disposes the stream.
                        // Only frame 0 is returned, so nothing animates. If no resource has that
                        // name, the stream is null and Create throws.
                        return BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
                    }
                }
                return Icon == null ? null : new BitmapImage(new Uri("pack://application:,,," + Icon));
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Nothing is raised when there are no subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
