using NationalInstruments.PinMapFramework.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents niRFPM Instrument.
    /// </summary>
    public class NIRFPMInstrument : FPGAInstrument
    {
        /// <summary>
        /// The id of this instrument's type.
        /// </summary>
        public const string TypeIdName = "niRFPM";

        /// <summary>
        /// The id of the niRFPM channel group.
        /// </summary>
        public const string ChannelGroupId = "";

        /// <summary>
        /// Gets a description of this instrument.
        /// </summary>
        /// <value>The description.</value>
        public override string Description => ErrorMessages.InstrumentDescriptionRFPM;

        /// <summary>
        /// Initializes a new instance of the NIRFPMInstrument class.
        /// </summary>
        /// <param name="instrumentName">The name of the instrument.</param>
        /// <param name="portsList">A string containing a comma separated list of ports or port ranges (ex: "1,2,3" or "1-3" or "1,3-4").</param>
        /// <param name="calibrationFilePath">The path to one or more connection/calibration files in .nicbr format.</param>
        /// <param name="iviSwitch">The IVI-C Switch.</param>
        /// <param name="fpgaFilePath">The FPGA file path.</param>
        [ExcludeFromCodeCoverage]
        internal NIRFPMInstrument(string instrumentName, string portsList, string calibrationFilePath, string iviSwitch, string fpgaFilePath)
            : this(instrumentName, portsList, calibrationFilePath, iviSwitch, fpgaFilePath, new DefaultObjectCreator())
        { }

        /// <summary>
        /// Initializes a new instance of the NIRFPMInstrument class.
        /// </summary>
        /// <param name="instrumentName">The name of the instrument.</param>
        /// <param name="portsList">A string containing a comma separated list of ports or port ranges (ex: "1,2,3" or "1-3" or "1,3-4").</param>
        /// <param name="calibrationFilePath">The path to one or more connection/calibration files in .nicbr format.</param>
        /// <param name="iviSwitchName">The IVI-C Switch.</param>
        /// <param name="fpgaFilePath">The FPGA file path.</param>
        /// <param name="objectCreator">The object creator</param>
        internal NIRFPMInstrument(string instrumentName, string portsList, string calibrationFilePath, string iviSwitchName, string fpgaFilePath, IPinMapObjectCreator objectCreator) : base(instrumentName, fpgaFilePath)
        {
            // The RFPM channel group also accepts RFmx, RFSA and RFSG sessions, so those
            // instrument types can share these ports.
            var supportedTypeIds = new[] { NIRFPMInstrument.TypeIdName, NIRFmxInstrument.TypeIdName, NIRFSAInstrument.TypeIdName, NIRFSGInstrument.TypeIdName };

            var channelGroup = objectCreator.CreateChannelGroup(this, supportedTypeIds, NIRFPMInstrument.ChannelGroupId);
            AddChannelGroup(channelGroup);

            // Port ids come out as "portN". A malformed list throws PinMapException before any
            // calibration data is stored.
            foreach (var portId in ParsePortsList(portsList, instrumentName))
            {
                AddChannel(objectCreator.CreateNIRFPMChannel(this, portId, channelGroup));
            }

            CalibrationFilePath = calibrationFilePath;
            IviSwitchName = iviSwitchName;
        }

        /// <summary>
        /// Gets the RF instrument's up-link ports.
        /// </summary>
        /// <value>The Channels.</value>
        public virtual ICollection<NIRFPMChannel> Channels => Enumerable.Cast<NIRFPMChannel>(base.Channels).ToList().AsReadOnly();

        /// <summary>
        /// Gets the corresponding channel with the specified channel id.
        /// </summary>
        /// <param name="channelId">The id of the channel to retrieve.</param>
        /// <returns>The channel with the specified channel id.</returns>
        public virtual NIRFPMChannel GetChannel(string channelId)
        {
            return base.GetChannel(channelId) as NIRFPMChannel;
        }

        /// <summary>
        /// Gets the path to one or more connection/calibration files in .nicbr format.
        /// </summary>
        /// <value>The path to one or more connection/calibration files in .nicbr format.</value>
        public string CalibrationFilePath
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the IVI Switch.
        /// </summary>
        /// <value>The name of the IVI Switch associated with the niRFPM instrument.</value>
        public string IviSwitchName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the channel group to which the instrument belongs.
        /// </summary>
        /// <returns>Channel group to which the instrument belongs.</returns>
        public override ChannelGroup GetChannelGroup(string unusedChannelGroupId)
        {
            // The argument is ignored. The single group is always looked up under ChannelGroupId,
            // and null is returned if it is absent.
            _ = State.ChannelGroups.TryGetValue(ChannelGroupId, out var channelGroup);
            return channelGroup;
        }

        internal static IEnumerable<string> ParsePortsList(string portsList, string instrumentName)
        {
            // A null portsList throws NullReferenceException here, outside the try block, so it is
            // not turned into a PinMapException.
            var portListSegments = portsList.Split(',');    // each segment is a port or a port range
            var parsedPorts = new List<string>();       // ports list to build

            try
            {
                // Duplicate or overlapping segments are not removed. For example, "1,1-2" yields
                // port1, port1, port2.
                foreach (var s in portListSegments)
                {
                    var firstSeparatorPos = s.IndexOf("-");
                    if (firstSeparatorPos == -1)
                    {
                        // A segment with no dash is not checked as a number, so "a" becomes
                        // "porta" and an empty segment becomes "port".
                        parsedPorts.Add("port" + s);
                    }
                    else
                    {
                        var minValue = int.Parse(s.Substring(0, firstSeparatorPos));
                        var maxValue = int.Parse(s.Substring(firstSeparatorPos + 1));
                        // With min > max the range adds nothing. For example, "3-1" yields no
                        // ports, and "1-3" yields port1, port2, port3.
                        for (var i = minValue; i <= maxValue; i++)
                        {
                            parsedPorts.Add("port" + i.ToString());
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw new PinMapException(string.Format(ErrorMessages.UnableToParseNIRFpmPortsListErrorMessage, instrumentName));
            }

            return parsedPorts;
        }

        /// <summary>
        /// Initializes a new instance of the NIRFPMInstrument class.
        /// </summary>
        [ExcludeFromCodeCoverage]
        internal NIRFPMInstrument()
        { }

        /// <summary>
        /// Initializes a new instance of the NIRFPMInstrument class.
        /// </summary>
        /// <param name="name">The name of the instrument.</param>
        /// <param name="channels">The channels of the instrument.</param>
        /// <param name="channelGroups">The channel groups of the instrument.</param>
        [ExcludeFromCodeCoverage]
        internal NIRFPMInstrument(string name, Dictionary<string, Channel> channels, Dictionary<string, ChannelGroup> channelGroups) : base(new InstrumentState(name, channels, channelGroups))
        { }
    }
}
