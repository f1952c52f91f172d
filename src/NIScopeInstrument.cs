using System.Globalization;
using NationalInstruments.PinMapFramework.Properties;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents niScope Instrument.
    /// </summary>
    public sealed class NIScopeInstrument : Instrument, IGroupableInstrument, IGroupedInstrument
    {
        /// <summary>
        /// The id of this instrument's type.
        /// </summary>
        public const string TypeIdName = "niScope";

        /// <summary>
        /// The id of the niScope channel group.
        /// </summary>
        public const string ChannelGroupId = "";

        /// <summary>
        /// Gets a description of this instrument.
        /// </summary>
        /// <value>The description.</value>
        public override string Description => ErrorMessages.InstrumentDescriptionScope;

        /// <summary>
        /// A string that represents the group name used to import this instrument.
        /// </summary>
        public string GroupName { get; }

        /// <summary>
        /// Gets and sets the original group name.
        /// </summary>
        public string OriginalGroupName { get; set; }

        /// <summary>
        /// Initializes a new instance of the NIScopeInstrument class.
        /// </summary>
        /// <param name="instrumentName">The name of the instrument.</param>
        /// <param name="numberOfChannels">The number of niScope channels.</param>
        /// <param name="groupName">The group name of the instrument.</param>
        internal NIScopeInstrument(string instrumentName, int numberOfChannels, string groupName)
            : this(instrumentName, numberOfChannels, groupName, new DefaultObjectCreator())
        { }

        /// <summary>
        /// Initializes a new instance of the NIScopeInstrument class.
        /// </summary>
        /// <param name="instrumentName">The name of the instrument.</param>
        /// <param name="numberOfChannels">The number of niScope channels.</param>
        /// <param name="groupName">The group name of the instrument.</param>
        /// <param name="objectCreator">The pin map object creator.</param>
        internal NIScopeInstrument(string instrumentName, int numberOfChannels, string groupName, IPinMapObjectCreator objectCreator) : base(instrumentName)
        {
            // The group is created before the channels, because each channel is bound to it.
            var channelGroup = CreateAndAddChannelGroup(objectCreator);

            GroupName = groupName;

            // Channel ids are "0" to numberOfChannels-1, formatted with the invariant culture so
            // ids do not depend on locale. Zero or a negative count creates no channels.
            for (var channelIndex = 0; channelIndex < numberOfChannels; channelIndex++)
            {
                AddChannel(objectCreator.CreateChannel(this, channelIndex.ToString(System.Globalization.CultureInfo.InvariantCulture), channelGroup));
            }
        }

        /// <summary>
        /// Initializes a new instance of the NIScopeInstrument class.
        /// </summary>
        /// <param name="instrumentName">The name of the instrument.</param>
        internal NIScopeInstrument(string instrumentName) : base(instrumentName)
        { }

        /// <summary>
        /// Create and add channel groups for the instruments.
        /// </summary>
        /// <param name="objectCreator">The pin map object creator.</param>
        /// <returns>Create and returns niScope channel groups.</returns>
        public ChannelGroup CreateAndAddChannelGroup(IPinMapObjectCreator objectCreator)
        {
            // The group uses the niScope type with an empty group id, which is the same value as
            // ChannelGroupId.
            var channelGroup = objectCreator.CreateChannelGroup(this, NIScopeInstrument.TypeIdName, NIScopeInstrument.ChannelGroupId);
            AddChannelGroup(channelGroup);
            return channelGroup;
        }
    }
}
