/*
 * Lazily yields one row or one column of a two-dimensional array as a sequence, so callers can run
 * LINQ over a single slice.
 */
namespace NationalInstruments.PinMapFramework
{
    internal static class PinMapExtensions
    {
        public static IEnumerable<T> GetRowFrom2DArray<T>(this T[,] array, int row)
        {
            // Uses the dimension's own bounds, so arrays with nonzero lower bounds also work.
            for (var i = array.GetLowerBound(1); i <= array.GetUpperBound(1); i++)
            {
                yield return array[row, i];
            }
        }

        public static IEnumerable<T> GetColumnFrom2DArray<T>(this T[,] array, int column)
        {
            for (var i = array.GetLowerBound(0); i <= array.GetUpperBound(0); i++)
            {
                yield return array[i, column];
            }
        }
    }
}
