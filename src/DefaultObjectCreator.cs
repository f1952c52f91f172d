/*
 * Builds each pin map object by calling the matching constructor with the given arguments as they
 * are. ChannelMap's one-argument constructor uses this creator for the definitions, the tester
 * configuration and the XML reader, and CreateSite calls CreateDUTPin once for each DUT pin
 * definition. The instrument, task and relay driver constructors also receive this creator, so any
 * objects they build through an IPinMapObjectCreator come from it too; the channel, channel group
 * and route constructors do not receive it. Passing another IPinMapObjectCreator to the
 * two-argument ChannelMap constructor replaces all of these creations at once. The creator has no
 * fields, so one instance can serve any number of maps.
 */
using System.Collections.Generic;
using NationalInstruments.PinMapFramework.InstrumentLibrary;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Creates each pin map object through the constructor of its own class, handing itself on to
    /// the constructors that create further objects.
    /// </summary>
    public class DefaultObjectCreator : IPinMapObjectCreator
    {
        /// <inheritdoc/>
        public PinMapXmlFileReader CreateXmlFileReader(string path)
        {
            // Each call returns a new reader. ChannelMap calls ReadSites and then ReadConnections
            // on it, and adds the system pins and relays between those two calls.
            return new PinMapXmlFileReader(path);
        }

        /// <inheritdoc/>
        public PinDefinition CreatePinDefinition(string name)
        {
            return new PinDefinition(name);
        }

        /// <inheritdoc/>
        public RelayDefinition CreateRelayDefinition(string name)
        {
            return new RelayDefinition(name);
        }

        /// <inheritdoc/>
        public DUTPin CreateDUTPin(PinDefinition definition, Site site)
        {
            // The pin is bound to the site it is created for. CreateSite calls this once per site
            // and DUT pin definition, so three sites with four DUT pin definitions make twelve
            // calls.
            return new DUTPin(definition, site);
        }

        /// <inheritdoc/>
        public Instrument CreateInstrument(string instrumentName)
        {
            return new Instrument(instrumentName);
        }

        /// <inheritdoc/>
        public Channel CreateChannel(Instrument instrument, string channelId, ChannelGroup channelGroup)
        {
            return new Channel(instrument, channelId, channelGroup);
        }

        /// <inheritdoc/>
        public ChannelGroup CreateChannelGroup(Instrument instrument, string typeId, string channelGroupId)
        {
            // This overload takes one type id. ChannelMap.SetInstrumentSession later finds a group
            // by its channel group id and stores the session under an instrument type id.
            return new ChannelGroup(instrument, typeId, channelGroupId);
        }

        /// <inheritdoc/>
        public ChannelGroup CreateChannelGroup(Instrument instrument, IEnumerable<string> typeIds, string channelGroupId)
        {
            // This overload takes several type ids for the same channel group id.
            return new ChannelGroup(instrument, typeIds, channelGroupId);
        }

        /// <inheritdoc/>
        public Multiplexer CreateMultiplexer(string name, string typeId)
        {
            return new Multiplexer(name, typeId);
        }

        /// <inheritdoc/>
        public MultiplexerRoute CreateMultiplexerRoute(Multiplexer multiplexer, string routeName)
        {
            return new MultiplexerRoute(multiplexer, routeName);
        }

        /// <inheritdoc/>
        public SwitchExecutiveVirtualDevice CreateSwitchExecutiveVirtualDevice(string name)
        {
            return new SwitchExecutiveVirtualDevice(name);
        }

        /// <inheritdoc/>
        public NI5530RFPortModuleInstrument CreateNI5530RFPortModuleInstrument(string name, string calibrationFilePath)
        {
            return new NI5530RFPortModuleInstrument(name, calibrationFilePath);
        }

        /// <inheritdoc/>
        public NIDAQmxTask CreateNIDAQmxTask(string taskName, string channelList, string taskType)
        {
            // Unlike the other constructors here, the task also receives the channel list and task
            // type as strings, with the creator last.
            return new NIDAQmxTask(taskName, channelList, taskType, this);
        }

        /// <inheritdoc/>
        public NIDCPowerInstrument CreateNIDCPowerInstrument(string instrumentName, int numberOfChannels, ChannelGroupInformation channelGroupInformation)
        {
            // The creator goes before the channel group information, which is a different order
            // from this method's parameters.
            return new NIDCPowerInstrument(instrumentName, numberOfChannels, this, channelGroupInformation);
        }

        /// <inheritdoc/>
        public NIDCPowerChannel CreateNIDCPowerChannel(NIDCPowerInstrument instrument, string channelId)
        {
            // Without a channel group, the channel constructor receives the creator instead.
            return new NIDCPowerChannel(instrument, channelId, this);
        }

        /// <inheritdoc/>
        public NIDCPowerChannel CreateNIDCPowerChannel(NIDCPowerInstrument instrument, string channelId, ChannelGroup channelGroup)
        {
            // With a channel group, the group is passed and the creator is not.
            return new NIDCPowerChannel(instrument, channelId, channelGroup);
        }

        /// <inheritdoc/>
        public NIDigitalPatternInstrument CreateNIDigitalPatternInstrument(string instrumentName, int numberOfChannels, string groupName)
        {
            // The group name is only stored here. ChannelMap's constructor later replaces
            // groupable digital pattern instruments through GroupedInstrumentCreator, which builds
            // the replacement with a name-only constructor rather than through this method.
            return new NIDigitalPatternInstrument(instrumentName, numberOfChannels, groupName, this);
        }

        /// <inheritdoc/>
        public NIDmmInstrument CreateNIDmmInstrument(string instrumentName)
        {
            return new NIDmmInstrument(instrumentName, this);
        }

        /// <inheritdoc/>
        public NIFGenInstrument CreateNIFGenInstrument(string instrumentName, int numberOfChannels)
        {
            return new NIFGenInstrument(instrumentName, numberOfChannels, this);
        }

        /// <inheritdoc/>
        public NIHSDIOInstrument CreateNIHSDIOInstrument(string instrumentName, int numberOfChannels, IEnumerable<int> pfiLineNumbers)
        {
            // The PFI line numbers are passed to the instrument together with its channel count.
            return new NIHSDIOInstrument(instrumentName, numberOfChannels, pfiLineNumbers, this);
        }

        /// <inheritdoc/>
        public NIHSDIOChannel CreateNIHSDIOChannel(NIHSDIOInstrument instrument, string channelId, bool dynamicDIOCapable, ChannelGroup channelGroup)
        {
            return new NIHSDIOChannel(instrument, channelId, dynamicDIOCapable, channelGroup);
        }

        /// <inheritdoc/>
        public NIModelBasedInstrument CreateNIModelBasedInstrument(IInstrument instrumentLibraryInstrument)
        {
            // The instrument library instrument is wrapped together with this creator.
            return new NIModelBasedInstrument(instrumentLibraryInstrument, this);
        }

        /// <inheritdoc/>
        public NIRFPMInstrument CreateNIRFPMInstrument(string instrumentName, string portsList, string calibrationFilePath, string iviSwitchName, string fpgaFilePath)
        {
            return new NIRFPMInstrument(instrumentName, portsList, calibrationFilePath, iviSwitchName, fpgaFilePath, this);
        }

        /// <inheritdoc/>
        public NIRFPMChannel CreateNIRFPMChannel(NIRFPMInstrument instrument, string channelId, ChannelGroup channelGroup)
        {
            return new NIRFPMChannel(instrument, channelId, channelGroup);
        }

        /// <inheritdoc/>
        public NIRFSAInstrument CreateNIRFSAInstrument(string instrumentName)
        {
            return new NIRFSAInstrument(instrumentName, this);
        }

        /// <inheritdoc/>
        public NIRFSGInstrument CreateNIRFSGInstrument(string instrumentName)
        {
            return new NIRFSGInstrument(instrumentName, this);
        }

        /// <inheritdoc/>
        public NIVSTInstrument CreateNIVSTInstrument(string instrumentName, string fpgaFilePath)
        {
            return new NIVSTInstrument(instrumentName, fpgaFilePath, this);
        }

        /// <inheritdoc/>
        public NIRelayDriverModule CreateNIRelayDriverModule(string relayDriverName, int numberOfRelays)
        {
            // The relay count is passed as given; this method does no range check.
            return new NIRelayDriverModule(relayDriverName, numberOfRelays, this);
        }

        /// <inheritdoc/>
        public NIScopeInstrument CreateNIScopeInstrument(string instrumentName, int numberOfChannels, string groupName)
        {
            // As with digital pattern instruments, ChannelMap regroups scope instruments after the
            // connections are read, and this method is not used for the grouped instrument.
            return new NIScopeInstrument(instrumentName, numberOfChannels, groupName, this);
        }
    }
}
