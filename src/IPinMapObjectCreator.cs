using System.Collections.Generic;
using NationalInstruments.PinMapFramework.InstrumentLibrary;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Creates the objects of a pin map while it is read, so that a reader or an instrument can be
    /// given other implementations of them.
    /// </summary>
    public interface IPinMapObjectCreator
    {
        /// <summary>Creates a reader over the pin map file at the given path.</summary>
        PinMapXmlFileReader CreateXmlFileReader(string path);

        /// <summary>Creates a pin definition.</summary>
        PinDefinition CreatePinDefinition(string name);

        /// <summary>Creates a relay definition.</summary>
        RelayDefinition CreateRelayDefinition(string name);

        /// <summary>Creates a DUT pin of a site.</summary>
        DUTPin CreateDUTPin(PinDefinition definition, Site site);

        /// <summary>Creates a custom instrument with no channels.</summary>
        Instrument CreateInstrument(string instrumentName);

        /// <summary>Creates a channel of an instrument in the given channel group.</summary>
        Channel CreateChannel(Instrument instrument, string channelId, ChannelGroup channelGroup);

        /// <summary>Creates a channel group that supports one instrument type id.</summary>
        ChannelGroup CreateChannelGroup(Instrument instrument, string typeId, string channelGroupId);

        /// <summary>Creates a channel group that supports several instrument type ids.</summary>
        ChannelGroup CreateChannelGroup(Instrument instrument, IEnumerable<string> typeIds, string channelGroupId);

        /// <summary>Creates a multiplexer.</summary>
        Multiplexer CreateMultiplexer(string name, string typeId);

        /// <summary>Creates a route of a multiplexer.</summary>
        MultiplexerRoute CreateMultiplexerRoute(Multiplexer multiplexer, string routeName);

        /// <summary>Creates a Switch Executive virtual device.</summary>
        SwitchExecutiveVirtualDevice CreateSwitchExecutiveVirtualDevice(string name);

        /// <summary>Creates an NI-5530 RF port module.</summary>
        NI5530RFPortModuleInstrument CreateNI5530RFPortModuleInstrument(string name, string calibrationFilePath);

        /// <summary>Creates an NI-DAQmx task.</summary>
        NIDAQmxTask CreateNIDAQmxTask(string taskName, string channelList, string taskType);

        /// <summary>Creates an NI-DCPower instrument.</summary>
        NIDCPowerInstrument CreateNIDCPowerInstrument(string instrumentName, int numberOfChannels, ChannelGroupInformation channelGroupInformation);

        /// <summary>Creates an NI-DCPower channel with a channel group of its own.</summary>
        NIDCPowerChannel CreateNIDCPowerChannel(NIDCPowerInstrument instrument, string channelId);

        /// <summary>Creates an NI-DCPower channel in the given channel group.</summary>
        NIDCPowerChannel CreateNIDCPowerChannel(NIDCPowerInstrument instrument, string channelId, ChannelGroup channelGroup);

        /// <summary>Creates a digital pattern instrument.</summary>
        NIDigitalPatternInstrument CreateNIDigitalPatternInstrument(string instrumentName, int numberOfChannels, string groupName);

        /// <summary>Creates an NI-DMM instrument.</summary>
        NIDmmInstrument CreateNIDmmInstrument(string instrumentName);

        /// <summary>Creates an NI-FGEN instrument.</summary>
        NIFGenInstrument CreateNIFGenInstrument(string instrumentName, int numberOfChannels);

        /// <summary>Creates an NI-HSDIO instrument.</summary>
        NIHSDIOInstrument CreateNIHSDIOInstrument(string instrumentName, int numberOfChannels, IEnumerable<int> pfiLineNumbers);

        /// <summary>Creates an NI-HSDIO channel.</summary>
        NIHSDIOChannel CreateNIHSDIOChannel(NIHSDIOInstrument instrument, string channelId, bool dynamicDIOCapable, ChannelGroup channelGroup);

        /// <summary>Creates a model-based instrument over an instrument of the instrument library.</summary>
        NIModelBasedInstrument CreateNIModelBasedInstrument(IInstrument instrumentLibraryInstrument);

        /// <summary>Creates an NI-RFPM instrument.</summary>
        NIRFPMInstrument CreateNIRFPMInstrument(string instrumentName, string portsList, string calibrationFilePath, string iviSwitchName, string fpgaFilePath);

        /// <summary>Creates a port of an NI-RFPM instrument.</summary>
        NIRFPMChannel CreateNIRFPMChannel(NIRFPMInstrument instrument, string channelId, ChannelGroup channelGroup);

        /// <summary>Creates an NI-RFSA instrument.</summary>
        NIRFSAInstrument CreateNIRFSAInstrument(string instrumentName);

        /// <summary>Creates an NI-RFSG instrument.</summary>
        NIRFSGInstrument CreateNIRFSGInstrument(string instrumentName);

        /// <summary>Creates a VST instrument.</summary>
        NIVSTInstrument CreateNIVSTInstrument(string instrumentName, string fpgaFilePath);

        /// <summary>Creates a relay driver module.</summary>
        NIRelayDriverModule CreateNIRelayDriverModule(string relayDriverName, int numberOfRelays);

        /// <summary>Creates an NI-SCOPE instrument.</summary>
        NIScopeInstrument CreateNIScopeInstrument(string instrumentName, int numberOfChannels, string groupName);
    }
}
