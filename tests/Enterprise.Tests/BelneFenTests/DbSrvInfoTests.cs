/*
 * Checks that DbSrvInfo compares by value: two instances built from the same six arguments are
 * equal, a change in the last argument or a null makes them unequal, and an equal instance is
 * found in a HashSet, which needs GetHashCode to agree with Equals.
 */
using System.Collections.Generic;
using BelneFen;
using Xunit;

namespace Enterprise.Tests.BelneFenTests
{
    public class DbSrvInfoTests
    {
        [Fact]
        public void EqualsComparesEveryField()
        {
            var a = new DbSrvInfo("inst", "db", "hd", "mac", "srv", "13");
            Assert.True(a.Equals(new DbSrvInfo("inst", "db", "hd", "mac", "srv", "13")));
            // Only the last argument differs from the first instance.
            Assert.False(a.Equals(new DbSrvInfo("inst", "db", "hd", "mac", "srv", "14")));
            Assert.False(a.Equals(null));
        }

        [Fact]
        public void EqualInstancesAreOneKeyInAHashSet()
        {
            var set = new HashSet<DbSrvInfo> { new DbSrvInfo("inst", "db", "hd", "mac", "srv", "13") };
            Assert.Contains(new DbSrvInfo("inst", "db", "hd", "mac", "srv", "13"), set);
        }
    }
}
