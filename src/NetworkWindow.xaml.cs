using System.Windows;

namespace FleetServerManager
{
    /// <summary>
    /// Interaction logic for NetworkWindow.xaml: a new network's name and ports, the server's free ports suggested.
    /// </summary>
    public partial class NetworkWindow : Window
    {
        public NetworkWindow(int cmdPort, int voipPort, int videoPort)
        {
            InitializeComponent();
            TcpPortBox.Text = cmdPort.ToString();
            VoipPortBox.Text = voipPort.ToString();
            VideoPortBox.Text = videoPort.ToString();
        }

        public string NetworkName
        {
            get { return NameBox.Text.Trim(); }
        }

        public int TcpPort { get; private set; }

        public int VoipPort { get; private set; }

        public int VideoPort { get; private set; }

        /// <summary>
        /// Closes only once every port is a number.
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            int tcpPort, voipPort, videoPort;
            if (int.TryParse(TcpPortBox.Text, out tcpPort) && int.TryParse(VoipPortBox.Text, out voipPort) &&
                int.TryParse(VideoPortBox.Text, out videoPort))
            {
                TcpPort = tcpPort;
                VoipPort = voipPort;
                VideoPort = videoPort;
                DialogResult = true;
            }
        }
    }
}
