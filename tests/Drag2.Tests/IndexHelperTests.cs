/*
 * Writes 7 through the indexer obtained from a 3 by 4 array, then checks that the array holds it
 * at [2, 1] and that both indexer and array report indices 2 and 1.
 */
using Xunit;

namespace Drag2.Tests
{
    public class IndexHelperTests
    {
        [Fact]
        public void WriteThroughIndexerLandsInArrayAndRecordsIndices()
        {
            int[,] array = new int[3, 4];
            Indexer<int> indexer = array.GetIndexer();

            indexer[2, 1] = 7;

            Assert.Equal(7, array[2, 1]);
            Assert.Equal(2, indexer.Index);
            Assert.Equal(1, indexer.Index2);
            Assert.Equal(2, array.GetInt1());
            Assert.Equal(1, array.GetInt2());
        }
    }
}
