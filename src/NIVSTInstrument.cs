using System.Diagnostics.CodeAnalysis;
using NationalInstruments.PinMapFramework.Properties;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents VST Instrument.
    /// </summary>
    public class NIVSTInstrument : FPGAInstrument
    {
        /// <summary>
        /// Initializes a new instance of the NIVSTInstrument class.
        /// </summary>
        /// <param name="instrumentName">The name of the instrument.</param>
        /// <param name="fpgaFilePath">The FPGA file path.</param>
        [ExcludeFromCodeCoverage]
        internal NIVSTInstrument(string instrumentName, string fpgaFilePath)
            : this(instrumentName, fpgaFilePath, new DefaultObjectCreator())
        { }

        /// <summary>
        /// Initializes a new instance of the NIVSTInstrument class.
        /// </summary>
        /// <param name="instrumentName">The name of the instrument.</param>
        /// <param name="fpgaFilePath">The FPGA file path.</param>
        /// <param name="objectCreator">The pin map object creator.</param>
        internal NIVSTInstrument(string instrumentName, string fpgaFilePath, IPinMapObjectCreator objectCreator) : base(instrumentName, fpgaFilePath)
        {
            // A VST is modelled as an analyzer plus a generator. It reuses the RFSA and RFSG type
            // ids, group ids and channel names so sessions resolve as they would on those
            // instruments.
            var channelgroupNiRFSA = objectCreator.CreateChannelGroup(this, new string[] { NIRFSAInstrument.TypeIdName, NIRFmxInstrument.TypeIdName }, NIRFSAInstrument.ChannelGroupId);
            AddChannelGroup(channelgroupNiRFSA);

            var channel = objectCreator.CreateChannel(this, NIRFSAInstrument.ChannelName, channelgroupNiRFSA);
            AddChannel(channel);

            // The generator side gets its own group, so RFSG sessions are kept apart from RFSA and
            // RFmx sessions.
            var channelgroupNiRFSG = objectCreator.CreateChannelGroup(this, NIRFSGInstrument.TypeIdName, NIRFSGInstrument.ChannelGroupId);
            AddChannelGroup(channelgroupNiRFSG);
            var channelNiRFSG = objectCreator.CreateChannel(this, NIRFSGInstrument.ChannelName, channelgroupNiRFSG);
            AddChannel(channelNiRFSG);
        }

        /// <summary>
        /// Initializes a new instance of the NIVSTInstrument class.
        /// </summary>
        [ExcludeFromCodeCoverage]
        internal NIVSTInstrument()
        { }

        /// <summary>
        /// Gets a description of this instrument.
        /// </summary>
        /// <value>The description.</value>
        public override string Description => ErrorMessages.InstrumentDescriptionVST;
    }
}
