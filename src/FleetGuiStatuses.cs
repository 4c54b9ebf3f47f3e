/*
 * Observable list of FleetGuiStatus items; bound views see each add and removal.
 */
namespace FleetServerManager
{
    public class FleetGuiStatuses : System.Collections.ObjectModel.ObservableCollection<FleetGuiStatus>
    {
    }

}
