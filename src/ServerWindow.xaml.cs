using System.Windows;

namespace FleetServerManager
{
    /// <summary>
    /// Interaction logic for ServerWindow.xaml: the name and address of a server to connect.
    /// </summary>
    public partial class ServerWindow : Window
    {
        public ServerWindow()
        {
            InitializeComponent();
        }

        public string ServerName
        {
            get { return NameBox.Text.Trim(); }
        }

        public string ServerAddress
        {
            get { return AddressBox.Text.Trim(); }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
