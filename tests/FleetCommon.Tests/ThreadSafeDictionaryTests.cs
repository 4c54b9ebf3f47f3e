/*
 * Checks two behaviours of ThreadSafeDictionary. A missing key indexes to null instead of
 * throwing, and ForEach allows deleting entries during the walk.
 */
using Xunit;

namespace FleetCommon.Tests
{
    public class ThreadSafeDictionaryTests
    {
        [Fact]
        public void MissingKeyGivesNull()
        {
            var networks = new ThreadSafeDictionary<string, FleetNetwork>();
            networks.Add("a", new FleetNetwork());
            networks.Delete("a");

            // Indexing a key that has been deleted gives null rather than a KeyNotFoundException.
            Assert.Null(networks["a"]);
            Assert.False(networks.Contains("a"));
        }

        [Fact]
        public void ForEachMayDeleteWhatItVisits()
        {
            var networks = new ThreadSafeDictionary<string, FleetNetwork>();
            networks.Add("a", new FleetNetwork { Name = "a" });
            networks.Add("b", new FleetNetwork { Name = "b" });

            // Each network is deleted by its Name key from inside the walk, and both entries end
            // up gone.
            networks.ForEach(network => networks.Delete(network.Name));

            Assert.Empty(networks.ToList());
        }
    }
}
