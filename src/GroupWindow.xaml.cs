/*
 * A dialog for a group's name.
 */
using System.Windows;

namespace FleetServerManager
{
    /// <summary>
    /// Interaction logic for GroupWindow.xaml: a group's name.
    /// </summary>
    public partial class GroupWindow : Window
    {
        public GroupWindow()
        {
            InitializeComponent();
        }

        public string GroupName
        {
            // Trimmed, so a name of only spaces comes back empty.
            get { return NameBox.Text.Trim(); }
            set { NameBox.Text = value; }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
