/*
 * Records which two indices were last used on a two-dimensional array. IndexHelper keeps one
 * Indexer per array in a ConditionalWeakTable, so repeated calls share a wrapper that is dropped
 * with the array; GetInt1 and GetInt2 report the wrapper's latest get or set indices.
 */
using System.Runtime.CompilerServices;

namespace Drag2
{
    public class Indexer<T>
    {
        private readonly T[,] _source;

        public int Index = 0;
        public int Index2 = 0;

        public Indexer(T[,] _source)
        {
            this._source = _source;
        }

        /// <summary>
        /// Indices are stored before the array is touched, so an out-of-range access still records
        /// them; direct array access bypasses this.
        /// </summary>
        public T this[int index, int index2]
        {
            get
            {
                this.Index= index;
                this.Index2 = index2;
                return _source[index, index2];
            }
            set
            {
                this.Index= index;
                this.Index2 = index2;
                _source[index, index2] = value;
            }
        }
    }

    public static class IndexHelper
    {
        private static readonly ConditionalWeakTable<object, object> indexers = new ConditionalWeakTable<object, object>();

        public static Indexer<T> GetIndexer<T>(this T[,] indexedCollection)
        {
            return (Indexer<T>)indexers.GetValue(indexedCollection, source => new Indexer<T>((T[,])source));
        }

        public static int GetInt1<T>(this T[,] indexedCollection)
        {
            return GetIndexer(indexedCollection).Index;
        }
        
        public static int GetInt2<T>(this T[,] indexedCollection)
        {
            return GetIndexer(indexedCollection).Index2;
        }
    }
}
