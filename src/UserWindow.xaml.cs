/*
 * A dialog for a user's login, password and name.
 */
using System.Windows;

namespace FleetServerManager
{
    /// <summary>
    /// Interaction logic for UserWindow.xaml: a user's login, password and name.
    /// </summary>
    public partial class UserWindow : Window
    {
        public UserWindow()
        {
            InitializeComponent();
        }

        public string UserLogin
        {
            get { return LoginBox.Text.Trim(); }
            set { LoginBox.Text = value; }
        }

        public string UserPassword
        {
            // The password has no setter here and is not trimmed, unlike login and name, so spaces
            // typed into it are kept.
            get { return PasswordBox.Password; }
        }

        public string UserName
        {
            get { return NameBox.Text.Trim(); }
            set { NameBox.Text = value; }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
