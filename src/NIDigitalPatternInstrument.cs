using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using NationalInstruments.PinMapFramework.Properties;

#nullable enable

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents a NIDigitalPattern instrument.
    /// </summary>
    public sealed class NIDigitalPatternInstrument : Instrument, IGroupableInstrument, IGroupedInstrument
    {
        /// <summary>
        /// Instrument type identifier for National Instruments digital pattern instruments.
        /// </summary>
        public const string TypeIdName = "niDigitalPattern";

        /// <summary>
        /// Channel group identifier for the set of channels controlled by NIDigitalPattern instruments.
        /// </summary>
        public const string ChannelGroupId = "";

        /// <inheritdoc/>
        public override string Description => ErrorMessages.InstrumentDescriptionDigital;

        /// <summary>
        /// A string that represents the group name used to import this instrument.
        /// </summary>
        public string GroupName { get; }

        /// <summary>
        /// Gets and sets the original group name.
        /// </summary>
        public string? OriginalGroupName { get; set; }

        internal NIDigitalPatternInstrument(string instrumentName, int numberOfChannels, string groupName)
            : this(instrumentName, numberOfChannels, groupName, new DefaultObjectCreator())
        {
        }

        /// <summary>
        /// The group is created before GroupName is set and before channels are added, since each
        /// channel needs the group.
        /// </summary>
        internal NIDigitalPatternInstrument(string instrumentName, int numberOfChannels, string groupName, IPinMapObjectCreator objectCreator)
            : base(instrumentName)
        {
            var channelGroup = CreateAndAddChannelGroup(objectCreator);

            GroupName = groupName;

            // Channel ids are "0" through numberOfChannels-1, e.g. 3 channels give "0", "1", "2";
            // zero gives none.
            for (int i = 0; i < numberOfChannels; i++)
            {
                // Invariant culture keeps ids as plain digits regardless of the machine's locale.
                AddChannel(objectCreator.CreateChannel(this, i.ToString(CultureInfo.InvariantCulture), channelGroup));
            }
        }

        /// <summary>
        /// Creates an instrument with no channel group, no channels and a null GroupName.
        /// </summary>
        internal NIDigitalPatternInstrument(string instrumentName)
            : base(instrumentName)
        {
        }

        /// <summary>
        /// Method to create an instrument-level channel group for nidigital instruments.
        /// </summary>
        /// <param name="objectCreator"><see cref="IPinMapObjectCreator"/> instance to use for creation.</param>
        /// <returns>newly created instance of <see cref="ChannelGroup"/>.</returns>
        public ChannelGroup CreateAndAddChannelGroup(IPinMapObjectCreator objectCreator)
        {
            var channelGroup = objectCreator.CreateChannelGroup(this, TypeIdName, ChannelGroupId);
            AddChannelGroup(channelGroup);
            return channelGroup;
        }
    }
}
