/*
 * Opens the main window unless another instance already holds the named mutex, in which case it
 * tells the user and shuts down.
 */
using System.Threading;
using System.Windows;

namespace FleetServerManager
{
    /// <summary>
    /// Interaction logic for App.xaml: one instance a user opens the main window.
    /// </summary>
    public partial class App : Application
    {
        private static Mutex instanceMutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            bool createdNew;
            instanceMutex = new Mutex(true, "FendeTra Server Manager", out createdNew);
            if (!createdNew)
            {
                MessageBox.Show(FleetServerManager.Properties.Resources.ALREADY_RUNNING, "FendeTra Server Manager",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                Shutdown();
                // Shutdown does not leave this method, so this return keeps the main window from
                // opening.
                return;
            }

            new MainWindow().Show();
        }
    }
}
