using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NationalInstruments.PinMapFramework.Properties;

#nullable enable

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents a NIDCPower instrument.
    /// </summary>
    public class NIDCPowerInstrument : Instrument, IGroupedInstrument
    {
        /// <summary>
        /// Instrument type identifier for National Instruments DC Power instruments.
        /// </summary>
        public const string TypeIdName = "niDCPower";

        /// <summary>
        /// Channel group identifier for the set of channels controlled by NIDCPower instruments.
        /// </summary>
        public const string ChannelGroupId = "";

        /// <inheritdoc/>
        public override string Description => ErrorMessages.InstrumentDescriptionDCPower;

        /// <summary>
        /// Set to true if the instrument was defined without explicit site-channel group association defined in the pin map file.
        /// </summary>
        public bool LegacyInstrumentDefinition { get; internal set; }

        /// <summary>
        /// Gets and sets the original group name.
        /// </summary>
        public string? OriginalGroupName { get; set; }

        /// <summary>
        /// Gets a mapping of created channels to their group names.
        /// </summary>
        internal ChannelGroupInformation? ChannelGroupInformation { get; private set; }

        [ExcludeFromCodeCoverage(Justification = "Used by test program only")]
        internal NIDCPowerInstrument(string instrumentName, int numberOfChannels)
            : this(instrumentName, numberOfChannels, new DefaultObjectCreator(), null)
        {
        }

        /// <summary>
        /// When no group information is given, one entry per channel is created so the loop below
        /// still yields numberOfChannels channels.
        /// </summary>
        internal NIDCPowerInstrument(string instrumentName, int numberOfChannels, IPinMapObjectCreator objectCreator, ChannelGroupInformation? channelGroupInformation)
            : base(instrumentName)
        {
            // A supplied channelGroupInformation is used as is, and numberOfChannels is then only
            // checked for being positive.
            if (channelGroupInformation == null)
            {
                channelGroupInformation = new ChannelGroupInformation();
                channelGroupInformation.CreateElementsForMissingChannels(numberOfChannels);
            }

            // Stored before the channel loop so GetChannelGroupName works for every channel
            // created here.
            ChannelGroupInformation = channelGroupInformation;

            // With zero or negative channels no channels are added and LegacyInstrumentDefinition
            // stays false.
            if (numberOfChannels > 0)
            {
                foreach (IndividualChannelInformation individualChannelInformation in channelGroupInformation.GetIndividualChannelInformation())
                {
                    var channel = objectCreator.CreateNIDCPowerChannel(this, individualChannelInformation.ChannelId);
                    AddChannel(channel);
                }

                // An instrument counts as legacy when its channels were not given explicit groups
                // in the pin map file.
                LegacyInstrumentDefinition = !ChannelGroupInformation.ChannelGroupsExplicitlyDefined;
            }
        }

        /// <summary>
        /// Creates an instrument with no channels and no ChannelGroupInformation;
        /// GetChannelGroupName then throws a NullReferenceException.
        /// </summary>
        internal NIDCPowerInstrument(string instrumentName)
            : base(instrumentName)
        {
        }

        /// <summary>
        /// Method to create an instrument-level channel group for NIDCPower instruments.
        /// </summary>
        /// <param name="objectCreator"><see cref="IPinMapObjectCreator"/> instance to use for creation.</param>
        /// <returns>newly created instance of <see cref="ChannelGroup"/>.</returns>
        public ChannelGroup CreateAndAddChannelGroup(IPinMapObjectCreator objectCreator)
        {
            var channelGroup = objectCreator.CreateChannelGroup(this, TypeIdName, ChannelGroupId);
            AddChannelGroup(channelGroup);
            return channelGroup;
        }

        /// <summary>
        /// Get the group name for a given channel id.
        /// </summary>
        /// <param name="channelId">Channel id.</param>
        /// <returns>channel group name.</returns>
        public string GetChannelGroupName(string channelId)
        {
            // Throws a NullReferenceException when the instrument was built without
            // ChannelGroupInformation.
            return ChannelGroupInformation!.GetChannelGroupForChannelId(channelId);
        }

        /// <summary>
        /// Collection of channels for this instrument.
        /// </summary>
        public virtual new ICollection<NIDCPowerChannel> Channels
        {
            get
            {
                // Copies into a new read-only list, so callers cannot add or remove channels; a
                // non-NIDCPowerChannel in the base collection makes the cast throw.
                return base.Channels.Cast<NIDCPowerChannel>().ToList().AsReadOnly();
            }
        }

        /// <inheritdoc/>
        public virtual new NIDCPowerChannel? GetChannel(string channelId)
        {
            // Returns null both for an unknown id and for a channel that is not an
            // NIDCPowerChannel.
            return base.GetChannel(channelId) as NIDCPowerChannel;
        }

        [ExcludeFromCodeCoverage(Justification = "Used for deep copy method only")]
        internal NIDCPowerInstrument()
        {
        }

        [ExcludeFromCodeCoverage(Justification = "Used for deep copy method only")]
        internal NIDCPowerInstrument(string name, Dictionary<string, Channel> channels, Dictionary<string, ChannelGroup> channelGroups)
            : base(new InstrumentState(name, channels, channelGroups))
        {
        }
    }
}
