/*
 * Edits the database server, login and password in the settings object passed in: the boxes are
 * filled from it, and OK writes back to it and saves.
 */
using System.Windows;
using FleetCommon;

namespace FleetServerManager
{
    /// <summary>
    /// Interaction logic for ServerSettingsWindow.xaml: the local FendeTra service's database settings.
    /// </summary>
    public partial class ServerSettingsWindow : Window
    {
        private readonly FleetServiceSettings settings;

        public ServerSettingsWindow(FleetServiceSettings settings)
        {
            InitializeComponent();
            this.settings = settings;
            SqlServerBox.Text = settings.SqlServer;
            SqlLoginBox.Text = settings.SqlLogin;
            SqlPasswordBox.Password = settings.SqlPassword;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // The caller's object is changed in place before Save; closing without OK leaves it
            // untouched.
            settings.SqlServer = SqlServerBox.Text.Trim();
            settings.SqlLogin = SqlLoginBox.Text.Trim();
            // The password is kept as typed, spaces included, unlike server and login.
            settings.SqlPassword = SqlPasswordBox.Password;
            settings.Save();
            DialogResult = true;
        }
    }
}
