using System.Threading;

namespace FleetCommon
{
    /// <summary>
    /// Ties the servers' threads to their owner: each thread adds a count to IdleEvent while it runs
    /// and stops once IsWorking() turns false.
    /// </summary>
    public class Synchronizer
    {
        public CountdownEvent IdleEvent { get; set; }

        public virtual bool IsWorking()
        {
            return true;
        }
    }
}
