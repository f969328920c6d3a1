/*
 * Tests that UnlockInitializer assigns each driver family one of three delegates, and that the
 * Caesar string extension shifts characters and wraps at both ends of the char range.
 */
using System.Collections.Generic;
using Xunit;

namespace OdbcWrapper.Tests
{
    public class RuleTests
    {
        [Fact]
        public void EachFamilyGetsItsUnlockRoutine()
        {
            // Three separate lambdas, so Assert.Same can tell which delegate each family got.
            UnlockDriverDelegate dummy = (stmt, cs) => { }, simba = (stmt, cs) => { }, progress = (stmt, cs) => { };
            var map = new Dictionary<string, UnlockDriverDelegate>();
            new UnlockInitializer().Initialize(map, dummy, simba, progress);

            // 19 families in total; the lines below check only some of them.
            Assert.Equal(19, map.Count);
            Assert.All(new[] { "db2", "sybase" }, family => Assert.Same(progress, map[family]));
            Assert.All(new[] { "drill", "mongo", "apache-phoenix", "apache-spark" }, family => Assert.Same(simba, map[family]));
            Assert.All(new[] { "mssql", "postgres", "oracle", "snowflake" }, family => Assert.Same(dummy, map[family]));
        }

        [Fact]
        public void CaesarWrapsAroundBothWays()
        {
            Assert.Equal("\u0001", "\uffff".Caesar(1));
            Assert.Equal("\ufffe", "\u0000".Caesar(-1));
            Assert.Equal("Az", "B{".Caesar(-1));
            Assert.Equal("", "".Caesar(5));
        }
    }
}
