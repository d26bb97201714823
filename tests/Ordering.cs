using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Tests.NoBluetoothFirst", "Tests")]

namespace Tests
{
    /// <summary>
    /// A platform stack, once registered, stays for the process: the tests of a phone with no
    /// Bluetooth run before any test sets the simulated stack up.
    /// </summary>
    public class NoBluetoothFirst : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName == "NoBluetooth" ? 0 : 1);
        }
    }
}
