using System.ComponentModel;
using System.Windows.Media;

namespace FleetServerManager
{
    /// <summary>
    /// The colour of a FleetGuiStatus, bound two-way by the settings window's colour picker.
    /// </summary>
    public class FleetGuiStatusColor : INotifyPropertyChanged
    {
        private Color color;

        public event PropertyChangedEventHandler PropertyChanged;

        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Color"));
            }
        }
    }
}
