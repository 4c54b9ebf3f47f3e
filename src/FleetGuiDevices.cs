/*
 * Observable list of FleetGuiDevice items; bound views see each add and removal.
 */
namespace FleetServerManager
{
    public class FleetGuiDevices : System.Collections.ObjectModel.ObservableCollection<FleetGuiDevice>
    {
    }
}
