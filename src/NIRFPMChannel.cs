/*
 * Defines a channel owned by an NIRFPMInstrument, adding nothing beyond the base channel except
 * access to its owner as the narrower instrument type.
 */
using NationalInstruments.PinMapFramework.Properties;
using System.Diagnostics.CodeAnalysis;

#nullable enable

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents a NIRFPM channel.
    /// </summary>
    public class NIRFPMChannel : Channel
    {
        internal NIRFPMChannel(NIRFPMInstrument instrument, string channelId, ChannelGroup channelGroup)
            : base(instrument, channelId, channelGroup)
        {
        }

        /// <inheritdoc cref="Channel.Instrument"/>
        public virtual new NIRFPMInstrument Instrument
        {
            // The constructor only takes an NIRFPMInstrument, so the cast holds for channels built
            // through it.
            get { return (base.Instrument as NIRFPMInstrument)!; }
        }

        [ExcludeFromCodeCoverage(Justification = "Used for deep copy method only")]
        internal NIRFPMChannel()
        {
        }
    }
}
