/*
 * Checks that TagNameMap turns a generic parameter name into its $-separated tag path and returns
 * a name it does not know unchanged.
 */
using SonicExplorerUtils.TagMap;
using Xunit;

namespace GasFlowMeters.Tests
{
    public class TagMapTests
    {
        [Fact]
        public void GenericNameGivesItsTagPathAndAnUnknownNameComesBackAsItIs()
        {
            var map = new TagNameMap(true);
            Assert.Equal("MeasAppl$I01$Parameter$SpoolPiece$Diameter$Val", map.GetTagPathFromGenericName("MeterBodyDiameter"));
            Assert.Equal("NoSuchName", map.GetTagPathFromGenericName("NoSuchName"));
        }
    }
}
