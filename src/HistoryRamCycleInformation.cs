using NationalInstruments;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    ///  Class that encapsulates failure (history RAM) information for a single failed cycle.
    /// </summary>
    public class HistoryRamCycleInformation : IHistoryRamCycleInformation
    {
        /// <summary>
        /// Encapsulates failure (history RAM) information for a single failed cycle.
        /// </summary>
        public HistoryRamCycleInformation(string patternName, string timeSetName, long vectorNumber, long cycleNumber, IIndexedPinData<NIDigitalPinState> expectedPinStates, IIndexedPinData<NIDigitalPinState> actualPinStates, IIndexedPinData<bool> perPinPassFail)
        {
            // Values are stored as given with no validation; the three per-pin collections are
            // kept by reference.
            PatternName = patternName;
            TimeSetName = timeSetName;
            VectorNumber = vectorNumber;
            CycleNumber = cycleNumber;
            ExpectedPinStates = expectedPinStates;
            ActualPinStates = actualPinStates;
            // Per-pin data for ExpectedPinStates, ActualPinStates and PerPinPassFail is indexed
            // the same way by pin.
            PerPinPassFail = perPinPassFail;
        }

        /// <summary>
        /// Pattern name that contains the device that failed.
        /// </summary>
        public string PatternName { get; }
        /// <summary>
        /// Time set used for the pattern.
        /// </summary>
        public string TimeSetName { get; }

        /// <summary>
        /// Vector number of the device to investigate.
        /// </summary>
        public long VectorNumber { get; }
        
        /// <summary>
        /// Cycle number of the device to investigate.
        /// </summary>
        public long CycleNumber { get; }

        /// <summary>
        /// Expected per-pin data that was in the history ram. 
        /// </summary>
        public IIndexedPinData<NIDigitalPinState> ExpectedPinStates { get; }

        /// <summary>
        /// Drive states of the pins for this cycle.
        /// </summary>
        public IIndexedPinData<NIDigitalPinState> ActualPinStates { get; }

        /// <summary>
        /// Summarized pass/fail of each pin. True is passed, false is failed.
        /// </summary>
        public IIndexedPinData<bool> PerPinPassFail { get; }
    }
}
