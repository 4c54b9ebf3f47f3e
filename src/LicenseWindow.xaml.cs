/*
 * Shows the installed license keys and lets the user add a key from a file or delete the selected
 * one. Adding decrypts and parses the chosen file, turns away an expired key, and only then passes
 * the file to Encipher.putKeyToLicenseFolder. Both a successful add and a delete end with
 * updateList, which reloads Encipher.LicenseKeys and rebinds the list.
 */
using System.Windows;
using FleetCommon;
using System.Windows.Controls;
using System.Windows.Data;

namespace FleetServerManager
{
    /// <summary>
    /// Interaction logic for LicenseWindow.xaml
    /// </summary>
    public partial class LicenseWindow : Window
    {
        public LicenseWindow()
        {
            InitializeComponent();
            updateList();
        }

        void updateList()
        {
            // Refill first, so the binding below picks up the current key list.
            Encipher.refillLicenseKeys();
            LicenseView.ItemsSource = Encipher.LicenseKeys;
            // If LicenseKeys is the same collection object as before, reassigning ItemsSource
            // changes nothing, so the items and the default view are refreshed explicitly.
            LicenseView.Items.Refresh();
            CollectionViewSource.GetDefaultView(LicenseView.ItemsSource).Refresh();
        }

        private void AddKey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Title = Properties.Resources.LIC_FILE_DIALOG_TITLE;
                dialog.Filter = Properties.Resources.LIC_FILE_DIALOG_FILTER;

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // An EncipherException thrown while decrypting or parsing is turned into a
                    // message in the catch below; other exception types are not caught here.
                    var xdoc = Encipher.decryptFileToXML(dialog.FileName);
                    Encipher.LicenseKey key = new Encipher.LicenseKey(xdoc);
                    // An expired key is rejected before anything is put into the license folder,
                    // so nothing is installed.
                    if (key.license_state == Encipher.LicenseState.EXPIERED)
                    {
                        string msg = Properties.Resources.LIC_EXPIRED;
                        MessageBox.Show(this, msg, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    Encipher.putKeyToLicenseFolder(dialog.FileName);
                    updateList();
                }
            }
            catch (Encipher.EncipherException ex)
            {
                string msg = "";
                // Only a failed put and an already installed key get their own message; every
                // other return code is reported as an invalid file along with the exception text.
                switch (ex.ERC)
                {
                    case Encipher.EnciferReturnCode.DATA_CAN_NOT_PUT:
                        msg = Properties.Resources.LIC_FILE_FAILED_TO_ADD + "\n" + ex.Message;
                        break;
                    case Encipher.EnciferReturnCode.KEY_ALREADY_INSTALLED:
                        msg = Properties.Resources.LIC_FILE_ALREADY_EXIST;
                        break;
                    default:
                        msg = Properties.Resources.LIC_FILE_INVALID + "\n" + ex.Message;
                        break;
                }
                MessageBox.Show(this, msg, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void DeleteKey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var key = (Encipher.LicenseKey)LicenseView.SelectedItem;
                // With nothing selected, SelectedItem is null and the cast lets it through, so the
                // user is asked to pick a key.
                if (key == null)
                {
                    MessageBox.Show(this, Properties.Resources.LIC_SELECT_TO_DELETE, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Any exception from deleting the file or refreshing the list ends in the
                // catch-all below with a single failure message.
                System.IO.File.Delete(key.file);
                updateList();
            }
            catch
            {
                MessageBox.Show(this, Properties.Resources.LIC_FILE_FAILED_TO_DELETE, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
