/*
 * A Synchronizer whose IsWorking answers from a delegate, so a test can switch the owner off at
 * will.
 */
using System;

namespace FleetCommon.Tests
{
    public class TestSynchronizer : Synchronizer
    {
        private readonly Func<bool> isWorking;

        public TestSynchronizer(Func<bool> isWorking)
        {
            this.isWorking = isWorking;
        }

        public override bool IsWorking()
        {
            return isWorking();
        }
    }
}
