/*
 * Holds a tester's instruments, multiplexers and switch executive virtual devices, each keyed by
 * name, plus the instrument library accessor. The constructor creates empty collections and then
 * gives this instance to an XML reader made by the object creator, so the collections exist before
 * reading starts. Lookups return null for unknown names. GetChannelGroups gathers every
 * instrument's channel groups filtered by type ID, and the DCPower legacy flag is worked out again
 * from the instruments on each read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.PinMapFramework;

/// <summary> Describes the instruments and how they should be connected </summary>
public class TesterConfiguration
{
    #region States
    /// <summary>
    /// Keys instruments by Name, so adding a second instrument with an existing name throws
    /// ArgumentException. A key is taken when the item is added, so lookups use the name the
    /// instrument had then, and items keep insertion order.
    /// </summary>
    internal class InstrumentCollection : KeyedCollection<string, Instrument>
    {
        protected override string GetKeyForItem(Instrument instrument)
        {
            return instrument.Name;
        }
    }

    internal class TesterConfigurationState
    {
        internal TesterConfigurationState(InstrumentCollection instruments, Dictionary<string,Multiplexer> multiplexers, Dictionary<string,SwitchExecutiveVirtualDevice> switchExecutiveVirtualDevices, IInstrumentLibraryAccessor instrumentLibrary)
        {
            // The instrument collection is kept as passed, while the multiplexer and virtual
            // device dictionaries are copied.
            Instruments = instruments;
            Multiplexers = new Dictionary<string, Multiplexer>(multiplexers);
            SwitchExecutiveVirtualDevices = new Dictionary<string, SwitchExecutiveVirtualDevice>(switchExecutiveVirtualDevices);
            InstrumentLibrary = instrumentLibrary;
        }

        internal InstrumentCollection Instruments { get; private set; }
        internal Dictionary<string, Multiplexer> Multiplexers { get; private set; }
        internal Dictionary<string, SwitchExecutiveVirtualDevice> SwitchExecutiveVirtualDevices { get; private set; }
        internal IInstrumentLibraryAccessor InstrumentLibrary { get; private set; }
    }
    #endregion

    #region Getters
    public virtual IInstrumentLibraryAccessor InstrumentLibrary { get { return State.InstrumentLibrary; } }

    public virtual ICollection<Instrument> Instruments
    {
        get { return State.Instruments; }
    }

    public virtual ICollection<ChannelGroup> GetChannelGroups(string channelGroupTypeId)
    {
        // ToList makes a read-only snapshot, so groups added later are not reflected. It only
        // checks type IDs a group already lists and adds none.
        return Instruments.SelectMany(x => x.ChannelGroups)
                          .Where(x => x.SupportsTypeId(channelGroupTypeId))
                          .ToList()
                          .AsReadOnly();
    }

    /// <summary> Gets the instrument with the specified name from the tester. </summary>
    public virtual Instrument GetInstrument(string instrumentName)
    {
        // Checking Contains first avoids the KeyNotFoundException the indexer throws for an
        // unknown name.
        if (State.Instruments.Contains(instrumentName))
            return State.Instruments[instrumentName];
        return null;
    }

    public virtual Multiplexer GetMultiplexer(string switchName)
    {
        State.Multiplexers.TryGetValue(switchName, out Multiplexer @switch);
        return @switch;
    }

    public virtual SwitchExecutiveVirtualDevice GetSwitchExecutiveVirtualDevice(string switchExecutiveVirtualDeviceName)
    {
        State.SwitchExecutiveVirtualDevices.TryGetValue(switchExecutiveVirtualDeviceName, out SwitchExecutiveVirtualDevice switchExecutiveVirtualDevice);
        return switchExecutiveVirtualDevice;
    }
    #endregion

    #region DCPower

    public bool DCPowerLegacyMode => ContainsLegacyDCPowerInstruments();

    private bool ContainsLegacyDCPowerInstruments()
    {
        var instruments = Instruments.OfType<NIDCPowerInstrument>().ToList();
        if (!instruments.Any())
        {
            return false;
        }
        else
        {
            // Only the first DCPower instrument in insertion order decides the mode, whatever the
            // others report.
            return instruments.First().LegacyInstrumentDefinition;
        }
    }
    #endregion

    #region Getters
    /// <summary> Gets the multiplexer collection. </summary>
    public virtual ICollection<Multiplexer> Multiplexers
    {
        get { return State.Multiplexers.Values; }
    }

    public virtual ICollection<SwitchExecutiveVirtualDevice> SwitchExecutiveVirtualDevices
    {
        get { return State.SwitchExecutiveVirtualDevices.Values; }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Loads the tester configuration from the given file.
    /// </summary>
    /// <param name="path">The file path for the tester configuration file</param>
    internal TesterConfiguration(string path, IPinMapObjectCreator objectCreator, IInstrumentLibraryAccessor instrumentLibrary)
    {
        State = new TesterConfigurationState(new InstrumentCollection(), new Dictionary<string,Multiplexer>(), new Dictionary<string,SwitchExecutiveVirtualDevice>(), instrumentLibrary);
        LoadFromFile(path, objectCreator);
    }
    #endregion

    #region Command
    internal virtual void AddInstrument(Instrument instrument)
    {
        State.Instruments.Add(instrument);
    }

    internal void RemoveInstrument(Instrument instrument)
    {
        // Removal goes by name, so whichever instrument now holds that key is removed, and an
        // unknown name does nothing.
        State.Instruments.Remove(instrument.Name);
    }
    #endregion

    #region Add
    internal virtual void AddMultiplexer(Multiplexer switchParam)
    {
        // Dictionary.Add throws ArgumentException on a duplicate multiplexer name;
        // AddSwitchExecutiveVirtualDevice does the same for device names.
        State.Multiplexers.Add(switchParam.Name, switchParam);
    }

    internal virtual void AddSwitchExecutiveVirtualDevice(SwitchExecutiveVirtualDevice virtualDevice)
    {
        State.SwitchExecutiveVirtualDevices.Add(virtualDevice.Name, virtualDevice);
    }
    #endregion

    #region XML
    [ExcludeFromCodeCoverage]
    internal TesterConfiguration() { }

    private void LoadFromFile(string path, IPinMapObjectCreator objectCreator)
    {
        var reader = objectCreator.CreateXmlFileReader(path);
        // The reader is handed both this configuration and the same creator that made it.
        reader.ReadTesterConfiguration(this, objectCreator);
    }
    #endregion

    #region State
    /// <summary>
    /// Unlike the other classes' State, this setter is internal, so the whole state can be replaced
    /// after construction.
    /// </summary>
    internal TesterConfigurationState State { get; set; }
    #endregion
}
