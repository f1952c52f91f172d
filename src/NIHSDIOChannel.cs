/*
 * Defines a channel owned by an NIHSDIOInstrument that carries the channel group it was created
 * in, records the NIHSDIODynamicDIOCapable capability when asked to, and exposes its owner with
 * the narrower instrument type.
 */
using System.Diagnostics.CodeAnalysis;

#nullable enable

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents a NIHSDIO channel.
    /// </summary>
    public class NIHSDIOChannel : Channel
    {
        internal NIHSDIOChannel(NIHSDIOInstrument instrument, string channelId, bool dynamicDIOCapable, ChannelGroup channelGroup)
            : base(instrument, channelId, channelGroup)
        {
            // The owning instrument passes true for its numbered data channels and false for its
            // PFI lines, so only data channels get this capability.
            if (dynamicDIOCapable)
            {
                AddCapability("NIHSDIODynamicDIOCapable");
            }

            // No additional capabilities
        }

        /// <inheritdoc cref="Channel.Instrument"/>
        public virtual new NIHSDIOInstrument Instrument
        {
            get
            {
                // The constructor only accepts an NIHSDIOInstrument, so the cast holds for
                // channels built through it; the null-forgiving operator silences the nullable
                // warning.
                return (base.Instrument as NIHSDIOInstrument)!;
            }
        }

        [ExcludeFromCodeCoverage(Justification = "Used for deep copy method only")]
        internal NIHSDIOChannel()
        {
        }
    }
}
