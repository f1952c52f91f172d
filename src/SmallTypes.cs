namespace NationalInstruments.PinMapFramework
{
    /// <summary>Per-pin data indexed by pin and by data index.</summary>
    /// <typeparam name="T">The data type of one element.</typeparam>
    public interface IIndexedPinData<T>
    {
        /// <summary>Gets the number of pins.</summary>
        int NumberOfPins { get; }

        /// <summary>Gets the number of data indexes.</summary>
        int DataSize { get; }

        /// <summary>Returns all the data of one pin.</summary>
        IList<T> GetPinData(int pinIndex);
    }

    /// <summary>Failure (history RAM) information for a single failed cycle.</summary>
    public interface IHistoryRamCycleInformation
    {
        /// <summary>Gets the pattern name.</summary>
        string PatternName { get; }

        /// <summary>Gets the time set name.</summary>
        string TimeSetName { get; }

        /// <summary>Gets the vector number.</summary>
        long VectorNumber { get; }

        /// <summary>Gets the cycle number.</summary>
        long CycleNumber { get; }

        /// <summary>Gets the expected pin states.</summary>
        IIndexedPinData<NIDigitalPinState> ExpectedPinStates { get; }

        /// <summary>Gets the actual pin states.</summary>
        IIndexedPinData<NIDigitalPinState> ActualPinStates { get; }

        /// <summary>Gets the per-pin pass/fail.</summary>
        IIndexedPinData<bool> PerPinPassFail { get; }
    }

    /// <summary>A filter of site numbers.</summary>
    public interface ISiteFilter
    {
        /// <summary>Checks if a given site number is valid.</summary>
        bool IsSiteValid(int siteNumber);

        /// <summary>Attempts to convert a site number string to a valid site number.</summary>
        bool TryGetSite(string siteString, out int siteNumber);
    }

    /// <summary>A pin and the site it is on.</summary>
    public interface IPinSitePair
    {
        /// <summary>Gets the pin name.</summary>
        string PinName { get; }

        /// <summary>Gets the site number, or -1 for a system pin.</summary>
        int SiteNumber { get; }
    }

    /// <summary>The pins and sites connected to each channel of a channel list.</summary>
    public interface IPinSitePairsByChannel
    {
        /// <summary>Returns the pins and sites connected to the channel at the given index.</summary>
        IList<IPinSitePair> GetPinSitePairsForChannel(int channelIndex);
    }

    /// <summary>An instrument that is made from a group of instruments.</summary>
    public interface IGroupedInstrument
    {
        /// <summary>Gets or sets the name of the group the instrument was made from.</summary>
        string OriginalGroupName { get; set; }

        /// <summary>Creates the channel group of the instrument and adds it.</summary>
        ChannelGroup CreateAndAddChannelGroup(IPinMapObjectCreator objectCreator);
    }

    /// <summary>An instrument that can be grouped with others of the same group name.</summary>
    public interface IGroupableInstrument
    {
        /// <summary>Gets the group name.</summary>
        string GroupName { get; }
    }

    /// <summary>A grid of elements addressed by row and column.</summary>
    internal interface IRowAndColumnArray<TElementType>
    {
        TElementType GetElement(int rowIndex, int columnIndex);

        void SetElement(int rowIndex, int columnIndex, TElementType item);
    }

    /// <summary>A session of an instrument that can be put back on a channel map.</summary>
    internal interface IInstrumentSessionMapping
    {
        void ApplyToChannelMap(ChannelMap channelMap);
    }

    /// <summary>The position of a relay.</summary>
    public enum RelayState
    {
        /// <summary>The relay is open.</summary>
        Open,
        /// <summary>The relay is closed.</summary>
        Closed,
    }

    /// <summary>The action that the switch driver takes on a relay.</summary>
    public enum NISwitchRelayAction
    {
        /// <summary>Opens the relay.</summary>
        Open,
        /// <summary>Closes the relay.</summary>
        Close,
    }

    /// <summary>
    /// Which port of a connection's de-embedding data faces the DUT. The values are the NI-RFPM
    /// driver's, which the RFPM accessors hand on as they are.
    /// </summary>
    public enum DeembeddingOrientation
    {
        /// <summary>Port 1 faces the DUT.</summary>
        Port1TowardDUT = 1,
        /// <summary>Port 2 faces the DUT.</summary>
        Port2TowardDUT = 2,
    }

    /// <summary>The error codes that ReportError takes.</summary>
    public enum PinMapErrorCode
    {
        /// <summary>Any error without a message of its own.</summary>
        GeneralError,
        /// <summary>The pin names of history RAM cycle information disagree.</summary>
        HistoryRamPinNamesArrayInconsistent,
    }

    /// <summary>Checks a pin name found while expanding pin references.</summary>
    /// <param name="pinName">The pin name.</param>
    /// <param name="pinGroupName">The group the pin came from, or null for a bare pin.</param>
    public delegate void PinNameValidator(string pinName, string pinGroupName);

    /// <summary>Checks a relay name found while expanding relay references.</summary>
    /// <param name="relayName">The relay name.</param>
    /// <param name="relayGroupName">The group the relay came from, or null for a bare relay.</param>
    public delegate void RelayNameValidator(string relayName, string relayGroupName);
}
