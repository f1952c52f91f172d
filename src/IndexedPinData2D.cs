using NationalInstruments.PinMapFramework;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Encapsulates a 2D array of pin data.
    /// </summary>
    /// <typeparam name="T">The data type returned by the pin data in the 2D array. For example, digital pattern instrument returns NIDigitalPinState.</typeparam>
    public class IndexedPinData2D<T> : IIndexedPinData<T>
    {
        private readonly T[,] mPinData;

        /// <summary>
        /// Initializes a 2D array of pin data.
        /// </summary>
        public IndexedPinData2D(T[,] pinData)
        {
            // The array is kept by reference, so later changes by the caller show through.
            mPinData = pinData;
            // Dimension 0 is the data index and dimension 1 the pin, e.g. a [100,8] array is 100
            // samples of 8 pins.
            DataSize = pinData.GetLength(0);
            NumberOfPins = pinData.GetLength(1);
        }

        /// <summary>
        /// Indicates the number of pins in the 2D array.
        /// </summary>
        public int NumberOfPins { get; }

        /// <summary>
        /// Indicates how many data indexes in the 2D array.
        /// </summary>
        public int DataSize { get; }

        /// <summary>
        /// Returns all the information for one pin in the 2D array.
        /// </summary>
        public IList<T> GetPinData(int pinIndex)
        {
            return mPinData.GetColumnFrom2DArray(pinIndex).ToList();
        }
    }
}
