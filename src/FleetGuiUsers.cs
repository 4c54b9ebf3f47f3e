/*
 * Observable list of FleetGuiUser items; bound views see each add and removal.
 */
namespace FleetServerManager
{
    public class FleetGuiUsers : System.Collections.ObjectModel.ObservableCollection<FleetGuiUser>
    {
    }
}
