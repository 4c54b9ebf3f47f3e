/*
 * Observable list of FleetGuiGroup items; bound views see each add and removal.
 */
namespace FleetServerManager
{
    public class FleetGuiGroups : System.Collections.ObjectModel.ObservableCollection<FleetGuiGroup>
    {
    }
}
