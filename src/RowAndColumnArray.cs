/*
 * Stores a fixed-size grid of elements behind the IRowAndColumnArray get and set interface, either
 * as one rectangular two-dimensional array or as a jagged array of equal-length rows; the size is
 * fixed at construction, and both types hand out their live storage through GetUnderlyingArray.
 */
namespace NationalInstruments.PinMapFramework
{
    internal class RowAndColumnArrayRectangular<TElementType> : IRowAndColumnArray<TElementType>
    {
        private readonly TElementType[,] mUnderlyingArray;

        public RowAndColumnArrayRectangular(int numberOfRows, int numberOfColumns)
        {
            // Elements start at the default value of TElementType, and an index outside the sizes
            // given here throws IndexOutOfRangeException in GetElement and SetElement.
            mUnderlyingArray = new TElementType[numberOfRows, numberOfColumns];
        }

        public TElementType GetElement(int rowIndex, int columnIndex)
        {
            return mUnderlyingArray[rowIndex, columnIndex];
        }

        public void SetElement(int rowIndex, int columnIndex, TElementType item)
        {
            mUnderlyingArray[rowIndex, columnIndex] = item;
        }

        public TElementType[,] GetUnderlyingArray()
        {
            // Returns the field itself, so writes made through the result show up in later
            // GetElement calls.
            return mUnderlyingArray;
        }
    }

    internal class RowAndColumnArrayJagged<TElementType> : IRowAndColumnArray<TElementType>
    {
        private readonly TElementType[][] mUnderlyingArray;

        public RowAndColumnArrayJagged(int numberOfRows, int numberOfColumns)
        {
            mUnderlyingArray = new TElementType[numberOfRows][];
            // Each row gets its own array of numberOfColumns, so every row has the same length;
            // with 2 rows and 3 columns this builds two separate 3-element arrays.
            for (int currentRow = 0; currentRow < numberOfRows; currentRow++)
            {
                mUnderlyingArray[currentRow] = new TElementType[numberOfColumns];
            }
        }

        public void SetElement(int rowIndex, int columnIndex, TElementType item)
        {
            mUnderlyingArray[rowIndex][columnIndex] = item;
        }

        public TElementType GetElement(int rowIndex, int columnIndex)
        {
            return mUnderlyingArray[rowIndex][columnIndex];
        }

        public TElementType[][] GetUnderlyingArray()
        {
            // Returns the field itself, so a row assigned through it replaces the one built in the
            // constructor.
            return mUnderlyingArray;
        }
    }
}
