using System.Windows;
using FleetCommon;

namespace FleetServerManager
{
    /// <summary>
    /// Interaction logic for SQLLoginSettingsWindow.xaml: the login the local FendeTra service uses for its database;
    /// onStart where the service could not log in as it started.
    /// </summary>
    public partial class SQLLoginSettingsWindow : Window
    {
        private readonly FleetServiceSettings settings;

        public SQLLoginSettingsWindow(FleetServiceSettings settings, bool onStart)
        {
            InitializeComponent();
            this.settings = settings;
            SqlLoginBox.Text = settings.SqlLogin;
            SqlPasswordBox.Password = settings.SqlPassword;
            if (onStart)
                LoginFailedText.Visibility = Visibility.Visible;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            settings.SqlLogin = SqlLoginBox.Text.Trim();
            settings.SqlPassword = SqlPasswordBox.Password;
            settings.Save();
            DialogResult = true;
        }
    }
}
