using System.Diagnostics.CodeAnalysis;
using NationalInstruments.PinMapFramework.Properties;

#nullable enable

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents a NIDmm instrument.
    /// </summary>
    public class NIDmmInstrument : Instrument
    {
        /// <summary>
        /// Instrument type identifier for National Instruments DMM instruments.
        /// </summary>
        public const string TypeIdName = "niDMM";

        /// <summary>
        /// Channel group identifier for the set of channels controlled by NIDmm instruments.
        /// </summary>
        public const string ChannelGroupId = "";

        /// <summary>
        /// Channel name for NIDmm instruments.
        /// </summary>
        public const string ChannelName = "0";

        /// <inheritdoc/>
        public override string Description => ErrorMessages.InstrumentDescriptionDmm;

        internal NIDmmInstrument(string instrumentName)
            : this(instrumentName, new DefaultObjectCreator())
        {
        }

        /// <summary>
        /// A DMM always has exactly one channel named "0" in the single channel group.
        /// </summary>
        internal NIDmmInstrument(string instrumentName, IPinMapObjectCreator objectCreator)
            : base(instrumentName)
        {
            var channelGroup = objectCreator.CreateChannelGroup(this, TypeIdName, ChannelGroupId);
            AddChannelGroup(channelGroup);
            AddChannel(objectCreator.CreateChannel(this, ChannelName, channelGroup));
        }

        /// <summary>
        /// Only the niDMM type id matches; the result does not depend on the base class.
        /// </summary>
        internal override bool SupportsInstrumentType(string instrumentTypeId)
        {
            return instrumentTypeId == TypeIdName;
        }

        [ExcludeFromCodeCoverage(Justification = "Used for deep copy method only")]
        internal NIDmmInstrument()
        {
        }
    }
}
