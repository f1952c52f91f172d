using System.Diagnostics.CodeAnalysis;
using NationalInstruments.PinMapFramework.Properties;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents niRFSG Instrument.
    /// </summary>
    public class NIRFSGInstrument : Instrument
    {
        /// <summary>
        /// The id of this instrument's type.
        /// </summary>
        public const string TypeIdName = "niRFSG";

        /// <summary>
        /// Single channel's name.
        /// </summary>
        public const string ChannelName = "Out";

        /// <summary>
        /// ChannelGroup name
        /// </summary>
        public const string ChannelGroupId = "Out";

        /// <summary>
        /// Gets a description of this instrument.
        /// </summary>
        /// <value>The description.</value>
        public override string Description => ErrorMessages.InstrumentDescriptionRFSG;

        /// <summary>
        /// Initializes a new instance of the NIRFSGInstrument class.
        /// </summary>
        /// <param name="instrumentName">The name of the instrument.</param>
        [ExcludeFromCodeCoverage]
        internal NIRFSGInstrument(string instrumentName)
            : this(instrumentName, new DefaultObjectCreator())
        { }

        /// <summary>
        /// Initializes a new instance of the NIRFSGInstrument class.
        /// </summary>
        /// <param name="instrumentName">The name of the instrument.</param>
        /// <param name="objectCreator">The pin map object creator.</param>
        internal NIRFSGInstrument(string instrumentName, IPinMapObjectCreator objectCreator) : base(instrumentName)
        {
            // This group accepts only niRFSG sessions, unlike the RFSA group, which also admits
            // RFmx.
            var channelGroup = objectCreator.CreateChannelGroup(this, NIRFSGInstrument.TypeIdName, NIRFSGInstrument.ChannelGroupId);
            AddChannelGroup(channelGroup);
            // A single fixed channel is created under the "Out" name.
            var channel = objectCreator.CreateChannel(this, NIRFSGInstrument.ChannelName, channelGroup);
            AddChannel(channel);
        }

        /// <summary>
        /// Initializes a new instance of the NIRFSGInstrument class.
        /// </summary>
        [ExcludeFromCodeCoverage]
        internal NIRFSGInstrument()
        { }
    }
}
