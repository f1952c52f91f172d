using System.Diagnostics.CodeAnalysis;
using NationalInstruments.PinMapFramework.Properties;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents niRFSA Instrument.
    /// </summary>
    public class NIRFSAInstrument : Instrument
    {
        /// <summary>
        /// The id of this instrument's type.
        /// </summary>
        public const string TypeIdName = "niRFSA";

        /// <summary>
        /// Name of Single Channel
        /// </summary>
        public const string ChannelName = "In";

        /// <summary>
        /// ChannelGroup name
        /// </summary>
        public const string ChannelGroupId = "In";

        /// <summary>
        /// Gets a description of this instrument.
        /// </summary>
        /// <value>The description.</value>
        public override string Description => ErrorMessages.InstrumentDescriptionRFSA;

        /// <summary>
        /// Initializes a new instance of the NIRFSAInstrument class.
        /// </summary>
        /// <param name="instrumentName">The name of the instrument.</param>
        [ExcludeFromCodeCoverage]
        internal NIRFSAInstrument(string instrumentName)
            : this(instrumentName, new DefaultObjectCreator())
        { }

        /// <summary>
        /// Initializes a new instance of the NIRFSAInstrument class.
        /// </summary>
        /// <param name="instrumentName">The name of the instrument.</param>
        /// <param name="objectCreator">The pin map object creator.</param>
        internal NIRFSAInstrument(string instrumentName, IPinMapObjectCreator objectCreator) : base(instrumentName)
        {
            // The RFSA input group also accepts RFmx sessions.
            var channelGroup = objectCreator.CreateChannelGroup(this, new string[] { NIRFSAInstrument.TypeIdName, NIRFmxInstrument.TypeIdName }, NIRFSAInstrument.ChannelGroupId);
            AddChannelGroup(channelGroup);
            // A single fixed channel is created, so pins address the analyzer only through
            // ChannelName.
            Channel channel = objectCreator.CreateChannel(this, NIRFSAInstrument.ChannelName, channelGroup);
            AddChannel(channel);
        }

        /// <summary>
        /// Initializes a new instance of the NIRFSAInstrument class.
        /// </summary>
        [ExcludeFromCodeCoverage]
        internal NIRFSAInstrument()
        { }
    }
}
