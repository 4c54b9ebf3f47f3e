/*
 * Ties a synchronizer to the main window: it takes its idle event from the window's IdleServers
 * and counts as working until the window starts closing.
 */
using FleetCommon;

namespace FleetServerManager
{
    internal class MainWindowSynchronizer : Synchronizer
    {
        private readonly MainWindow window;

        public MainWindowSynchronizer(MainWindow window)
        {
            this.window = window;
            IdleEvent = window.IdleServers;
        }

        public override bool IsWorking()
        {
            return !window.IsClosing;
        }
    }
}
