using NationalInstruments.PinMapFramework;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Encapsulates a jagged array of per-pin data.
    /// </summary>
    /// <typeparam name="T">The data type returned by the pin data in the jagged array. For example, digital pattern instrument returns NIDigitalPinState.</typeparam>
    public class IndexedPinDataJagged<T> : IIndexedPinData<T>
    {
        private readonly T[][] mPinData;

        /// <summary>
        /// Initializes the jagged array of pin data.
        /// </summary>
        public IndexedPinDataJagged(T[][] pinData)
        {
            mPinData = pinData;
            DataSize = pinData.Length;
            // The pin count comes from the first row only; an empty array reports zero pins.
            NumberOfPins = pinData.Length == 0
                ? 0
                : pinData[0].Length;
        }

        /// <summary>
        /// Indicates the number of pins in the jagged 2D array.
        /// </summary>
        public int NumberOfPins { get; }

        /// <summary>
        ///  Indicates the number of data indexes per pin.
        /// </summary>
        public int DataSize { get; }

        /// <summary>
        /// Returns all the information for one pin in the jagged 2D array.
        /// </summary>
        public IList<T> GetPinData(int pinIndex)
        {
            // Takes pinIndex from every row, so a shorter row throws IndexOutOfRangeException.
            return mPinData.Select(row => row[pinIndex]).ToList();
        }
    }
}
