using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using NationalInstruments.PinMapFramework.Properties;

#nullable enable

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents a NIFGen instrument.
    /// </summary>
    public sealed class NIFGenInstrument : Instrument
    {
        /// <summary>
        /// Instrument type identifier for National Instruments FGen instruments.
        /// </summary>
        public const string TypeIdName = "niFGen";

        /// <summary>
        /// Channel group identifier for the set of channels controlled by NIFGen instruments.
        /// </summary>
        public const string ChannelGroupId = "";

        /// <inheritdoc/>
        public override string Description => ErrorMessages.InstrumentDescriptionFGen;

        internal NIFGenInstrument(string instrumentName, int numberOfChannels)
            : this(instrumentName, numberOfChannels, new DefaultObjectCreator())
        {
        }

        /// <summary>
        /// The group must exist before channels are created, since each channel is placed in it.
        /// </summary>
        internal NIFGenInstrument(string instrumentName, int numberOfChannels, IPinMapObjectCreator objectCreator)
            : base(instrumentName)
        {
            var channelGroup = objectCreator.CreateChannelGroup(this, TypeIdName, ChannelGroupId);
            AddChannelGroup(channelGroup);

            // Ids run "0" to numberOfChannels-1, formatted with invariant culture.
            for (int i = 0; i < numberOfChannels; i++)
            {
                AddChannel(objectCreator.CreateChannel(this, i.ToString(CultureInfo.InvariantCulture), channelGroup));
            }
        }

        /// <summary>
        /// Only the niFGen type id matches.
        /// </summary>
        internal override bool SupportsInstrumentType(string instrumentTypeId)
        {
            return instrumentTypeId == TypeIdName;
        }
    }
}
