using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents an NI DCPower Channel on a NIDCPower Instrument. 
    /// </summary>
    public class NIDCPowerChannel : Channel
    {
        internal NIDCPowerChannel(NIDCPowerInstrument instrument, string channelId) : this(instrument, channelId, new DefaultObjectCreator()) { }

        /// <summary>
        /// Initializes a NIDCPowerChannel instance.
        /// </summary>
        /// <param name="instrument">The instrument that the channel is acting on.</param>
        /// <param name="channelId">To check the validity of  channel ids in the specified NIDCPower instrument.</param>
        internal NIDCPowerChannel(NIDCPowerInstrument instrument, string channelId, IPinMapObjectCreator objectCreator)
            : base(instrument, channelId, objectCreator.CreateChannelGroup(instrument, "niDCPower", channelId))
        {
            // Each DCPower channel gets its own group keyed by the channel id, and it is
            // registered on the instrument here.
            instrument.AddChannelGroup(ChannelGroup);
        }

        /// <summary>
        /// Gets the instrument that the channel is acting on.
        /// </summary>
        public virtual NIDCPowerInstrument Instrument
        {
            // Returns null if the base instrument is not an NIDCPowerInstrument.
            get { return base.Instrument as NIDCPowerInstrument; }
        }

        // Used in the construction by the serializer
        [ExcludeFromCodeCoverage]
        internal NIDCPowerChannel()
        {
        }

        /// <summary>
        /// Unlike the other constructors, this one does not add the group to the instrument.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public NIDCPowerChannel(NIDCPowerInstrument instrument, string channelId, ChannelGroup channelGroup) : base(instrument, channelId, channelGroup)
        {
        }
    }
}
