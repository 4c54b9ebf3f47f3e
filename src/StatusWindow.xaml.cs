/*
 * A dialog for a status's name and colour; the parameterless constructor opens it empty and black,
 * and the other opens it with a status's current values.
 */
using System.Windows;
using System.Windows.Media;

namespace FleetServerManager
{
    /// <summary>
    /// Interaction logic for StatusWindow.xaml: a status's name and colour.
    /// </summary>
    public partial class StatusWindow : Window
    {
        public StatusWindow() : this("", Colors.Black)
        {
        }

        public StatusWindow(string name, Color color)
        {
            InitializeComponent();
            NameBox.Text = name;
            ColorBox.SelectedColor = color;
        }

        public string StatusName
        {
            get { return NameBox.Text.Trim(); }
        }

        public Color StatusColor
        {
            // SelectedColor is nullable, so a picker left without a colour reads as black.
            get { return ColorBox.SelectedColor ?? Colors.Black; }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
